-- Seed data: company COR0000001 and what each job needs. Settlement dates are fixed (2026-12-11..18);
-- dates the pages take from today (non-settlement segments, expiries) use CURRENT_DATE.
set search_path = dbo, public;

insert into tbl_master_company values ('COR0000001', 'Sunrise Securities Ltd', '12 Marine Drive', 'Nariman Point', 'Mumbai', '400021');
insert into tbl_master_exchange values ('EXC0000001', 'NSE'), ('EXC0000002', 'BSE'), ('EXC0000003', 'MCX');
-- exch_internalId (UserSegID) -> seg_id (ExchangeSegmentID): 1->1 NSE-CM, 2->2 NSE-FO, 3->4 BSE-CM, 4->5 BSE-FO, 5->7 MCX-COMM
insert into tbl_master_companyExchange values (1, 'COR0000001', 'EXC0000001', 'CM'), (2, 'COR0000001', 'EXC0000001', 'FO'),
  (3, 'COR0000001', 'EXC0000002', 'CM'), (4, 'COR0000001', 'EXC0000002', 'FO'), (5, 'COR0000001', 'EXC0000003', 'COMM');
insert into tbl_master_segment values (1, 'NSE-CM'), (2, 'NSE-FO'), (4, 'BSE-CM'), (5, 'BSE-FO'), (7, 'MCX-COMM');
insert into Master_Settlements (Settlements_Number, Settlements_TypeSuffix, Settlements_ExchangeSegmentID, Settlements_FinYear,
  Settlements_StartDateTime, Settlements_FundsPayin, Settlements_EndDateTime)
select '2026240', s, e, '2026-2027', '2026-12-11', '2026-12-15', '2026-12-18'
from (values ('N', 1), ('F', 2), ('D', 4), ('F', 5), ('M', 7)) v(s, e);
insert into Master_FinYear values ('2026-2027', '2026-04-01', '2027-03-31');
insert into tbl_master_globalSettings values (5, 'GS_DEBUGSTATE', '1');

insert into tbl_master_user values (1, 'admin', 'admin123', 'Administrator', 'COR0000001', 1, '1,2,3'),
  (2, 'clerk', 'clerk123', 'Clerk', 'COR0000001', 1, '1,2,3');
insert into tbl_trans_pageAccess select u, p from (values (1), (2)) a(u),
  unnest(array['CfSettings.aspx', 'ConsumerComp_general.aspx', 'CustodialTradeModification.aspx', 'DividendRatesMaster.aspx',
    'Employee_Remarks.aspx', 'Remove_ExpiryProductsPLData.aspx', 'UnreconsiledTrades.aspx', 'frmImportNsdlACA.aspx',
    'frm_OBRETIXClosingRates.aspx', 'frm_insurancecommissionslab.aspx']) p
  where not (u = 2 and p = 'DividendRatesMaster.aspx');

insert into tbl_master_salutation values (1, 'Mr.'), (2, 'Mrs.'), (3, 'Ms.'), (24, 'M/s');
insert into tbl_master_legalstatus values (1, 'Individual'), (2, 'Partnership'), (3, 'Private Limited Company'), (4, 'Public Limited Company');
insert into tbl_master_contactstatus values (1, 'Active'), (2, 'Dormant'), (3, 'Closed');
insert into tbl_master_ContactSource values (1, 'Advertisement'), (2, 'Reference'), (3, 'Walk-in');
insert into tbl_master_branch values (1, 'Head Office', 'HO'), (2, 'Andheri', 'AND'), (3, 'Pune', 'PUN');
insert into tbl_master_groupmaster values (1, 'Sharma Family', 'SHF', 'Family'), (2, 'Mehta Family', 'MHF', 'Family'),
  (3, 'North Dealers', 'NDL', 'Dealer');
insert into tbl_master_remarkCategory values (1, 'General'), (2, 'Follow-up'), (3, 'Complaint');

