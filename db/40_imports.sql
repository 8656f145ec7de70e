-- File imports: ICEX contracts, INAX closing rates, ICEX market statistics and open interest,
-- trade files (Pelnelor layout) and STT files. Each page copies the upload into the SaveCSVsql
-- folder and hands its path in; the procedure reads it with COPY into a temp table.
-- Dates in the files are dd-Mon-yyyy (or ISO). Every file but STT starts with a header line.

-- ICEX contract master.
create table master_icxcontracts (icxcontracts_id serial primary key, icxcontracts_code varchar(30) unique,
  icxcontracts_symbol varchar(50), icxcontracts_instrument varchar(20), icxcontracts_expiry date,
  icxcontracts_lotsize numeric(28,4), icxcontracts_ticksize numeric(28,4), icxcontracts_description varchar(200),
  icxcontracts_modifyuser int, icxcontracts_modifydatetime timestamp);

-- Daily closing rates and market statistics of an exchange's contracts (ICEX, INAX).
create table trans_closingrates (closingrates_id serial primary key, closingrates_exchange varchar(10) not null,
  closingrates_date date not null, closingrates_symbol varchar(50) not null, closingrates_instrument varchar(20) not null,
  closingrates_expiry date not null, closingrates_strike numeric(28,4) not null default 0,
  closingrates_optiontype varchar(5) not null default '', closingrates_productid int,
  closingrates_open numeric(28,4), closingrates_high numeric(28,4), closingrates_low numeric(28,4),
  closingrates_close numeric(28,4), closingrates_prevclose numeric(28,4), closingrates_volume numeric(28,4),
  closingrates_value numeric(28,4), closingrates_openinterest numeric(28,4), closingrates_modifyuser int,
  closingrates_modifydatetime timestamp,
  unique (closingrates_exchange, closingrates_date, closingrates_symbol, closingrates_instrument, closingrates_expiry,
    closingrates_strike, closingrates_optiontype));

-- Exchange trades (the trades pages use them too). Imported trades have TransactionType IMPRT,
-- opening trades OPENG; UCC is the client code of the file, CustomerID the client it matched.
create table if not exists trans_exchangetrades (exchangetrades_id serial primary key, exchangetrades_companyid varchar(20),
  exchangetrades_segment int, exchangetrades_branchid int, exchangetrades_tradedate timestamp,
  exchangetrades_transactiontype varchar(10), exchangetrades_ordernumber varchar(30), exchangetrades_tradenumber varchar(30),
  exchangetrades_ucc varchar(30), exchangetrades_customerid varchar(20), exchangetrades_buysell char(1),
  exchangetrades_securitysymbol varchar(50), exchangetrades_securityseries varchar(20), exchangetrades_securitycode varchar(30),
  exchangetrades_securityexpiry timestamp, exchangetrades_securitystrikeprice numeric(28,4),
  exchangetrades_productseriesid int, exchangetrades_unitpricequantity numeric(28,4), exchangetrades_unitprice numeric(28,4),
  exchangetrades_tradecategory varchar(20), exchangetrades_remarks varchar(100), exchangetrades_counterpartyid int,
  exchangetrades_custtransactionid int, exchangetrades_createuser int, exchangetrades_createdatetime timestamp);
alter table tbl_master_contact add column if not exists cnt_branchid int;

-- Client STT of F&O trades, from the exchange's STT file.
create table trans_sttfo (sttfo_id serial primary key, sttfo_date date, sttfo_segment int, sttfo_companyid varchar(20),
  sttfo_membercode varchar(20), sttfo_clientcode varchar(30), sttfo_instrument varchar(20), sttfo_symbol varchar(50),
  sttfo_expiry date, sttfo_strike numeric(28,4), sttfo_optiontype varchar(5), sttfo_taxablevalue numeric(28,4),
  sttfo_stt numeric(28,4), sttfo_createuser int, sttfo_createdatetime timestamp);

