-- Master tables that several pages share (company, segments, exchanges, products, settlements,
-- clients, accounts, currencies, units). Page-specific tables live in the later db files, which
-- add the columns they need with "alter table ... add column if not exists".
create table tbl_master_company (cmp_id serial primary key, cmp_internalid varchar(20) unique, cmp_name varchar(200));
create table tbl_master_segment (seg_id int primary key, seg_name varchar(50));
create table tbl_master_exchange (exh_id serial primary key, exh_cntid varchar(20), exh_shortname varchar(50));
-- A company's membership of an exchange segment.
create table tbl_master_companyexchange (exch_internalid serial primary key, exch_compid varchar(20), exch_exchid varchar(20),
  exch_segmentid varchar(20), exch_membershiptype varchar(50));
create table master_exchange (exchange_id serial primary key, exchange_name varchar(100), exchange_shortname varchar(50));
create table master_currency (currency_id serial primary key, currency_name varchar(50), currency_alphacode varchar(10));
create table master_uom (uom_id serial primary key, uom_shortname varchar(20));
create table master_products (products_id serial primary key, products_name varchar(200), products_shortname varchar(50),
  products_exchangesegmentid int);
create table tbl_master_products (prds_internalid varchar(20) primary key, prds_description varchar(200));
create table master_settlements (settlements_id serial primary key, settlements_number varchar(10), settlements_typesuffix varchar(2),
  settlements_exchangesegmentid int, settlements_finyear varchar(10), settlements_startdatetime timestamp,
  settlements_enddatetime timestamp, settlements_fundspayin timestamp);
create table tbl_master_contact (cnt_id serial primary key, cnt_internalid varchar(20) unique, cnt_firstname varchar(100),
  cnt_middlename varchar(100), cnt_lastname varchar(100), cnt_ucc varchar(30));
create table master_mainaccount (mainaccount_id serial primary key, mainaccount_accountcode varchar(20), mainaccount_name varchar(200),
  mainaccount_referenceid int, mainaccount_subledgertype varchar(20));

-- Seed: one company, its segments, exchanges, a financial year's settlement.
insert into tbl_master_company (cmp_internalid, cmp_name) values ('COR0000001', 'Demo Broking Ltd');
insert into tbl_master_segment values (1, 'NSE-CM'), (2, 'NSE-FO'), (5, 'BSE-FO'), (20, 'MCX-COMM'), (47, 'INMX-COMM');
insert into tbl_master_exchange (exh_cntid, exh_shortname) values ('EXC0000001', 'NSE'), ('EXC0000002', 'BSE'), ('EXC0000003', 'MCX');
insert into tbl_master_companyexchange (exch_compid, exch_exchid, exch_segmentid, exch_membershiptype) values
  ('COR0000001', 'EXC0000001', 'CM', 'NSE-CM'), ('COR0000001', 'EXC0000001', 'FO', 'NSE-FO');
insert into master_exchange (exchange_name, exchange_shortname) values ('National Stock Exchange', 'NSE'), ('Bombay Stock Exchange', 'BSE');
insert into master_currency (currency_name, currency_alphacode) values ('Indian Rupee', 'INR'), ('US Dollar', 'USD');
insert into master_uom (uom_shortname) values ('KG'), ('BBL');
insert into master_settlements (settlements_number, settlements_typesuffix, settlements_exchangesegmentid, settlements_finyear,
  settlements_startdatetime, settlements_enddatetime, settlements_fundspayin)
  values ('2026001', 'N', 1, '2026-2027', '2026-12-14', '2026-12-14', '2026-12-15');