insert into tbl_master_contact (cnt_internalId, cnt_ucc, cnt_salutation, cnt_firstName, cnt_middleName, cnt_lastName,
  cnt_shortName, cnt_branchId, cnt_DOB, cnt_anniversaryDate, cnt_legalStatus, cnt_contactSource, cnt_referedBy,
  cnt_contactType, cnt_contactStatus, lastModifyDate, lastModifyUser) values
  ('CL0000001', 'UCC001', 1, 'Rajesh', 'Kumar', 'Sharma', 'RSHARMA', 1, '1975-03-12', '1900-01-01', 1, 2, '', 'CL', 1, '2026-12-01', 1),
  ('CL0000002', 'UCC002', 2, 'Sunita', '', 'Sharma', 'SSHARMA', 1, '1978-07-21', '1900-01-01', 1, 2, '', 'CL', 1, '2026-12-01', 1),
  ('CL0000003', 'UCC003', 1, 'Amit', '', 'Mehta', 'AMEHTA', 2, '1982-01-05', '1900-01-01', 1, 1, '', 'CL', 1, '2026-12-01', 1),
  ('CL0000004', 'UCC004', 3, 'Priya', '', 'Nair', 'PNAIR', 2, '1990-11-30', '1900-01-01', 1, 3, '', 'CL', 1, '2026-12-01', 1),
  ('CL0000005', 'UCC005', 1, 'Vikram', '', 'Rao', 'VRAO', 3, '1969-09-09', '1900-01-01', 1, 1, '', 'CL', 2, '2026-12-01', 1),
  ('CL0000006', '', 3, 'Neha', '', 'Joshi', 'NJOSHI', 3, '1995-02-14', '1900-01-01', 1, 3, '', 'CL', 1, '2026-12-01', 1),
  ('CF0000001', '', 24, 'Bajaj Finance', '', '', 'BAJFIN', 1, '1987-03-25', '1900-01-01', 3, 2, 'Rajesh Sharma', 'CF', 2, '2026-12-01', 1);
insert into tbl_master_contactexchange values ('CL0000001', 'COR0000001', 'UCC001'), ('CL0000002', 'COR0000001', 'UCC002'),
  ('CL0000003', 'COR0000001', 'UCC003'), ('CL0000004', 'COR0000001', 'UCC004'), ('CL0000005', 'COR0000001', 'UCC005');
insert into tbl_trans_group values ('CL0000001', 1), ('CL0000002', 1), ('CL0000003', 2), ('CL0000004', 3), ('CL0000005', 3);
insert into tbl_trans_remarks (rem_contactId, cat_id, rem_remarks) values ('CF0000001', 1, 'KYC documents received'),
  ('CF0000001', 2, 'Call back about the agreement');

insert into Master_Products values (101, 'Reliance Industries Ltd', 'RELIANCE', 1, null), (102, 'Infosys Ltd', 'INFY', 1, null),
  (103, 'Tata Steel Ltd', 'TATASTEEL', 4, null), (104, 'HDFC Bank Ltd', 'HDFCBANK', 4, null),
  (201, 'NIFTY Futures', 'NIFTY', 2, CURRENT_DATE), (202, 'BANKNIFTY Futures', 'BANKNIFTY', 2, '2026-12-11'),
  (203, 'NIFTY Futures Far', 'NIFTYFAR', 2, CURRENT_DATE + 45), (301, 'SENSEX Futures', 'SENSEX', 5, CURRENT_DATE),
  (401, 'Gold', 'GOLD', 7, CURRENT_DATE + 50), (402, 'Silver', 'SILVER', 7, CURRENT_DATE);

insert into Config_ScripMain (ScripMain_CID, ScripMain_GroupID, ScripMain_CompanyID, ScripMain_SegmentID, ScripMain_DateFrom, ScripMain_DateTo) values
  ('CL0000001', null, 'COR0000001', 1, '2026-04-01', '2026-09-30'), ('CL0000001', null, 'COR0000001', 1, '2026-10-01', '2027-03-31'),
  ('CL0000003', null, 'COR0000001', 3, '2026-04-01', '2027-03-31'), (null, 1, 'COR0000001', 1, '2026-04-01', '2027-03-31'),
  (null, 2, 'COR0000001', 1, '2026-06-01', '2026-12-31');

insert into Trans_DividendRates (DividendRates_ExDate, DividendRates_AssetID, DividendRates_Rate) values
  ('2026-11-20', 101, 8.5), ('2026-10-15', 102, 18), ('2026-12-01', 104, 19.5), ('2026-08-01', 103, 3.6),
  ('2026-07-01', 101, 2.5);

