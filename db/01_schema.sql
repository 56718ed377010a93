-- Schema dbo for the back-office pages (PostgreSQL 15), reached through the TDS stand-in.
create schema if not exists dbo;
set search_path = dbo, public;
do $$ begin
  execute format('alter database %I set search_path = dbo, public', current_database());
  execute format('alter database %I set datestyle = ''ISO, MDY''', current_database());
end $$;

-- T-SQL helpers: tinyint, getdate(), text + text, convert(varchar, x, style)
create domain tinyint as smallint;
create function getdate() returns timestamp language sql stable as 'select localtimestamp(3)::timestamp';
create operator + (leftarg = text, rightarg = text, function = textcat);
create function sqlconvert(x timestamp, style int default 0) returns varchar language sql immutable as $$
  select case style when 106 then to_char(x, 'DD Mon YYYY') when 108 then to_char(x, 'HH24:MI:SS')
    else to_char(x, 'Mon FMDD YYYY FMHH12:MIAM') end $$;
create function sqlconvert(x text, style int default 0) returns varchar language sql immutable as 'select x';
create function sqlconvert(x numeric, style int default 0) returns varchar language sql immutable as 'select x::text';

-- users, page grants, company, exchanges, segments, settlements, financial years
create table tbl_master_user (user_id int primary key, user_loginId varchar(50), user_password varchar(50),
  user_name varchar(100), user_company varchar(10), user_lastsegment int, user_branchHierarchy varchar(200));
create table tbl_trans_pageAccess (pa_userId int, pa_page varchar(100));
create table tbl_master_company (cmp_internalId varchar(10) primary key, cmp_Name varchar(100),
  cmp_address1 varchar(100), cmp_address2 varchar(100), cmp_city varchar(50), cmp_pin varchar(10));
create table tbl_master_exchange (exh_cntId varchar(10) primary key, exh_shortName varchar(20));
create table tbl_master_companyExchange (exch_internalId int primary key, exch_compId varchar(10),
  exch_exchId varchar(10), exch_segmentId varchar(10));
create table tbl_master_segment (seg_id int primary key, seg_name varchar(30));
create table Master_Settlements (Settlements_ID serial primary key, Settlements_Number varchar(7),
  Settlements_TypeSuffix char(1), Settlements_ExchangeSegmentID int, Settlements_FinYear varchar(9),
  Settlements_StartDateTime timestamp, Settlements_FundsPayin timestamp, Settlements_EndDateTime timestamp);
create table Master_FinYear (FinYear_Name varchar(9) primary key, FinYear_StartDate timestamp, FinYear_EndDate timestamp);
create table tbl_master_globalSettings (gs_segmentId int, gs_key varchar(50), gs_value varchar(50));

-- contacts and their masters
create table tbl_master_salutation (sal_id int primary key, sal_name varchar(20));
create table tbl_master_branch (branch_id int primary key, branch_description varchar(100), branch_code varchar(20));
create table tbl_master_ContactSource (cntsrc_id int primary key, cntsrc_sourcetype varchar(50));
create table tbl_master_contactstatus (cntstu_id int primary key, cntstu_contactStatus varchar(50));
create table tbl_master_legalstatus (lgl_id int primary key, lgl_legalStatus varchar(50));
create table tbl_master_contact (cnt_id serial primary key, cnt_internalId varchar(10) unique,
  cnt_ucc varchar(20), cnt_salutation int, cnt_firstName varchar(100), cnt_middleName varchar(50),
  cnt_lastName varchar(50), cnt_shortName varchar(50), cnt_branchId int, cnt_sex varchar(10),
  cnt_maritalStatus varchar(10), cnt_DOB timestamp, cnt_anniversaryDate timestamp, cnt_legalStatus int,
  cnt_education varchar(50), cnt_profession varchar(50), cnt_organization varchar(100),
  cnt_jobResponsibility varchar(50), cnt_designation varchar(50), cnt_industry varchar(50),
  cnt_contactSource int, cnt_referedBy varchar(100), cnt_contactType varchar(10), cnt_contactStatus int,
  lastModifyDate timestamp, lastModifyUser int);
