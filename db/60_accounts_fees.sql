-- SEBI fee (management_fee), insurance commission slabs, daily CM delivery JV.

-- Charge groups, sub-accounts of the main accounts, insurers (shared masters).
create table if not exists master_chargegroup (chargegroup_id serial primary key, chargegroup_code varchar(20),
  chargegroup_name varchar(100), chargegroup_type varchar(2));
create table if not exists master_subaccount (subaccount_id serial primary key, subaccount_mainacreferenceid varchar(20),
  subaccount_code varchar(20), subaccount_name varchar(200));
create table if not exists tbl_master_insurername (insu_id serial primary key, insu_internalid varchar(20),
  insu_nameofcompany varchar(200));

-- SEBI fee rates by company, segment and charge group from a date; account codes "0" mean none.
create table config_sebifee (sebifee_id serial primary key, sebifee_companyid varchar(20), sebifee_exchangesegmentid int,
  sebifee_chargegroupid varchar(20), sebifee_datefrom timestamp, sebifee_dateto timestamp, sebifee_rate numeric(18,6),
  sebifee_rateopt numeric(18,6), sebifee_stapplicable varchar(5), sebifee_applicablefor varchar(20),
  sebifee_gnaccode varchar(20), sebifee_sbaccode varchar(20), sebifee_gnaccodest varchar(20), sebifee_sbaccodest varchar(20),
  sebifee_createuser int, sebifee_createdate timestamp, sebifee_modifyuser varchar(10), sebifee_modifydatetime timestamp);
-- Earlier versions of the rows; status U = replaced by an edit.
create table config_sebifee_log (like config_sebifee, sebifee_status char(1));

-- Stores a new rate; the open rate of the same company, segment and group ends the day before.
create function sebifeeinsert(p_sebifee_companyid varchar, p_sebifee_exchangesegmentid int, p_sebifee_datefrom timestamp,
  p_sebifee_applicablefor varchar, p_sebifee_rate numeric, p_sebifee_gnaccode varchar, p_sebifee_gnaccodest varchar,
  p_sebifee_sbaccode varchar, p_sebifee_sbaccodest varchar, p_sebifee_stapplicable varchar, p_sebifee_createuser int,
  p_sebifee_createdate timestamp, p_sebifee_modifyuser varchar, p_sebifee_chargegroupid varchar, p_sebifee_optrate numeric)
returns void language sql as $$
  update config_sebifee set sebifee_dateto = p_sebifee_datefrom - interval '1 day'
  where sebifee_companyid = p_sebifee_companyid and sebifee_exchangesegmentid = p_sebifee_exchangesegmentid
    and sebifee_chargegroupid = p_sebifee_chargegroupid and sebifee_dateto is null and sebifee_datefrom < p_sebifee_datefrom;
  insert into config_sebifee (sebifee_companyid, sebifee_exchangesegmentid, sebifee_chargegroupid, sebifee_datefrom,
    sebifee_rate, sebifee_rateopt, sebifee_stapplicable, sebifee_applicablefor, sebifee_gnaccode, sebifee_sbaccode,
    sebifee_gnaccodest, sebifee_sbaccodest, sebifee_createuser, sebifee_createdate, sebifee_modifyuser)
  values (p_sebifee_companyid, p_sebifee_exchangesegmentid, p_sebifee_chargegroupid, p_sebifee_datefrom, p_sebifee_rate,
    p_sebifee_optrate, p_sebifee_stapplicable, p_sebifee_applicablefor, coalesce(nullif(p_sebifee_gnaccode, ''), '0'),
    coalesce(nullif(p_sebifee_sbaccode, ''), '0'), coalesce(nullif(p_sebifee_gnaccodest, ''), '0'),
    coalesce(nullif(p_sebifee_sbaccodest, ''), '0'), p_sebifee_createuser, p_sebifee_createdate, p_sebifee_modifyuser);
$$;

-- Insurance commission slabs: a code's amount ranges within a premium-paying-term range.
create table master_inscommissionslab (inscommissionslab_id serial primary key, inscommissionslab_code varchar(20),
  inscommissionslab_type varchar(5), inscommissionslab_minamount numeric(18,2), inscommissionslab_maxamount numeric(18,2),
  inscommissionslab_minppt int, inscommissionslab_maxppt int, inscommissionslab_rate numeric(18,4),
  inscommissionslab_fixedamount numeric(18,2), inscommissionslab_notes varchar(500), inscommissionslab_orc numeric(18,4),
  inscommissionslab_company varchar(20), inscommissionslab_scheme varchar(20), inscommissionslab_mode varchar(20),
  inscommissionslab_slabtype varchar(20), inscommissionslab_effctivefrom timestamp, inscommissionslab_effectiveto timestamp,
  inscommissionslab_createuser int, inscommissionslab_createdatetime timestamp, inscommissionslab_modifyuser int,
  inscommissionslab_modifydatetime timestamp);

