-- Procedures the pages call by name: functions in dbo whose parameter names are the code's @names.
-- Call them with quoted lower-case named arguments ("time" => ...): some names are SQL keywords.
set search_path = dbo, public;

-- 'a','b', c  ->  {a,b,c}  (id lists as the pages build them)
create function sqllist(p text) returns text[] language sql immutable as $$
  select array(select trim(x) from unnest(string_to_array(replace(p, '''', ''), ',')) x where trim(x) <> '') $$;

create function GetGlobalSettingsValue(p text) returns int language sql stable as $$
  select coalesce((select gs_value::int from tbl_master_globalSettings
    where gs_segmentId::text = split_part(p, '~', 1) and gs_key = split_part(p, '~', 2) limit 1), 0) $$;

create function Delete_CFSettings(CFMain_ID int, Mode text) returns void language sql as $$
  delete from Config_ScripMain where $2 = 'main' and ScripMain_ID = $1 $$;

-- Inserts a contact; its id is the contact type's prefix and 7 digits (CF0000002). A code in use is an error.
create function ContactInsert(contacttype text, cnt_ucc text, cnt_salutation text, cnt_firstName text,
  cnt_middleName text, cnt_lastName text, cnt_shortName text, cnt_branchId text, cnt_sex text,
  cnt_maritalStatus text, cnt_DOB text, cnt_anniversaryDate text, cnt_legalStatus text, cnt_education text,
  cnt_profession text, cnt_organization text, cnt_jobResponsibility text, cnt_designation text,
  cnt_industry text, RPartner text, cnt_RegistrationDate text, cnt_rating text, cnt_reason text,
  bloodgroup text, WebLogIn text, PassWord text, cnt_contactSource text, cnt_referedBy text,
  cnt_contactType text, cnt_contactStatus text, lastModifyUser text, out result varchar)
language plpgsql as $$
declare pre text := coalesce(nullif(trim($29), ''), 'CF');
begin
  if trim($7) <> '' and exists (select 1 from tbl_master_contact c where lower(c.cnt_shortName) = lower(trim($7))) then
    raise exception 'Code Already Exists';
  end if;
  select pre || lpad((coalesce(max(substr(c.cnt_internalId, length(pre) + 1)::int), 0) + 1)::text, 7, '0') into result
    from tbl_master_contact c where c.cnt_internalId ~ ('^' || pre || '[0-9]+$');
  insert into tbl_master_contact (cnt_internalId, cnt_ucc, cnt_salutation, cnt_firstName, cnt_middleName,
    cnt_lastName, cnt_shortName, cnt_branchId, cnt_sex, cnt_maritalStatus, cnt_DOB, cnt_anniversaryDate,
    cnt_legalStatus, cnt_education, cnt_profession, cnt_organization, cnt_jobResponsibility, cnt_designation,
    cnt_industry, cnt_contactSource, cnt_referedBy, cnt_contactType, cnt_contactStatus, lastModifyDate, lastModifyUser)
  values (result, $2, nullif($3, '')::int, $4, $5, $6, trim($7), nullif($8, '')::int, $9, $10,
    coalesce(nullif(trim($11), ''), '1900-01-01')::timestamp, coalesce(nullif(trim($12), ''), '1900-01-01')::timestamp,
    nullif($13, '')::int, $14, $15, $16, $17, $18, $19, nullif($27, '')::int, $28, pre, nullif($30, '')::int, getdate(),
    nullif($31, '')::int);
end $$;

-- Custodial trade modification: trades of the date, segment, company and settlement that pass the filters.
-- status 3: a trade found is processed already, so the trades can't be changed.
create type TradeDisplay as ("ExchangeTradesID" int, "CustomerID" varchar, "ProductID" int, "ClientName" varchar,
  "instrument" varchar, "orderno" varchar, "tradeno" varchar, "TRADETIME" varchar, "Terminalid" varchar,
  "CTCLID" varchar, "flag" varchar, "actype" varchar, "PriceQuantityDISPLAY" numeric, "PriceDISPLAY" numeric,
  "CustodialFlag" varchar, "status" int);
create function TradeChangeNSEBSEDISPLAY("date" timestamp, ClientsID text, segment int, Companyid text,
  Instruments text, OrderNo text, Terminalid text, CTCLID text, "time" text, Settno text, Setttype text,
  MasterSegment text, tradetype text, actype text, actypeCli text, mktprice text, Sortorder text, TranType text)
returns setof TradeDisplay language plpgsql as $$
declare w text := regexp_replace($9, 'convert\s*\(\s*varchar\s*\(\s*8\s*\)\s*,\s*([a-z_.]+)\s*,\s*108\s*\)', 'sqlconvert(\1, 108)', 'gi');
begin
  if upper(trim($16)) <> 'ALL' then w := w || ' and ' || $16; end if;
  return query execute $q$select t.ExchangeTrades_ID, t.ExchangeTrades_CustomerID, t.ExchangeTrades_ProductID,
      concat_ws(' ', c.cnt_firstName, nullif(c.cnt_middleName, ''), c.cnt_lastName)::varchar, p.Products_Name,
      t.ExchangeTrades_OrderNumber, t.ExchangeTrades_TradeNumber, sqlconvert(t.ExchangeTrades_TradeEntryTime, 108),
      t.ExchangeTrades_TerminalID, t.ExchangeTrades_CTCLID, t.ExchangeTrades_BuySellFlag::varchar, t.ExchangeTrades_CustomerUcc,
      t.ExchangeTrades_UnitPriceQuantity, t.ExchangeTrades_UnitPrice, t.ExchangeTrades_CustodialFlag::varchar,
      case when max(t.ExchangeTrades_Processed) over () = 1 then 3 else 1 end
    from Trans_ExchangeTrades t left join tbl_master_contact c on c.cnt_internalId = t.ExchangeTrades_CustomerID
      left join Master_Products p on p.Products_ID = t.ExchangeTrades_ProductID
    where t.ExchangeTrades_Segment = $1 and t.ExchangeTrades_CompanyID = $2 and t.ExchangeTrades_TradeDate::date = $3::date
      and t.ExchangeTrades_SettlementNumber = $4 and t.ExchangeTrades_SettlementType = $5
      and (upper($6) = 'ALL' or t.ExchangeTrades_CustomerID = any(sqllist($6)))
      and (upper($7) = 'ALL' or t.ExchangeTrades_ProductID::text = any(sqllist($7)))
      and (upper($8) = 'ALL' or t.ExchangeTrades_OrderNumber = any(sqllist($8)))
      and (upper($9) = 'ALL' or t.ExchangeTrades_TerminalID = any(sqllist($9)))
      and (upper($10) = 'ALL' or t.ExchangeTrades_CTCLID = any(sqllist($10)))
      and (upper($11) = 'ALL' or t.ExchangeTrades_CustomerUcc = any(sqllist($11)))
      and ($12 = '0' or t.ExchangeTrades_BuySellFlag = case $12 when '1' then 'B' else 'S' end)
      and ($13 = '0' or t.ExchangeTrades_TransactionType = case $13 when '1' then 'CLI' else 'PRO' end)
      and (upper($14) = 'ALL' or t.ExchangeTrades_ConfirmFlag = case upper($14) when 'CONFRMD' then 'Y' else 'N' end)
      and $q$ || w || ' order by ' || case $17 when '2nd' then '5, 4, 8' when '3rd' then '8, 7' else '4, 5, 8' end
    using $3, $4, $1, $10, $11, $2, $5, $6, $7, $8, $15, $13, $14, $18;
end $$;

-- 'ids,~date~segment~company~user~settno~setttype': toggles the custodial flag of those trades; gives the count.
create function GenericUpdate(WhichCall text, Parameters text) returns int language plpgsql as $$
declare p text[] := string_to_array($2, '~'); n int := 0;
begin
  if $1 = 'MarkUnMarkCustodialFlag' then
    update Trans_ExchangeTrades set ExchangeTrades_CustodialFlag = case ExchangeTrades_CustodialFlag when 'Y' then 'N' else 'Y' end
      where ExchangeTrades_ID::text = any(sqllist(p[1])) and ExchangeTrades_TradeDate::date = p[2]::timestamp::date
        and ExchangeTrades_Segment = p[3]::int and ExchangeTrades_CompanyID = p[4]
        and ExchangeTrades_SettlementNumber = p[6] and ExchangeTrades_SettlementType = p[7];
    get diagnostics n = row_count;
  end if;
  return n;
end $$;

-- Unreconciled (type 0: UCC of no client of the company) or unprocessed (type 1) trades.
create type UnrecTrade as ("ExchangeTrades_OrderNumber" varchar, "ExchangeTrades_TradeNumber" varchar,
  "ExchangeTrades_CustomerUcc" varchar, "Name" varchar, "ExchangeTrades_SecuritySymbol" varchar, "productname" varchar,
  "ExchangeTrades_BuySellFlag" varchar, "ExchangeTrades_UnitPriceQuantity" text, "ExchangeTrades_UnitPrice" text,
  "ExchangeTrades_TransactionType" varchar, "ExchangeTrades_TerminalID" varchar, "ExchangeTrades_CTCLID" varchar,
  "ExchangeTrades_TradeEntryTime" varchar);
create function UnreconsiledTrades(segment int, SettNo text, SettType text, "date" timestamp, Companyid text,
  "type" text, Client text, Instrument text, Terminalid text, CTCLID text, comm boolean)
returns setof UnrecTrade language sql stable as $$
  select t.ExchangeTrades_OrderNumber, t.ExchangeTrades_TradeNumber, t.ExchangeTrades_CustomerUcc,
    concat_ws(' ', c.cnt_firstName, nullif(c.cnt_middleName, ''), c.cnt_lastName)::varchar, t.ExchangeTrades_SecuritySymbol,
    (p.Products_Name || case when $11 and p.Products_ExpiryDate is not null then ' ' || sqlconvert(p.Products_ExpiryDate, 106) else '' end)::varchar,
    t.ExchangeTrades_BuySellFlag::varchar, t.ExchangeTrades_UnitPriceQuantity::text, t.ExchangeTrades_UnitPrice::text,
    t.ExchangeTrades_TransactionType, t.ExchangeTrades_TerminalID, t.ExchangeTrades_CTCLID,
    sqlconvert(t.ExchangeTrades_TradeEntryTime, 108)
  from Trans_ExchangeTrades t
    left join tbl_master_contactexchange x on x.crg_tcode = t.ExchangeTrades_CustomerUcc and x.crg_company = $5
    left join tbl_master_contact c on c.cnt_internalId = x.crg_cntid
    left join Master_Products p on p.Products_ID = t.ExchangeTrades_ProductID
  where t.ExchangeTrades_Segment = $1 and t.ExchangeTrades_CompanyID = $5 and t.ExchangeTrades_TradeDate::date = $4::date
    and ($11 or (t.ExchangeTrades_SettlementNumber = $2 and t.ExchangeTrades_SettlementType = $3))
    and case when $6 = '1' then t.ExchangeTrades_Processed = 0 else x.crg_cntid is null end
    and ($7 = 'CLIENTALL' or t.ExchangeTrades_CustomerUcc = any(sqllist($7)) or t.ExchangeTrades_CustomerID = any(sqllist($7)))
    and ($8 = 'INSTRUALL' or t.ExchangeTrades_ProductID::text = any(sqllist($8)))
    and ($9 = 'TerminalidAll' or t.ExchangeTrades_TerminalID = any(sqllist($9)))
    and ($10 = 'CTCLIDALL' or t.ExchangeTrades_CTCLID = any(sqllist($10)))
  order by t.ExchangeTrades_TradeEntryTime, t.ExchangeTrades_TradeNumber $$;
create function SP_UnreconsiledTradesNSE(segment int, SettNo text, SettType text, "date" timestamp, Companyid text,
  MasterSegment text, "type" text, Client text, Instrument text, Terminalid text, CTCLID text)
returns setof UnrecTrade language sql stable as 'select * from UnreconsiledTrades($1, $2, $3, $4, $5, $7, $8, $9, $10, $11, false)';
create function SP_UnreconsiledTradesCOMM(segment int, SettNo text, SettType text, "date" timestamp, Companyid text,
  MasterSegment text, "type" text, Client text, Instrument text, Terminalid text, CTCLID text)
returns setof UnrecTrade language sql stable as 'select * from UnreconsiledTrades($1, $2, $3, $4, $5, $7, $8, $9, $10, $11, true)';

-- Removes the P&L rows of products expired between TradeDate and TradeDateTo for the chosen
-- branches / groups / clients. Cursors: zip name, then per branch a file name and its rows.
create function Remove_ExpiryProductsPLData(CompanyID text, SegmentID int, ExchangeSegmentID text, TradeDate timestamp,
  SettNo text, SettType text, GrpBy text, GrpByID text, GrpType text, TradeDateTo timestamp)
returns setof refcursor language plpgsql as $$
declare g text := upper(coalesce(nullif(trim($7), ''), 'BRANCH')); ids text[] := sqllist($8); r record; cur refcursor;
  ext text := case when $3 in ('4', '5') then '.txt' else '.csv' end;
begin
  if upper(coalesce(trim($8), '')) in ('', 'ALL') then ids := null; end if;
  if to_regclass('pg_temp.expiry_pl') is not null then drop table expiry_pl; end if;
  create temp table expiry_pl on commit drop as
    select l.ProductsPL_ID id, b.branch_id, b.branch_code, x.crg_tcode ucc, c.cnt_internalId cid,
      concat_ws(' ', c.cnt_firstName, nullif(c.cnt_middleName, ''), c.cnt_lastName) cname, p.Products_ShortName sym,
      p.Products_Name pname, p.Products_ExpiryDate exp, l.ProductsPL_Quantity qty, l.ProductsPL_Amount amt
    from Trans_ProductsPL l join Master_Products p on p.Products_ID = l.ProductsPL_ProductID
      join tbl_master_contact c on c.cnt_internalId = l.ProductsPL_CustomerID
      join tbl_master_branch b on b.branch_id = c.cnt_branchId
      left join tbl_master_contactexchange x on x.crg_cntid = c.cnt_internalId and x.crg_company = $1
    where l.ProductsPL_CompanyID = $1 and l.ProductsPL_SegmentID = $2
      and p.Products_ExpiryDate::date between $4::date and $10::date
      and (g like 'EXCEPT%') <> case replace(g, 'EXCEPT', '')
        when 'CLIENT' then ids is null or c.cnt_internalId = any(ids)
        when 'GROUP' then exists (select 1 from tbl_trans_group t join tbl_master_groupmaster m on m.gpm_id = t.grp_groupmaster
          where t.grp_contactid = c.cnt_internalId and m.gpm_Type = $9 and (ids is null or m.gpm_id::text = any(ids)))
        else ids is null or b.branch_id::text = any(ids) end;
  delete from Trans_ProductsPL where ProductsPL_ID in (select id from expiry_pl);
  open cur for select 'ExpiryPL_' || $1 || '_' || to_char($4, 'YYYYMMDD') as "ZipName";
  return next cur;
  for r in select distinct branch_id, branch_code from expiry_pl order by branch_id loop
    cur := null;
    open cur for select 'ExpiryPL_' || r.branch_code || '_' || to_char($4, 'YYYYMMDD') || ext as "FileName";
    return next cur;
    cur := null;
    open cur for select ucc as "ClientCode", cname as "ClientName", sym as "Product", pname as "ProductName",
      to_char(exp, 'DD-Mon-YYYY') as "ExpiryDate", qty as "Quantity", amt as "Amount"
      from expiry_pl where branch_id = r.branch_id order by cid, sym;
    return next cur;
  end loop;
end $$;

-- NSDL ACA file: lines "DPID,ClientID,ISIN,Quantity" (no header).
create function sp_Import_NsdlACA(file_path text, userid text, create_modify_datetime text, version text)
returns int language plpgsql as $$
declare t text; l text; f text[]; n int := 0;
begin
  begin t := pg_read_file($1);
  exception when others then raise exception 'File % could not be read.', $1; end;
  for l in select x from regexp_split_to_table(t, E'\r?\n') x where trim(x) <> '' loop
    n := n + 1;
    f := string_to_array(l, ',');
    if array_length(f, 1) <> 4 or trim(f[4]) !~ '^[0-9]+(\.[0-9]+)?$' or length(trim(f[3])) <> 12 then
      raise exception 'Invalid record at line %: expected DPID,ClientID,ISIN,Quantity.', n;
    end if;
    insert into Trans_NsdlACA (NsdlACA_DPID, NsdlACA_ClientID, NsdlACA_ISIN, NsdlACA_Quantity, NsdlACA_Version,
      NsdlACA_CreateUser, NsdlACA_CreateDateTime)
    values (trim(f[1]), trim(f[2]), trim(f[3]), trim(f[4])::numeric, $4, $2, $3::timestamp);
  end loop;
  if n = 0 then raise exception 'File % has no records.', $1; end if;
  return n;
end $$;

-- Closing rates file: lines "Date,Symbol,ClosingRate" (yyyy-mm-dd; lines without a numeric rate are skipped).
-- Cursors: a message row, then the file's symbols missing from Master_Products.
create function Import_OBRETIXClosingRates(Module text, FilePath text, ModifyUser text)
returns setof refcursor language plpgsql as $$
declare n int; c1 refcursor; c2 refcursor;
begin
  if to_regclass('pg_temp.closing_rates') is not null then drop table closing_rates; end if;
  create temp table closing_rates on commit drop as
    select trim(split_part(l, ',', 1))::timestamp d, trim(split_part(l, ',', 2)) sym, trim(split_part(l, ',', 3))::numeric rate,
      (select Products_ID from Master_Products where upper(Products_ShortName) = upper(trim(split_part(l, ',', 2))) limit 1) pid
    from regexp_split_to_table(pg_read_file($2), E'\r?\n') l where trim(split_part(l, ',', 3)) ~ '^[0-9]+(\.[0-9]+)?$';
  delete from Trans_ClosingRates r using closing_rates c where r.ClosingRates_ProductID = c.pid and r.ClosingRates_Date = c.d;
  insert into Trans_ClosingRates (ClosingRates_Date, ClosingRates_ProductID, ClosingRates_Rate, ClosingRates_Module,
    ClosingRates_ModifyUser, ClosingRates_ModifyDateTime)
  select d, pid, rate, $1, $3, getdate() from closing_rates where pid is not null;
  get diagnostics n = row_count;
  open c1 for select n || ' closing rates imported.' as "Message";
  return next c1;
  open c2 for select sym as "Symbol", rate as "ClosingRate" from closing_rates where pid is null order by sym;
  return next c2;
end $$;
