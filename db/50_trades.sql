-- Trades: trade entry (ENTRD exchange trades), trade processing into customer trades, expiry trade
-- generation for futures and options. Trans_ExchangeTrades comes from 40_imports.sql.
-- A trade's ProductSeriesID is the product (Master_Products); its contract is the product with the
-- trade's series, expiry and strike. Series CE/PE are options (call/put); other series with an
-- expiry are futures. Generated expiry trades are customer trades of type EXPIR (futures), EXC
-- (an option long closed) and ASN (an option short closed).

alter table trans_exchangetrades add column if not exists exchangetrades_finyear varchar(10),
  add column if not exists exchangetrades_settlementnumber varchar(10), add column if not exists exchangetrades_settlementtype varchar(2);

-- A client's trades as the back office books them; OriginalTransactionID is set on a trade split
-- from another, ExchangeTradeID on a trade made by processing.
create table trans_customertrades (customertrades_id serial primary key, customertrades_companyid varchar(20),
  customertrades_exchangesegment int, customertrades_branchid int, customertrades_finyear varchar(10),
  customertrades_settlementnumber varchar(10), customertrades_settlementtype varchar(2), customertrades_tradedate timestamp,
  customertrades_transactiontype varchar(10), customertrades_exchangetradeid int, customertrades_originaltransactionid int,
  customertrades_customerid varchar(20), customertrades_buysell char(1), customertrades_productseriesid int,
  customertrades_securitysymbol varchar(50), customertrades_securityseries varchar(20), customertrades_securityexpiry timestamp,
  customertrades_securitystrikeprice numeric(28,4), customertrades_unitpricequantity numeric(28,4),
  customertrades_unitprice numeric(28,4), customertrades_contractnotenumber varchar(30), customertrades_createuser int,
  customertrades_createdatetime timestamp);