-- Reads a CSV file into the temp table tmp_import(c1..cN), all text.
create function import_readfile(p_filepath varchar, p_columns int, p_header boolean) returns void language plpgsql as $$
begin
  drop table if exists tmp_import;
  execute 'create temp table tmp_import (' ||
    (select string_agg('c' || i || ' text', ', ') from generate_series(1, p_columns) i) || ')';
  execute format('copy tmp_import from %L with (format csv, header %s)', p_filepath, p_header::text);
end $$;

-- SP_INSUP_ICXContractsCSV(@Module 'InsertICXCSV', @FilePath, @ModifyUser): adds or updates contracts
-- from ContractCode,Symbol,InstrumentType,ExpiryDate,LotSize,TickSize,Description.
create function sp_insup_icxcontractscsv(p_module varchar, p_filepath varchar, p_modifyuser int)
returns setof refcursor language plpgsql as $$
begin
  perform import_readfile(p_filepath, 7, true);
  insert into master_icxcontracts (icxcontracts_code, icxcontracts_symbol, icxcontracts_instrument, icxcontracts_expiry,
      icxcontracts_lotsize, icxcontracts_ticksize, icxcontracts_description, icxcontracts_modifyuser, icxcontracts_modifydatetime)
    select trim(c1), trim(c2), trim(c3), c4::date, c5::numeric, c6::numeric, trim(c7), p_modifyuser, now()
    from tmp_import where trim(c1) <> ''
  on conflict (icxcontracts_code) do update set icxcontracts_symbol = excluded.icxcontracts_symbol,
    icxcontracts_instrument = excluded.icxcontracts_instrument, icxcontracts_expiry = excluded.icxcontracts_expiry,
    icxcontracts_lotsize = excluded.icxcontracts_lotsize, icxcontracts_ticksize = excluded.icxcontracts_ticksize,
    icxcontracts_description = excluded.icxcontracts_description, icxcontracts_modifyuser = excluded.icxcontracts_modifyuser,
    icxcontracts_modifydatetime = excluded.icxcontracts_modifydatetime;
end $$;

-- Import_INAXClosingRates(@Module, @FilePath, @ModifyUser): loads the closing prices of
-- TradeDate,Symbol,InstrumentType,ExpiryDate,StrikePrice,OptionType,ClosePrice for the symbols that
-- match a product (Master_Products short name). Answers the message, then the unmatched products.
create function import_inaxclosingrates(p_module varchar, p_filepath varchar, p_modifyuser int)
returns setof refcursor language plpgsql as $$
declare r1 refcursor; r2 refcursor; n int;
begin
  perform import_readfile(p_filepath, 7, true);
  insert into trans_closingrates (closingrates_exchange, closingrates_date, closingrates_symbol, closingrates_instrument,
      closingrates_expiry, closingrates_strike, closingrates_optiontype, closingrates_productid, closingrates_close,
      closingrates_modifyuser, closingrates_modifydatetime)
    select 'INAX', t.c1::date, trim(t.c2), trim(t.c3), t.c4::date, coalesce(t.c5::numeric, 0), coalesce(trim(t.c6), ''),
      (select min(products_id) from master_products where products_shortname = trim(t.c2)), t.c7::numeric, p_modifyuser, now()
    from tmp_import t where exists (select 1 from master_products where products_shortname = trim(t.c2))
  on conflict (closingrates_exchange, closingrates_date, closingrates_symbol, closingrates_instrument, closingrates_expiry,
      closingrates_strike, closingrates_optiontype)
    do update set closingrates_close = excluded.closingrates_close, closingrates_productid = excluded.closingrates_productid,
      closingrates_modifyuser = excluded.closingrates_modifyuser, closingrates_modifydatetime = excluded.closingrates_modifydatetime;
  get diagnostics n = row_count;
  open r1 for select n || ' Closing Rates Imported Successfully!' as Message;
  return next r1;
  open r2 for select distinct trim(t.c2) as "Symbol", trim(t.c3) as "Instrument" from tmp_import t
    where not exists (select 1 from master_products where products_shortname = trim(t.c2)) order by 1, 2;
  return next r2;
end $$;