-- Adds a slab; p_resultslab 1 = stored.
create function insurancecommissionslab_insert(p_inscommissionslab_code varchar, p_inscommissionslab_type varchar,
  p_inscommissionslab_minamount numeric, p_inscommissionslab_maxamount numeric, p_inscommissionslab_minppt int,
  p_inscommissionslab_maxppt int, p_inscommissionslab_rate numeric, p_inscommissionslab_fixedamount numeric,
  p_inscommissionslab_createuser int, p_inscommissionslab_notes varchar, p_inscommissionslab_orc numeric,
  p_entrytype varchar, p_insurercompany varchar, p_insurerscheme varchar, p_mode varchar, p_slabtype varchar,
  p_inscommissionslab_effctivefrom timestamp, p_inscommissionslab_effectiveto timestamp, out p_resultslab char)
language sql as $$
  insert into master_inscommissionslab (inscommissionslab_code, inscommissionslab_type, inscommissionslab_minamount,
    inscommissionslab_maxamount, inscommissionslab_minppt, inscommissionslab_maxppt, inscommissionslab_rate,
    inscommissionslab_fixedamount, inscommissionslab_notes, inscommissionslab_orc, inscommissionslab_company,
    inscommissionslab_scheme, inscommissionslab_mode, inscommissionslab_slabtype, inscommissionslab_effctivefrom,
    inscommissionslab_effectiveto, inscommissionslab_createuser, inscommissionslab_createdatetime)
  values (p_inscommissionslab_code, p_inscommissionslab_type, p_inscommissionslab_minamount, p_inscommissionslab_maxamount,
    p_inscommissionslab_minppt, p_inscommissionslab_maxppt, p_inscommissionslab_rate, p_inscommissionslab_fixedamount,
    nullif(p_inscommissionslab_notes, ''), p_inscommissionslab_orc, p_insurercompany, p_insurerscheme, p_mode, p_slabtype,
    p_inscommissionslab_effctivefrom, p_inscommissionslab_effectiveto, p_inscommissionslab_createuser, now())
  returning '1'::char;
$$;

-- Cash-market deliveries of clients (amount > 0: the client pays, < 0: the client receives); their
-- journal voucher is posted to the ledger (Trans_AccountsLedger of 05_appcode.sql) as type CMDLV.
create table trans_cmdelivery (cmdelivery_id serial primary key, cmdelivery_companyid varchar(20), cmdelivery_segmentid int,
  cmdelivery_date timestamp, cmdelivery_customerid varchar(20), cmdelivery_productid int, cmdelivery_quantity numeric(18,4),
  cmdelivery_amount numeric(18,2));
alter table trans_accountsledger add column if not exists accountsledger_transactiontype varchar(10),
  add column if not exists accountsledger_finyear varchar(10);

-- p_genrationtype G: (re)makes the JV of each day from its deliveries, the client's line against the
-- delivery account SYSTM00002; D: deletes the JV of those days. One row with the status.
create function process_dailycmdeliveryjv(p_company varchar, p_segmentid int, p_datefrom timestamp, p_dateto timestamp,
  p_finyear varchar, p_user int, p_genrationtype char, p_mastersegmentid varchar)
returns setof refcursor language plpgsql as $$
declare c refcursor; n int;
begin
  delete from trans_accountsledger where accountsledger_companyid = p_company and accountsledger_exchangesegmentid = p_segmentid::text
    and accountsledger_transactiontype = 'CMDLV' and accountsledger_transactiondate::date between p_datefrom::date and p_dateto::date;
  get diagnostics n = row_count;
  if p_genrationtype = 'D' then
    open c for select case when n = 0 then 'No JV found to delete' else 'JV deleted successfully' end;
    return next c;
    return;
  end if;
  insert into trans_accountsledger (accountsledger_transactiondate, accountsledger_mainaccountid, accountsledger_subaccountid,
    accountsledger_exchangesegmentid, accountsledger_companyid, accountsledger_amountdr, accountsledger_amountcr,
    accountsledger_transactiontype, accountsledger_finyear)
  select d.cmdelivery_date::date, l.acc, l.sub, p_segmentid, p_company, greatest(l.amt, 0), greatest(-l.amt, 0), 'CMDLV', p_finyear
  from trans_cmdelivery d
  cross join lateral (values ('SYSTM00001', d.cmdelivery_customerid, d.cmdelivery_amount),
                             ('SYSTM00002', null, -d.cmdelivery_amount)) l(acc, sub, amt)
  where d.cmdelivery_companyid = p_company and d.cmdelivery_segmentid = p_segmentid
    and d.cmdelivery_date::date between p_datefrom::date and p_dateto::date;
  get diagnostics n = row_count;
  open c for select case when n = 0 then 'No delivery found' else 'JV generated successfully' end;
  return next c;
end $$;