-- "'C01','C02'" or "12,15" (as the pages' callbacks build them) as an array.
create function trades_list(p_list text) returns text[] language sql immutable as $$
  select string_to_array(replace(replace(p_list, '''', ''), ' ', ''), ',')
$$;

create function trades_clientname(p_id varchar) returns varchar language sql stable as $$
  select trim(concat_ws(' ', cnt_firstname, cnt_middlename, cnt_lastname)) from tbl_master_contact where cnt_internalid = p_id
$$;

-- TradesEntryDisplayNSE: the day's entered trades of the settlement, one row per client side;
-- quantity and price as text for the page to format.
create function tradesentrydisplaynse(p_companyid varchar, p_date timestamp, p_segment int, p_mastersegment varchar,
  p_branchid varchar, p_settno varchar, p_setttype varchar) returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
  open c for select exchangetrades_id, exchangetrades_customerid as cnt_internalid,
      trades_clientname(exchangetrades_customerid) || ' [' || coalesce(exchangetrades_ucc, '') || ']' as name,
      trim(concat_ws(' ', exchangetrades_securitysymbol, exchangetrades_securityseries)) as instrument,
      case exchangetrades_buysell when 'B' then 'Buy' else 'Sell' end as flag,
      exchangetrades_unitpricequantity::varchar as unitpricequantity, exchangetrades_unitprice::varchar as unitprice
    from trans_exchangetrades
    where exchangetrades_transactiontype = 'ENTRD' and exchangetrades_companyid = p_companyid
      and exchangetrades_segment = p_segment and exchangetrades_tradedate::date = p_date::date
      and exchangetrades_branchid::text = any(trades_list(p_branchid))
      and exchangetrades_settlementnumber = p_settno and exchangetrades_settlementtype = p_setttype
    order by exchangetrades_id;
  return next c;
end $$;

-- TradesEntry: @TYPE 1 enters a buy of @BUYCLIENT, 2 a sell of @SELLCLIENT, 3 both, each side's
-- CounterPartyID naming the other. @Remarks 1 is zero brokerage (0BRKG).
create function tradesentry(p_date timestamp, p_segment int, p_companyid varchar, p_createuser int, p_finyear varchar,
  p_settno varchar, p_setttype varchar, p_buyclient varchar, p_sellclient varchar, p_scrip int, p_qty numeric,
  p_rate numeric, p_orderno varchar, p_tradeno varchar, p_remarks varchar, p_category varchar, p_mastersegment varchar,
  p_type int) returns void language plpgsql as $$
declare b int; s int;
begin
  if p_type in (1, 3) then b := tradesentry_side(p_date, p_segment, p_companyid, p_createuser, p_finyear, p_settno, p_setttype,
    p_buyclient, 'B', p_scrip, p_qty, p_rate, p_orderno, p_tradeno, p_remarks, p_category); end if;
  if p_type in (2, 3) then s := tradesentry_side(p_date, p_segment, p_companyid, p_createuser, p_finyear, p_settno, p_setttype,
    p_sellclient, 'S', p_scrip, p_qty, p_rate, p_orderno, p_tradeno, p_remarks, p_category); end if;
  update trans_exchangetrades set exchangetrades_counterpartyid = case exchangetrades_id when b then s else b end
    where p_type = 3 and exchangetrades_id in (b, s);
end $$;

create function tradesentry_side(p_date timestamp, p_segment int, p_companyid varchar, p_createuser int, p_finyear varchar,
  p_settno varchar, p_setttype varchar, p_client varchar, p_buysell char, p_scrip int, p_qty numeric, p_rate numeric,
  p_orderno varchar, p_tradeno varchar, p_remarks varchar, p_category varchar) returns int language sql as $$
  insert into trans_exchangetrades (exchangetrades_companyid, exchangetrades_segment, exchangetrades_branchid,
      exchangetrades_tradedate, exchangetrades_transactiontype, exchangetrades_ordernumber, exchangetrades_tradenumber,
      exchangetrades_ucc, exchangetrades_customerid, exchangetrades_buysell, exchangetrades_securitysymbol,
      exchangetrades_securityseries, exchangetrades_productseriesid, exchangetrades_securitystrikeprice,
      exchangetrades_unitpricequantity, exchangetrades_unitprice, exchangetrades_tradecategory, exchangetrades_remarks,
      exchangetrades_finyear, exchangetrades_settlementnumber, exchangetrades_settlementtype, exchangetrades_createuser,
      exchangetrades_createdatetime)
    select p_companyid, p_segment, c.cnt_branchid, p_date, 'ENTRD', p_orderno, p_tradeno, c.cnt_ucc, c.cnt_internalid, p_buysell,
      p.products_shortname, 'EQ', p.products_id, 0, p_qty, p_rate, p_category, case when p_remarks = '1' then '0BRKG' end,
      p_finyear, p_settno, p_setttype, p_createuser, now()
    from tbl_master_contact c, master_products p where c.cnt_internalid = p_client and p.products_id = p_scrip
  returning exchangetrades_id
$$;

-- TradesEntryModify: changes an unprocessed entered trade (both sides) in place.
create function tradesentrymodify(p_date timestamp, p_segment int, p_companyid varchar, p_finyear varchar, p_settno varchar,
  p_setttype varchar, p_scrip int, p_qty numeric, p_rate numeric, p_orderno varchar, p_tradeno varchar, p_remarks varchar,
  p_category varchar, p_mastersegment varchar, p_exchid int) returns void language sql as $$
  update trans_exchangetrades set exchangetrades_productseriesid = p.products_id, exchangetrades_securitysymbol = p.products_shortname,
      exchangetrades_unitpricequantity = p_qty, exchangetrades_unitprice = p_rate, exchangetrades_ordernumber = p_orderno,
      exchangetrades_tradenumber = p_tradeno, exchangetrades_tradecategory = p_category,
      exchangetrades_remarks = case when p_remarks = '1' then '0BRKG' end
    from master_products p
    where p.products_id = p_scrip and (exchangetrades_id = p_exchid or exchangetrades_counterpartyid = p_exchid)
      and exchangetrades_transactiontype = 'ENTRD' and exchangetrades_custtransactionid is null
      and exchangetrades_companyid = p_companyid and exchangetrades_segment = p_segment
$$;

-- The exchange trades of a date that trade processing works on (@ClientsID and @Instrument are
-- 'ALL' or lists; @SettType 'ALL' or 'Oth' for the given settlement only).
create function trades_selected(p_segment int, p_settlementno varchar, p_tradedate timestamp, p_companyid varchar,
  p_clientsid varchar, p_instrument varchar, p_setttype varchar) returns setof trans_exchangetrades language sql stable as $$
  select * from trans_exchangetrades
  where exchangetrades_segment = p_segment and exchangetrades_companyid = p_companyid
    and exchangetrades_tradedate::date = p_tradedate::date
    and (p_clientsid = 'ALL' or exchangetrades_customerid = any(trades_list(p_clientsid)))
    and (p_instrument = 'ALL' or exchangetrades_productseriesid::text = any(trades_list(p_instrument)))
    and (p_setttype = 'ALL' or exchangetrades_settlementnumber || exchangetrades_settlementtype = trim(p_settlementno))
$$;

-- TRADE_PROCESS_TEST: books each unprocessed exchange trade of the date as a customer trade.
-- Trades whose client code (UCC) or product is unknown stay unprocessed and are listed.
-- STATUS 0 all booked, 1 clients missing, 2 products missing, 12 both.
create function trade_process_test(p_trades_segment int, p_trades_settlementno varchar, p_tradedate timestamp,
  p_createuser int, p_companyid varchar, p_clientsid varchar, p_instrument varchar, p_setttype varchar,
  p_exchangesegment varchar) returns setof refcursor language plpgsql as $$
declare c1 refcursor; c2 refcursor; clients boolean; products boolean;
begin
  update trans_exchangetrades e set exchangetrades_customerid = c.cnt_internalid, exchangetrades_branchid = c.cnt_branchid
    from tbl_master_contact c where e.exchangetrades_customerid is null and c.cnt_ucc = e.exchangetrades_ucc
      and e.exchangetrades_id in (select exchangetrades_id from trades_selected(p_trades_segment, p_trades_settlementno,
        p_tradedate, p_companyid, 'ALL', p_instrument, p_setttype));
  -- (cursors see the trades as they are when opened, before the booking below)
  open c2 for select exchangetrades_ucc as code, 'Client not found' as name from trades_selected(p_trades_segment,
      p_trades_settlementno, p_tradedate, p_companyid, p_clientsid, p_instrument, p_setttype)
      where exchangetrades_custtransactionid is null and exchangetrades_customerid is null
    union select exchangetrades_securitysymbol, 'Product not found' from trades_selected(p_trades_segment,
      p_trades_settlementno, p_tradedate, p_companyid, p_clientsid, p_instrument, p_setttype) t
      where exchangetrades_custtransactionid is null
        and not exists (select 1 from master_products where products_id = t.exchangetrades_productseriesid)
    order by 2, 1;
  clients := exists (select 1 from trades_selected(p_trades_segment, p_trades_settlementno, p_tradedate, p_companyid,
    p_clientsid, p_instrument, p_setttype) where exchangetrades_custtransactionid is null and exchangetrades_customerid is null);
  products := exists (select 1 from trades_selected(p_trades_segment, p_trades_settlementno, p_tradedate, p_companyid,
    p_clientsid, p_instrument, p_setttype) t where exchangetrades_custtransactionid is null
    and not exists (select 1 from master_products where products_id = t.exchangetrades_productseriesid));
  open c1 for select case when clients and products then 12 when clients then 1 when products then 2 else 0 end as status;
  with booked as (
    insert into trans_customertrades (customertrades_companyid, customertrades_exchangesegment, customertrades_branchid,
        customertrades_finyear, customertrades_settlementnumber, customertrades_settlementtype, customertrades_tradedate,
        customertrades_transactiontype, customertrades_exchangetradeid, customertrades_customerid, customertrades_buysell,
        customertrades_productseriesid, customertrades_securitysymbol, customertrades_securityseries,
        customertrades_securityexpiry, customertrades_securitystrikeprice, customertrades_unitpricequantity,
        customertrades_unitprice, customertrades_createuser, customertrades_createdatetime)
      select exchangetrades_companyid, exchangetrades_segment, exchangetrades_branchid, exchangetrades_finyear,
        coalesce(exchangetrades_settlementnumber, left(p_trades_settlementno, 7)),
        coalesce(exchangetrades_settlementtype, substr(p_trades_settlementno, 8, 1)), exchangetrades_tradedate,
        exchangetrades_transactiontype, exchangetrades_id, exchangetrades_customerid, exchangetrades_buysell,
        exchangetrades_productseriesid, exchangetrades_securitysymbol, exchangetrades_securityseries,
        exchangetrades_securityexpiry, exchangetrades_securitystrikeprice, exchangetrades_unitpricequantity,
        exchangetrades_unitprice, p_createuser, now()
      from trades_selected(p_trades_segment, p_trades_settlementno, p_tradedate, p_companyid, p_clientsid, p_instrument,
        p_setttype) t
      where exchangetrades_custtransactionid is null and exchangetrades_customerid is not null
        and exists (select 1 from master_products where products_id = t.exchangetrades_productseriesid)
      returning customertrades_id, customertrades_exchangetradeid)
  update trans_exchangetrades set exchangetrades_custtransactionid = booked.customertrades_id
    from booked where exchangetrades_id = booked.customertrades_exchangetradeid;
  return next c1;
  return next c2;
end $$;

-- CheckContractNoForProcessing: STATUS 1 when a processed trade of the selection already has a
-- contract note; otherwise the processing of the selection is undone (STATUS 2) to be run again.
create function checkcontractnoforprocessing(p_trades_segment int, p_trades_settlementno varchar, p_tradedate timestamp,
  p_companyid varchar, p_clientsid varchar, p_instrument varchar, p_setttype varchar, p_exchangesegment varchar)
returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
  if exists (select 1 from trades_selected(p_trades_segment, p_trades_settlementno, p_tradedate, p_companyid, p_clientsid,
      p_instrument, p_setttype) e join trans_customertrades on customertrades_contractnotenumber is not null
      and e.exchangetrades_custtransactionid in (customertrades_id, customertrades_originaltransactionid)) then
    open c for select 1 as status;
  else
    delete from trans_customertrades c using trades_selected(p_trades_segment, p_trades_settlementno, p_tradedate, p_companyid,
      p_clientsid, p_instrument, p_setttype) e
      where e.exchangetrades_custtransactionid in (c.customertrades_id, c.customertrades_originaltransactionid);
    update trans_exchangetrades set exchangetrades_custtransactionid = null where exchangetrades_id in (select exchangetrades_id
      from trades_selected(p_trades_segment, p_trades_settlementno, p_tradedate, p_companyid, p_clientsid, p_instrument, p_setttype));
    open c for select 2 as status;
  end if;
  return next c;
end $$;

-- Open positions (net of all customer trades) of contracts expiring on p_expiry, with the
-- contract's closing rate of that day (null when there is none).
create function trades_expirypositions(p_segment int, p_companyid varchar, p_expiry timestamp, p_options boolean)
returns table (clientid varchar, productid varchar, productseriesid int, series varchar, strike numeric, scripname varchar,
  netqty numeric, rate numeric) language sql stable as $$
  select p.*, (select min(closingrates_close) from trans_closingrates where closingrates_productid = p.productseriesid
      and closingrates_date = p_expiry::date and closingrates_expiry = p_expiry::date and closingrates_strike = p.strike
      and closingrates_optiontype = case when p.series in ('CE', 'PE') then p.series else '' end)
  from (select customertrades_customerid as clientid, (customertrades_productseriesid || '~' || customertrades_securityseries || '~' ||
        coalesce(customertrades_securitystrikeprice, 0)::numeric(28,2))::varchar as productid, customertrades_productseriesid as productseriesid,
        customertrades_securityseries::varchar as series, coalesce(customertrades_securitystrikeprice, 0)::numeric(28,2) as strike,
        concat_ws(' ', customertrades_securitysymbol, customertrades_securityseries, to_char(p_expiry, 'DD-Mon-YYYY'),
          case when customertrades_securityseries in ('CE', 'PE') then customertrades_securitystrikeprice::numeric(28,2)::text end)::varchar as scripname,
        sum(case customertrades_buysell when 'B' then 1 else -1 end * customertrades_unitpricequantity) as netqty
      from trans_customertrades
      where customertrades_exchangesegment = p_segment and customertrades_companyid = p_companyid
        and customertrades_securityexpiry::date = p_expiry::date and customertrades_tradedate::date <= p_expiry::date
        and (customertrades_securityseries in ('CE', 'PE')) = p_options
      group by 1, 2, 3, 4, 5, 6 having sum(case customertrades_buysell when 'B' then 1 else -1 end * customertrades_unitpricequantity) <> 0) p
$$;

-- Books the closing trade of a position at its rate on the expiry date.
create function trades_closeposition(p_clientid varchar, p_productid varchar, p_netqty numeric, p_rate numeric, p_type varchar,
  p_segment int, p_companyid varchar, p_finyear varchar, p_creatuser int, p_settno varchar, p_setttype varchar, p_expiry timestamp)
returns void language sql as $$
  insert into trans_customertrades (customertrades_companyid, customertrades_exchangesegment, customertrades_branchid,
      customertrades_finyear, customertrades_settlementnumber, customertrades_settlementtype, customertrades_tradedate,
      customertrades_transactiontype, customertrades_customerid, customertrades_buysell, customertrades_productseriesid,
      customertrades_securitysymbol, customertrades_securityseries, customertrades_securityexpiry,
      customertrades_securitystrikeprice, customertrades_unitpricequantity, customertrades_unitprice, customertrades_createuser,
      customertrades_createdatetime)
    select p_companyid, p_segment, c.cnt_branchid, p_finyear, p_settno, p_setttype, p_expiry, p_type, p_clientid,
      case when p_netqty > 0 then 'S' else 'B' end, p.products_id, p.products_shortname, split_part(p_productid, '~', 2),
      p_expiry, split_part(p_productid, '~', 3)::numeric, abs(p_netqty), p_rate, p_creatuser, now()
    from tbl_master_contact c, master_products p
    where c.cnt_internalid = p_clientid and p.products_id = split_part(p_productid, '~', 1)::int
$$;

-- Sp_ExpiryTradeGenerationFO: closes the futures positions expiring on @expirydate at that day's
-- closing rate. Answers status (1: a rate is missing, nothing booked) and the positions.
create function sp_expirytradegenerationfo(p_segment int, p_expirydate timestamp, p_mastersegment varchar, p_companyid varchar,
  p_instrumenttype varchar, p_finyear varchar, p_creatuser int, p_settno varchar, p_setttype varchar)
returns setof refcursor language plpgsql as $$
declare c1 refcursor; c2 refcursor; missing boolean;
begin
  missing := exists (select 1 from trades_expirypositions(p_segment, p_companyid, p_expirydate, false) where rate is null);
  open c1 for select case when missing then 1 else 0 end as status;
  -- (the cursor sees the positions as they are when opened, before the closing trades below)
  open c2 for select p.clientid, p.productid, p.scripname, trades_clientname(p.clientid) as clientname, c.cnt_ucc as ucc,
      greatest(p.netqty, 0) as buyqty, greatest(-p.netqty, 0) as sellqty, p.rate
    from trades_expirypositions(p_segment, p_companyid, p_expirydate, false) p
      left join tbl_master_contact c on c.cnt_internalid = p.clientid order by 3, 4;
  if not missing then
    perform trades_closeposition(clientid, productid, netqty, rate, 'EXPIR', p_segment, p_companyid, p_finyear, p_creatuser,
      p_settno, p_setttype, p_expirydate) from trades_expirypositions(p_segment, p_companyid, p_expirydate, false);
  end if;
  return next c1;
  return next c2;
end $$;

create function report_expirytradegenerationcommcurrency(p_segment int, p_expirydate timestamp, p_mastersegment varchar,
  p_companyid varchar, p_instrumenttype varchar, p_finyear varchar, p_creatuser int, p_settno varchar, p_setttype varchar)
returns setof refcursor language sql as $$
  select * from sp_expirytradegenerationfo(p_segment, p_expirydate, p_mastersegment, p_companyid, p_instrumenttype, p_finyear,
    p_creatuser, p_settno, p_setttype)
$$;

-- True when an option contract expiring on p_expirydate passes the page's filters (@OPTIONTYPE
-- BOTH/CALL/PUT; the others 'ALL', a list of products or, for @Expiry, an expiry date).
create function trades_optionchosen(p_productseriesid int, p_series varchar, p_underlying varchar, p_optiontype varchar,
  p_expiry varchar, p_instrument varchar, p_expirydate timestamp) returns boolean language sql stable as $$
  select (p_underlying = 'ALL' or p_productseriesid::text = any(trades_list(p_underlying)))
    and (p_expiry = 'ALL' or p_expiry::date = p_expirydate::date)
    and (p_instrument = 'ALL' or p_productseriesid::text = any(trades_list(p_instrument)))
    and (p_optiontype = 'BOTH' or p_series = case p_optiontype when 'CALL' then 'CE' when 'PUT' then 'PE' end)
$$;

-- ExpiryTradeGenerationOPTFO: the option positions expiring on @expirydate for review;
-- @GENERATETYPE ITM keeps only contracts with a closing rate above 0.
-- EXCQTY is the long quantity exercised, ASNQTY the short quantity assigned. Nothing is booked.
create function expirytradegenerationoptfo(p_segment int, p_expirydate timestamp, p_mastersegment varchar, p_companyid varchar,
  p_generatetype varchar, p_finyear varchar, p_underlying varchar, p_optiontype varchar, p_expiry varchar, p_instrument varchar)
returns setof refcursor language plpgsql as $$
declare c1 refcursor; c2 refcursor;
begin
  open c1 for select case when exists (select 1 from trades_expirypositions(p_segment, p_companyid, p_expirydate, true) p
      where rate is null and trades_optionchosen(p.productseriesid, p.series, p_underlying, p_optiontype, p_expiry, p_instrument,
        p_expirydate)) then 1 else 0 end as status;
  return next c1;
  open c2 for select p.clientid, p.productid, p.scripname, trades_clientname(p.clientid) as clientname, c.cnt_ucc as ucc,
      greatest(p.netqty, 0) as buyqty, greatest(-p.netqty, 0) as sellqty,
      case when p.rate > 0 then greatest(p.netqty, 0) else 0 end as excqty,
      case when p.rate > 0 then greatest(-p.netqty, 0) else 0 end as asnqty, p.rate
    from trades_expirypositions(p_segment, p_companyid, p_expirydate, true) p left join tbl_master_contact c on c.cnt_internalid = p.clientid
    where trades_optionchosen(p.productseriesid, p.series, p_underlying, p_optiontype, p_expiry, p_instrument, p_expirydate)
      and (p_generatetype <> 'ITM' or p.rate is null or p.rate > 0)
    order by 3, 4;
  return next c2;
end $$;

create function expirytradegenerationoptcommcurrency(p_segment int, p_expirydate timestamp, p_mastersegment varchar,
  p_companyid varchar, p_generatetype varchar, p_finyear varchar, p_underlying varchar, p_optiontype varchar, p_expiry varchar,
  p_instrument varchar) returns setof refcursor language sql as $$
  select * from expirytradegenerationoptfo(p_segment, p_expirydate, p_mastersegment, p_companyid, p_generatetype, p_finyear,
    p_underlying, p_optiontype, p_expiry, p_instrument)
$$;

-- ExpiryTradeGenerationOPTFO_INSERT: books the reviewed positions (XML rows CLIENTID, PRODUCTID,
-- BUYQTY, SELLQTY) as closing trades at the contract's closing rate on @expirydate.
create function expirytradegenerationoptfo_insert(p_tablereport text, p_segment int, p_mastersegment varchar,
  p_companyid varchar, p_finyear varchar, p_creatuser int, p_settno varchar, p_setttype varchar, p_expirydate timestamp)
returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
  perform trades_closeposition(x.clientid, x.productid, x.qty, coalesce((select min(closingrates_close) from trans_closingrates
      where closingrates_productid = split_part(x.productid, '~', 1)::int and closingrates_date = p_expirydate::date
        and closingrates_expiry = p_expirydate::date and closingrates_strike = split_part(x.productid, '~', 3)::numeric
        and closingrates_optiontype = split_part(x.productid, '~', 2)), 0),
    case when x.qty > 0 then 'EXC' else 'ASN' end, p_segment, p_companyid, p_finyear, p_creatuser, p_settno, p_setttype, p_expirydate)
  from (select (xpath('/Table/CLIENTID/text()', t))[1]::text as clientid, (xpath('/Table/PRODUCTID/text()', t))[1]::text as productid,
          (xpath('/Table/BUYQTY/text()', t))[1]::text::numeric - (xpath('/Table/SELLQTY/text()', t))[1]::text::numeric as qty
        from unnest(xpath('/NewDataSet/Table', p_tablereport::xml)) t) x
  where x.qty <> 0;
  open c for select 0 as status;
  return next c;
end $$;

create function expirytradegenerationoptcommcurrency_insert(p_tablereport text, p_segment int, p_mastersegment varchar,
  p_companyid varchar, p_finyear varchar, p_creatuser int, p_settno varchar, p_setttype varchar, p_expirydate timestamp)
returns setof refcursor language sql as $$
  select * from expirytradegenerationoptfo_insert(p_tablereport, p_segment, p_mastersegment, p_companyid, p_finyear,
    p_creatuser, p_settno, p_setttype, p_expirydate)
$$;

-- Delete_ExpiryTradeGenerationFutures: removes the futures expiry trades of the date; answers the
-- number removed (no row when none).
create function delete_expirytradegenerationfutures(p_segment int, p_expirydate timestamp, p_mastersegment varchar,
  p_companyid varchar) returns setof refcursor language plpgsql as $$
declare c refcursor; n int;
begin
  delete from trans_customertrades where customertrades_transactiontype = 'EXPIR' and customertrades_exchangesegment = p_segment
    and customertrades_companyid = p_companyid and customertrades_tradedate::date = p_expirydate::date;
  get diagnostics n = row_count;
  open c for select n as deleted where n > 0;
  return next c;
end $$;

-- Delete_ExpiryTradeGenerationOptions: removes the option expiry trades (EXC, ASN) of the date
-- that pass the page's filters; answers the number removed (no row when none).
create function delete_expirytradegenerationoptions(p_segment int, p_expirydate timestamp, p_mastersegment varchar,
  p_companyid varchar, p_generatetype varchar, p_assetid varchar, p_optiontype varchar, p_expiry varchar, p_scrip varchar)
returns setof refcursor language plpgsql as $$
declare c refcursor; n int;
begin
  delete from trans_customertrades where customertrades_transactiontype in ('EXC', 'ASN') and customertrades_exchangesegment = p_segment
    and customertrades_companyid = p_companyid and customertrades_tradedate::date = p_expirydate::date
    and trades_optionchosen(customertrades_productseriesid, customertrades_securityseries, p_assetid, p_optiontype, p_expiry,
      p_scrip, p_expirydate);
  get diagnostics n = row_count;
  open c for select n as deleted where n > 0;
  return next c;
end $$;