-- SP_INSUP_ClosingRates(@Module, @FilePath, @ModifyUser): ICEX market statistics.
-- InsertMarketStats: TradeDate,Symbol,InstrumentType,ExpiryDate,Open,High,Low,Close,PrevClose,Volume,Value
-- (a row already there is replaced); UpdateMarketStats: TradeDate,Symbol,InstrumentType,ExpiryDate,OpenInterest.
create function sp_insup_closingrates(p_module varchar, p_filepath varchar, p_modifyuser int)
returns setof refcursor language plpgsql as $$
begin
  if p_module = 'InsertMarketStats' then
    perform import_readfile(p_filepath, 11, true);
    insert into trans_closingrates (closingrates_exchange, closingrates_date, closingrates_symbol, closingrates_instrument,
        closingrates_expiry, closingrates_open, closingrates_high, closingrates_low, closingrates_close, closingrates_prevclose,
        closingrates_volume, closingrates_value, closingrates_modifyuser, closingrates_modifydatetime)
      select 'ICEX', c1::date, trim(c2), trim(c3), c4::date, c5::numeric, c6::numeric, c7::numeric, c8::numeric, c9::numeric,
        c10::numeric, c11::numeric, p_modifyuser, now() from tmp_import
    on conflict (closingrates_exchange, closingrates_date, closingrates_symbol, closingrates_instrument, closingrates_expiry,
        closingrates_strike, closingrates_optiontype)
      do update set closingrates_open = excluded.closingrates_open, closingrates_high = excluded.closingrates_high,
        closingrates_low = excluded.closingrates_low, closingrates_close = excluded.closingrates_close,
        closingrates_prevclose = excluded.closingrates_prevclose, closingrates_volume = excluded.closingrates_volume,
        closingrates_value = excluded.closingrates_value, closingrates_modifyuser = excluded.closingrates_modifyuser,
        closingrates_modifydatetime = excluded.closingrates_modifydatetime;
  elsif p_module = 'UpdateMarketStats' then
    perform import_readfile(p_filepath, 5, true);
    update trans_closingrates set closingrates_openinterest = t.c5::numeric, closingrates_modifyuser = p_modifyuser,
        closingrates_modifydatetime = now()
      from tmp_import t
      where closingrates_exchange = 'ICEX' and closingrates_date = t.c1::date and closingrates_symbol = trim(t.c2)
        and closingrates_instrument = trim(t.c3) and closingrates_expiry = t.c4::date;
  else
    raise exception 'SP_INSUP_ClosingRates: unknown module %', p_module;
  end if;
end $$;

-- Pelnelor trade file (read into tmp_import by the caller): TradeNo,TradeDate,OrderNo,ClientCode,Symbol,Series,ExpiryDate,StrikePrice,BuySell,Quantity,Price.
-- Loads the file's trades as p_type trades of the segment and company, after removing that type's
-- trades of the file's dates when p_replace; a trade number already there for its date is skipped.
-- Answers the summary per date, the client codes without a client (UCC) and the symbols without
-- a product of the segment; the trades are loaded either way.
create function import_pelnelor(p_user int, p_segment int, p_company varchar, p_type varchar,
  p_replace boolean) returns setof refcursor language plpgsql as $$