-- trades: segment = exch_internalId; settlement segments on 2026-12-11, the others today
insert into Trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_TradeDate,
  ExchangeTrades_SettlementNumber, ExchangeTrades_SettlementType, ExchangeTrades_CustomerID, ExchangeTrades_CustomerUcc,
  ExchangeTrades_ProductID, ExchangeTrades_SecuritySymbol, ExchangeTrades_OrderNumber, ExchangeTrades_TradeNumber,
  ExchangeTrades_TradeEntryTime, ExchangeTrades_TerminalID, ExchangeTrades_CTCLID, ExchangeTrades_BuySellFlag,
  ExchangeTrades_UnitPriceQuantity, ExchangeTrades_UnitPrice, ExchangeTrades_TransactionType, ExchangeTrades_ConfirmFlag,
  ExchangeTrades_CustodialFlag, ExchangeTrades_Processed)
select 'COR0000001', s, d, '2026240', st, c, u, p, sym, o, t, d + tm::interval, term, ctcl, f, q, pr, tt, cf, cu, pd
from (values
  (1, date '2026-12-11', 'N', 'CL0000001', 'UCC001', 101, 'RELIANCE', 'O1001', 'T5001', '09:15:10', '11001', '400000000001', 'B', 100, 2450.5, 'CLI', 'Y', 'N', 0),
  (1, '2026-12-11', 'N', 'CL0000002', 'UCC002', 102, 'INFY', 'O1002', 'T5002', '10:20:00', '11001', '400000000002', 'S', 50, 1520.25, 'CLI', 'N', 'N', 0),
  (1, '2026-12-11', 'N', 'CL0000003', 'UCC003', 101, 'RELIANCE', 'O1003', 'T5003', '11:45:30', '11002', '400000000003', 'B', 10, 2455, 'PRO', 'Y', 'Y', 0),
  (1, '2026-12-11', 'N', null, 'UCC999', 102, 'INFY', 'O1004', 'T5004', '14:05:00', '11002', '400000000004', 'S', 1500, 1518.0125, 'CLI', 'N', 'N', 0),
  (1, '2026-12-11', 'N', 'CL0000005', 'UCC005', 102, 'INFY', 'O1005', 'T5005', null, '11003', '400000000005', 'B', 5, 1519.75, 'CLI', 'Y', 'N', 0),
  (3, '2026-12-11', 'D', 'CL0000001', 'UCC001', 103, 'TATASTEEL', 'O2001', 'T6001', '09:30:00', '21001', '500000000001', 'B', 200, 145.35, 'CLI', 'Y', 'N', 1),
  (3, '2026-12-11', 'D', 'CL0000004', 'UCC004', 104, 'HDFCBANK', 'O2002', 'T6002', '10:00:00', '21002', '500000000002', 'S', 30, 1650.1, 'CLI', 'N', 'N', 0),
  (3, '2026-12-11', 'D', null, 'UCC888', 103, 'TATASTEEL', 'O2003', 'T6003', '12:10:00', '21002', '500000000003', 'B', 40, 146, 'CLI', 'N', 'N', 0),
  (2, CURRENT_DATE, 'F', 'CL0000003', 'UCC003', 201, 'NIFTY', 'O3001', 'T7001', '09:20:00', '31001', '600000000001', 'B', 75, 24350.5, 'CLI', 'Y', 'N', 0),
  (2, CURRENT_DATE, 'F', null, 'UCC777', 202, 'BANKNIFTY', 'O3002', 'T7002', '13:00:00', '31001', '600000000002', 'S', 30, 51200, 'CLI', 'N', 'N', 0),
  (4, CURRENT_DATE, 'F', 'CL0000004', 'UCC004', 301, 'SENSEX', 'O4001', 'T8001', '10:30:00', '41001', '700000000001', 'B', 20, 80150, 'CLI', 'Y', 'N', 0),
  (5, CURRENT_DATE, 'M', 'CL0000005', 'UCC005', 401, 'GOLD', 'O5001', 'T9001', '11:00:00', '51001', '800000000001', 'B', 1, 78500, 'CLI', 'Y', 'N', 0),
  (5, CURRENT_DATE, 'M', null, 'UCC666', 402, 'SILVER', 'O5002', 'T9002', '15:30:00', '51001', '800000000002', 'S', 2, 92000.5, 'CLI', 'N', 'N', 0)
) v(s, d, st, c, u, p, sym, o, t, tm, term, ctcl, f, q, pr, tt, cf, cu, pd)
union all -- 15 more NSE-CM trades so that lists run to two pages
select 'COR0000001', 1, '2026-12-11', '2026240', 'N', 'CL0000002', 'UCC002', 102, 'INFY', 'O11' || i, 'T51' || i,
  '2026-12-11 12:00'::timestamp + i * interval '1 minute', '11003', '400000000002', 'B', i, 1520 + i, 'CLI', 'N', 'N', 0
