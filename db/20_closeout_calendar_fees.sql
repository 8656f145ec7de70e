-- Arbitrage close-out (GenerateCloseOutTradesCom), NSDL calendar, POA detail, lodging (Sfooding), settlement fees.

-- Arbitrage cycles of a financial year, and the trades booked in them. Close-out trades that the
-- generate procedure makes carry ArbTrades_CloseOut = 'Y'.
create table master_arbcycle (arbcycle_id serial primary key, arbcycle_companyid varchar(20), arbcycle_finyear varchar(10),
  arbcycle_startdate timestamp, arbcycle_enddate timestamp);
create table trans_arbtrades (arbtrades_id serial primary key, arbtrades_companyid varchar(20), arbtrades_finyear varchar(10),
  arbtrades_cycleid int, arbtrades_segment int, arbtrades_productid int, arbtrades_tradedate timestamp,
  arbtrades_buysell char(1), arbtrades_quantity numeric(18,4), arbtrades_price numeric(18,4),
  arbtrades_closeout char(1) not null default 'N', arbtrades_createuser int, arbtrades_createdatetime timestamp);

-- Closes every open position (segment, product) of the cycle with an opposite trade on the cycle's
-- end date at the last traded price; earlier close-out trades of the cycle are replaced.
create function process_arbplcloseoutcom(p_arbcompanyid varchar, p_arbfinyear varchar, p_arbcycleid int, p_arbcreateuser int)
returns setof refcursor language plpgsql as $$
declare c refcursor; n int;
begin
  delete from trans_arbtrades where arbtrades_companyid = p_arbcompanyid and arbtrades_finyear = p_arbfinyear
    and arbtrades_cycleid = p_arbcycleid and arbtrades_closeout = 'Y';
  insert into trans_arbtrades (arbtrades_companyid, arbtrades_finyear, arbtrades_cycleid, arbtrades_segment, arbtrades_productid,
    arbtrades_tradedate, arbtrades_buysell, arbtrades_quantity, arbtrades_price, arbtrades_closeout, arbtrades_createuser,
    arbtrades_createdatetime)
  select p_arbcompanyid, p_arbfinyear, p_arbcycleid, p.seg, p.prd, cy.arbcycle_enddate,
    case when p.net > 0 then 'S' else 'B' end, abs(p.net),
    (select t.arbtrades_price from trans_arbtrades t where t.arbtrades_companyid = p_arbcompanyid
       and t.arbtrades_finyear = p_arbfinyear and t.arbtrades_cycleid = p_arbcycleid
       and t.arbtrades_segment is not distinct from p.seg and t.arbtrades_productid = p.prd
     order by t.arbtrades_tradedate desc, t.arbtrades_id desc limit 1),
    'Y', p_arbcreateuser, now()
  from (select arbtrades_segment seg, arbtrades_productid prd,
          sum(case when arbtrades_buysell = 'B' then arbtrades_quantity else -arbtrades_quantity end) net
        from trans_arbtrades where arbtrades_companyid = p_arbcompanyid and arbtrades_finyear = p_arbfinyear
          and arbtrades_cycleid = p_arbcycleid and arbtrades_closeout = 'N'
        group by arbtrades_segment, arbtrades_productid) p
  join master_arbcycle cy on cy.arbcycle_id = p_arbcycleid
  where p.net <> 0;
  get diagnostics n = row_count;
  open c for select case when n = 0 then 'No open position to close out'
    else 'Close-out trades generated: ' || n end as AlertStatus;
  return next c;
end $$;

-- p_param 'D' deletes the cycle's close-out trades.
create function delete_arbplcloseoutcom(p_arbcompanyid varchar, p_arbfinyear varchar, p_arbcycleid int, p_param varchar)
returns setof refcursor language plpgsql as $$
declare c refcursor; n int := 0;
begin
  if p_param = 'D' then
    delete from trans_arbtrades where arbtrades_companyid = p_arbcompanyid and arbtrades_finyear = p_arbfinyear
      and arbtrades_cycleid = p_arbcycleid and arbtrades_closeout = 'Y';
    get diagnostics n = row_count;
  end if;
  open c for select case when n = 0 then 'No close-out trades to delete'
    else 'Close-out trades deleted: ' || n end as AlertStatus;
  return next c;
end $$;

-- The depository's (NSDL) business calendar.
create table master_nsdlcalendar (nsdlcalendar_id serial primary key, nsdlcalendar_date timestamp,
  nsdlcalendar_daytype varchar(20), nsdlcalendar_description varchar(200));

-- Powers of attorney of an NSDL offline client account (OfflineClient_POADetail).
create table trans_nsdlpoa (nsdlpoa_id serial primary key, nsdlpoa_accountid int, nsdlpoa_poaid varchar(20),
  nsdlpoa_holdername varchar(100), nsdlpoa_fromdate timestamp);

-- Lodging expenses of the sales staff.
create table trans_lodging (lodging_id serial primary key, lodging_date timestamp, lodging_place varchar(100),
  lodging_hotel varchar(100), lodging_amount numeric(18,2));

-- Settlement fee rates by segment, product and period; a row with a Date To is closed.
create table if not exists master_chargegroup (chargegroup_id serial primary key, chargegroup_code varchar(20),
  chargegroup_name varchar(100), chargegroup_type varchar(2));
create table config_settlementfee (settlementfee_id serial primary key, settlementfee_companyid varchar(20),
  settlementfee_segmentid int, settlementfee_exchangeid int, settlementfee_productid int, settlementfee_groupcode varchar(20),
  settlementfee_rate numeric(18,6), settlementfee_chargecurrency int, settlementfee_stapplicable char(1),
  settlementfee_datefrom timestamp, settlementfee_dateto timestamp);

-- Seed: two arbitrage cycles of the financial year 2026-2027.
insert into master_arbcycle (arbcycle_companyid, arbcycle_finyear, arbcycle_startdate, arbcycle_enddate) values
  ('COR0000001', '2026-2027', '2026-04-01', '2026-06-30'), ('COR0000001', '2026-2027', '2026-07-01', '2026-09-30');