declare r1 refcursor; r2 refcursor; r3 refcursor;
begin
  drop table if exists tmp_trades;
  create temp table tmp_trades as
    select trim(c1) as tradeno, c2::date as tradedate, trim(c3) as orderno, trim(c4) as ucc, trim(c5) as symbol,
      trim(c6) as series, c7::date as expiry, coalesce(c8::numeric, 0) as strike, upper(trim(c9)) as buysell,
      c10::numeric as qty, c11::numeric as price from tmp_import;
  if p_replace then
    delete from trans_exchangetrades where exchangetrades_transactiontype = p_type and exchangetrades_segment = p_segment
      and exchangetrades_companyid = p_company and exchangetrades_tradedate in (select tradedate from tmp_trades);
  end if;
  insert into trans_exchangetrades (exchangetrades_companyid, exchangetrades_segment, exchangetrades_branchid,
      exchangetrades_tradedate, exchangetrades_transactiontype, exchangetrades_ordernumber, exchangetrades_tradenumber,
      exchangetrades_ucc, exchangetrades_customerid, exchangetrades_buysell, exchangetrades_securitysymbol,
      exchangetrades_securityseries, exchangetrades_securityexpiry, exchangetrades_securitystrikeprice,
      exchangetrades_productseriesid, exchangetrades_unitpricequantity, exchangetrades_unitprice,
      exchangetrades_createuser, exchangetrades_createdatetime)
    select p_company, p_segment, c.cnt_branchid, t.tradedate, p_type, t.orderno, t.tradeno, t.ucc, c.cnt_internalid,
      t.buysell, t.symbol, t.series, t.expiry, t.strike,
      (select min(products_id) from master_products where products_shortname = t.symbol and products_exchangesegmentid = p_segment),
      t.qty, t.price, p_user, now()
    from tmp_trades t left join tbl_master_contact c on c.cnt_ucc = t.ucc
    where not exists (select 1 from trans_exchangetrades e where e.exchangetrades_transactiontype = p_type
      and e.exchangetrades_segment = p_segment and e.exchangetrades_companyid = p_company
      and e.exchangetrades_tradedate = t.tradedate and e.exchangetrades_tradenumber = t.tradeno);
  open r1 for select to_char(t.tradedate, 'DD-Mon-YYYY') as "Trade Date", count(*) as "Trades In File",
      (select count(*) from trans_exchangetrades e where e.exchangetrades_transactiontype = p_type
        and e.exchangetrades_segment = p_segment and e.exchangetrades_companyid = p_company
        and e.exchangetrades_tradedate = t.tradedate) as "Trades Of The Date",
      sum(case when t.buysell = 'B' then t.qty else 0 end) as "Buy Qty", sum(case when t.buysell = 'S' then t.qty else 0 end) as "Sell Qty"
    from tmp_trades t group by t.tradedate order by t.tradedate;
  return next r1;
  open r2 for select distinct ucc as "Client Code" from tmp_trades t
    where not exists (select 1 from tbl_master_contact where cnt_ucc = t.ucc) order by 1;
  return next r2;
  open r3 for select distinct symbol as "Symbol", series as "Series" from tmp_trades t where not exists (select 1 from master_products
    where products_shortname = t.symbol and products_exchangesegmentid = p_segment) order by 1, 2;
  return next r3;
end $$;

-- Import_Pelnelor_Trades: a file with a date on or before @LckTradeDate answers "... LOCKED", one
-- after @ExpireDate "... EXPIRED"; @Delete 'Y' removes the imported trades of the file's dates and
-- answers how many; @ReImport 'Y' replaces them; otherwise the new trade numbers are added.
-- A message comes with the two (empty) missing lists, as the page reads all three tables.
create function import_pelnelor_trades(p_filepath varchar, p_modifyuser int, p_excsegmt int, p_companyid varchar,
  p_lcktradedate timestamp, p_expiredate timestamp, p_reimport varchar, p_delete varchar)
returns setof refcursor language plpgsql as $$
declare r1 refcursor; r2 refcursor; r3 refcursor; msg text; n int;
begin
  perform import_readfile(p_filepath, 11, true);
  if exists (select 1 from tmp_import where c2::date <= p_lcktradedate) then
    msg := 'Trades up to ' || to_char(p_lcktradedate, 'DD-Mon-YYYY') || ' are LOCKED !';
  elsif exists (select 1 from tmp_import where c2::date > p_expiredate) then
    msg := 'Your licence EXPIRED on ' || to_char(p_expiredate, 'DD-Mon-YYYY') || ' !';
  elsif p_delete = 'Y' then
    delete from trans_exchangetrades where exchangetrades_transactiontype = 'IMPRT' and exchangetrades_segment = p_excsegmt
      and exchangetrades_companyid = p_companyid and exchangetrades_tradedate in (select c2::date from tmp_import);
    get diagnostics n = row_count;
    msg := n || ' Trades Deleted Successfully !';
  end if;
  if msg is not null then
    open r1 for select msg as Message;
    open r2 for select null as "Client Code" where false;
    open r3 for select null as "Symbol" where false;
    return next r1; return next r2; return next r3;
    return;
  end if;
  return query select * from import_pelnelor(p_modifyuser, p_excsegmt, p_companyid, 'IMPRT', p_reimport = 'Y');