create table tbl_master_contactexchange (crg_cntid varchar(10), crg_company varchar(10), crg_tcode varchar(20));
create table tbl_master_groupmaster (gpm_id int primary key, gpm_Description varchar(100), gpm_code varchar(20), gpm_Type varchar(50));
create table tbl_trans_group (grp_contactid varchar(10), grp_groupmaster int);
create table tbl_master_remarkCategory (cat_id int primary key, cat_description varchar(100));
create table tbl_trans_remarks (rem_id serial primary key, rem_contactId varchar(10), cat_id int, rem_remarks varchar(500));

-- products, CF settings, trades, dividends, P&L, closing rates, NSDL ACA
create table Master_Products (Products_ID int primary key, Products_Name varchar(100), Products_ShortName varchar(50),
  Products_ExchangeSegmentID int, Products_ExpiryDate timestamp);
create table Config_ScripMain (ScripMain_ID serial primary key, ScripMain_CID varchar(10), ScripMain_GroupID int,
  ScripMain_CompanyID varchar(10), ScripMain_SegmentID int, ScripMain_DateFrom timestamp, ScripMain_DateTo timestamp);
create table Trans_ExchangeTrades (ExchangeTrades_ID serial primary key, ExchangeTrades_CompanyID varchar(10),
  ExchangeTrades_Segment int, ExchangeTrades_TradeDate timestamp, ExchangeTrades_SettlementNumber varchar(7),
  ExchangeTrades_SettlementType char(1), ExchangeTrades_CustomerID varchar(10), ExchangeTrades_CustomerUcc varchar(20),
  ExchangeTrades_ProductID int, ExchangeTrades_SecuritySymbol varchar(50), ExchangeTrades_OrderNumber varchar(20),
  ExchangeTrades_TradeNumber varchar(20), ExchangeTrades_TradeEntryTime timestamp, ExchangeTrades_TerminalID varchar(20),
  ExchangeTrades_CTCLID varchar(20), ExchangeTrades_BuySellFlag char(1), ExchangeTrades_UnitPriceQuantity numeric(18,4),
  ExchangeTrades_UnitPrice numeric(18,4), ExchangeTrades_TransactionType varchar(3), ExchangeTrades_ConfirmFlag char(1),
  ExchangeTrades_CustodialFlag char(1), ExchangeTrades_Processed smallint);
create table Trans_DividendRates (DividendRates_ID serial primary key, DividendRates_ExDate timestamp,
  DividendRates_AssetID int, DividendRates_Rate numeric(18,4));
create table Trans_ProductsPL (ProductsPL_ID serial primary key, ProductsPL_CompanyID varchar(10), ProductsPL_SegmentID int,
  ProductsPL_CustomerID varchar(10), ProductsPL_ProductID int, ProductsPL_Quantity numeric(18,4), ProductsPL_Amount numeric(18,2));
create table Trans_ClosingRates (ClosingRates_ID serial primary key, ClosingRates_Date timestamp, ClosingRates_ProductID int,
  ClosingRates_Rate numeric(18,4), ClosingRates_Module varchar(50), ClosingRates_ModifyUser varchar(50), ClosingRates_ModifyDateTime timestamp);
create table Trans_NsdlACA (NsdlACA_ID serial primary key, NsdlACA_DPID varchar(8), NsdlACA_ClientID varchar(8),
  NsdlACA_ISIN varchar(12), NsdlACA_Quantity numeric(18,3), NsdlACA_Version varchar(10), NsdlACA_CreateUser varchar(20),
  NsdlACA_CreateDateTime timestamp);

-- insurance commission slabs
create table tbl_master_insurername (insu_internalid varchar(10) primary key, insu_nameofCompany varchar(100));
create table tbl_master_products (prds_internalid varchar(10) primary key, prds_description varchar(100));
create table Master_InsCommissionSlab (InsCommissionSlab_ID serial primary key, InsCommissionSlab_Code varchar(20),
  InsCommissionSlab_Type char(1), InsCommissionSlab_SlabType char(1), InsCommissionSlab_MinPPT tinyint,
  InsCommissionSlab_MaxPPT tinyint, InsCommissionSlab_MinAmount money, InsCommissionSlab_MaxAmount money,
  InsCommissionSlab_Rate numeric(8,2), InsCommissionSlab_FixedAmount money, InsCommissionSlab_Notes varchar(200),
  InsCommissionSlab_ORC numeric(8,2), InsCommissionSlab_Company varchar(10), InsCommissionSlab_Scheme varchar(10),
  InsCommissionSlab_Mode char(1));