from generate_series(10, 24) i;

-- P&L rows (segment = exch_internalId): NIFTY and SENSEX expire today, BANKNIFTY expired 2026-12-11, NIFTYFAR later
insert into Trans_ProductsPL (ProductsPL_CompanyID, ProductsPL_SegmentID, ProductsPL_CustomerID, ProductsPL_ProductID,
  ProductsPL_Quantity, ProductsPL_Amount) values
  ('COR0000001', 2, 'CL0000001', 201, 75, 12500), ('COR0000001', 2, 'CL0000002', 201, -75, -3400),
  ('COR0000001', 2, 'CL0000003', 201, 150, 8000), ('COR0000001', 2, 'CL0000004', 202, 25, 1500),
  ('COR0000001', 2, 'CL0000005', 201, 50, -2000), ('COR0000001', 2, 'CL0000006', 201, 25, 500),
  ('COR0000001', 2, 'CL0000001', 203, 75, 900), ('COR0000001', 4, 'CL0000004', 301, 10, 4500),
  ('COR0000001', 4, 'CL0000005', 301, -10, -1200);

-- insurance commission slabs (payable); ids 1-15 are the deletion cases, 16-17 receivable
insert into tbl_master_insurername values ('INS0000001', 'LIC of India');
insert into tbl_master_products values ('PRD0000001', 'Jeevan Anand');
insert into Master_InsCommissionSlab (InsCommissionSlab_Code, InsCommissionSlab_Type, InsCommissionSlab_SlabType,
  InsCommissionSlab_MinPPT, InsCommissionSlab_MaxPPT, InsCommissionSlab_MinAmount, InsCommissionSlab_MaxAmount, InsCommissionSlab_Rate,
  InsCommissionSlab_FixedAmount, InsCommissionSlab_Notes, InsCommissionSlab_ORC, InsCommissionSlab_Company, InsCommissionSlab_Scheme,
  InsCommissionSlab_Mode)
select c, t, st, a, b, mn::money, mx::money, r, 0::money, '', 1.5, 'INS0000001', 'PRD0000001', 'Y' from (values
  ('AMT-BOTH', 'B', 'P', 1, 10, 0.01, 50000, 5), ('AMT-BOTH', 'B', 'P', 1, 10, 50000.01, 100000, 6),
  ('AMT-BOTH', 'B', 'P', 1, 10, 100000.01, 999999999999, 7),
  ('AMT-UP', 'B', 'P', 1, 10, 0.01, 50000, 5), ('AMT-UP', 'B', 'P', 1, 10, 50000.01, 999999999999, 6),
  ('AMT-LOW', 'B', 'P', 1, 10, 0.01, 50000, 5), ('AMT-LOW', 'B', 'P', 1, 10, 50000.01, 999999999999, 6),
  ('TRM-BOTH', 'B', 'P', 1, 5, 0.01, 999999999999, 4), ('TRM-BOTH', 'B', 'P', 6, 10, 0.01, 999999999999, 5),
  ('TRM-BOTH', 'B', 'P', 11, 20, 0.01, 999999999999, 6),
  ('TRM-UP', 'B', 'P', 1, 5, 0.01, 999999999999, 4), ('TRM-UP', 'B', 'P', 6, 10, 0.01, 999999999999, 5),
  ('TRM-LOW', 'B', 'P', 1, 5, 0.01, 999999999999, 4), ('TRM-LOW', 'B', 'P', 6, 10, 0.01, 999999999999, 5),
  ('SOLO', 'B', 'P', 1, 10, 0.01, 999999999999, 8),
  ('RCV-1', 'B', 'R', 1, 10, 0.01, 999999999999, 10), ('RCV-1', 'R', 'R', 1, 10, 0.01, 999999999999, 2),
  ('TRM-FOUR', 'B', 'P', 1, 5, 0.01, 999999999999, 4), ('TRM-FOUR', 'B', 'P', 6, 10, 0.01, 999999999999, 5),
  ('TRM-FOUR', 'B', 'P', 11, 15, 0.01, 999999999999, 6), ('TRM-FOUR', 'B', 'P', 16, 20, 0.01, 999999999999, 7)
) v(c, t, st, a, b, mn, mx, r);