end $$;

-- Import_OpeningTrades_Pelnelor: the file's trades as opening (OPENG) trades, replacing the
-- opening trades of its dates; the same three answers.
create function import_openingtrades_pelnelor(p_filepath varchar, p_companyid varchar, p_segmentid int, p_modifyuser int)
returns setof refcursor language plpgsql as $$
begin
  perform import_readfile(p_filepath, 11, true);
  return query select * from import_pelnelor(p_modifyuser, p_segmentid, p_companyid, 'OPENG', true);
end $$;

-- STT files (no header; the page pads every record to 16 fields). The client records hold
-- RecordType,Date,MemberCode,ClientCode,InstrumentType,Symbol,ExpiryDate,StrikePrice,OptionType,
-- BuyQty,BuyValue,SellQty,SellValue,TaxableValue,STTRate,STT; the first format has them as record
-- 30, the second as record 40; the other records (header, totals) are not kept.
-- Modules: Select_Stt_ByDate answers the date's rows (none when not imported), Delete_Stt_ByDate,
-- InsertSTTFODataCSV loads the file for @Date.
create function import_sttfo(p_module varchar, p_date timestamp, p_modifyuser int, p_excsegmt int,
  p_company varchar, p_filepath varchar, p_record varchar) returns setof refcursor language plpgsql as $$
declare r1 refcursor;
begin
  if p_module = 'Select_Stt_ByDate' then
    open r1 for select sttfo_id, sttfo_clientcode, sttfo_stt from trans_sttfo
      where sttfo_date = p_date::date and sttfo_segment = p_excsegmt and sttfo_companyid = p_company;
    return next r1;
  elsif p_module = 'Delete_Stt_ByDate' then
    delete from trans_sttfo where sttfo_date = p_date::date and sttfo_segment = p_excsegmt and sttfo_companyid = p_company;
  elsif p_module = 'InsertSTTFODataCSV' then
    perform import_readfile(p_filepath, 16, false);
    insert into trans_sttfo (sttfo_date, sttfo_segment, sttfo_companyid, sttfo_membercode, sttfo_clientcode, sttfo_instrument,
        sttfo_symbol, sttfo_expiry, sttfo_strike, sttfo_optiontype, sttfo_taxablevalue, sttfo_stt, sttfo_createuser,
        sttfo_createdatetime)
      select p_date::date, p_excsegmt, p_company, trim(c3), trim(c4), trim(c5), trim(c6), c7::date, coalesce(c8::numeric, 0),
        trim(c9), c14::numeric, c16::numeric, p_modifyuser, now()
      from tmp_import where trim(c1) = p_record;
  else
    raise exception 'STT import: unknown module %', p_module;
  end if;
end $$;

-- SP_INSUP_STTFOCSV / SP_INSUP_STT2FOCSV(@Module, @Date, @ModifyUser, @ExcSegmt, @ExchangeTrades_CompanyID, @FilePath)
create function sp_insup_sttfocsv(p_module varchar, p_date timestamp, p_modifyuser int, p_excsegmt int,
  p_exchangetrades_companyid varchar, p_filepath varchar = null) returns setof refcursor language sql as $$
  select * from import_sttfo(p_module, p_date, p_modifyuser, p_excsegmt, p_exchangetrades_companyid, p_filepath, '30')
$$;
create function sp_insup_stt2focsv(p_module varchar, p_date timestamp, p_modifyuser int, p_excsegmt int,
  p_exchangetrades_companyid varchar, p_filepath varchar = null) returns setof refcursor language sql as $$
  select * from import_sttfo(p_module, p_date, p_modifyuser, p_excsegmt, p_exchangetrades_companyid, p_filepath, '40')
$$;
