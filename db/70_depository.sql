-- Depository: instruction slips receipt book (frmNsdl_InstrunctionSlipsReceiptBook), offline NSDL
-- client signatures (OfflineClient_Signature).
--
-- The receipt book's client lookup (SearchClientIdbyDpId) fills hiddenSegment 'n' (NSDL) or 'c' (CDSL),
-- hiddenclientdpid with the client's DP ID, and hiddenbenaccno with the NSDL BenAccountID, or for CDSL
-- with the BO ID less its first three digits (5-digit DP code + 8-digit client number), which the page
-- cuts with Substring(5). hiddenbenaccno is also the client's ledger sub-account.

create table if not exists tbl_master_branch (branch_id int primary key, branch_description varchar(100));

create table master_nsdlclients (nsdlclients_id serial primary key, nsdlclients_dpid varchar(8),
  nsdlclients_benaccountid varchar(8), nsdlclients_benfirstholdername varchar(100), nsdlclients_bensecondholdername varchar(100),
  nsdlclients_bentype varchar(50), nsdlclients_bensubtype varchar(50), nsdlclients_beneficiarystatus varchar(20),
  nsdlclients_accountopeningdate timestamp, nsdlclients_accountclosuredate timestamp,
  nsdlclients_firstholderadd1 varchar(100), nsdlclients_firstholderadd2 varchar(100), nsdlclients_firstholderadd3 varchar(100),
  nsdlclients_fristholderadd4 varchar(100), nsdlclients_firstholderpincode varchar(10), nsdlclients_firstholderphone varchar(30),
  nsdlclients_firstholdermobile varchar(30), nsdlclients_firstholderemail varchar(100), nsdlclients_firstholderpan varchar(10),
  nsdlclients_secondholderpan varchar(10), nsdlclients_groupdescription varchar(100), nsdlclients_branchid int);

create table master_cdslclients (cdslclients_id serial primary key, cdslclients_dpid varchar(8), cdslclients_boid varchar(16),
  cdslclients_firstholdername varchar(100), cdslclients_secondholdername varchar(100), cdslclients_accountcategory varchar(50),
  cdslclients_bosubstatus varchar(50), cdslclients_accountstatus varchar(20), cdslclients_accountopeningdate timestamp,
  cdslclients_accountclossuspdate timestamp, cdslclients_boaddress1 varchar(100), cdslclients_boaddress2 varchar(100),
  cdslclients_boaddress3 varchar(100), cdslclients_bocity varchar(50), cdslclients_bostate varchar(50),
  cdslclients_bocountry varchar(50), cdslclients_bopincode varchar(10), cdslclients_bophone varchar(30),
  cdslclients_bopermanentphone varchar(30), cdslclients_emailid varchar(100), cdslclients_firstholderpan varchar(10),
  cdslclients_secondholderpan varchar(10), cdslclients_groupdescription varchar(100), cdslclients_nextamcdue timestamp,
  cdslclients_lastbilldate timestamp, cdslclients_branchid int);

-- Specimen signatures of a depository client (NSDL BenAccountID or CDSL BO ID).
create table master_dpclientsignature (dpclientsignature_id serial primary key, dpclientsignature_clientid varchar(16),
  dpclientsignature_holder varchar(100), dpclientsignature_location varchar(200));

-- Slips issued to a client: status 0 free, 3 cancelled, anything else used.
create table trans_dpslipsusage (dpslipsusage_id serial primary key, dpslipsusage_dpid varchar(8), dpslipsusage_benid varchar(16),
  dpslipsusage_sliptype varchar(2), dpslipsusage_slipnumber varchar(20), dpslipsusage_status int not null default 0);

create table trans_slipsinwardregister (slipsinwardregister_id serial primary key, slipsinwardregister_finyear varchar(10),
  slipsinwardregister_companyid varchar(20), slipsinwardregister_branchid int, slipsinwardregister_dpid varchar(20),
  slipsinwardregister_clientid varchar(16), slipsinwardregister_receiptdatetime timestamp, slipsinwardregister_sliptype int,
  slipsinwardregister_slipnumber varchar(20), slipsinwardregister_instructions int, slipsinwardregister_status int,
  slipsinwardregister_reason varchar(200), slipsinwardregister_transactiondate timestamp, slipsinwardregister_executiondate timestamp,
  slipsinwardregister_batchnumber varchar(20), slipsinwardregister_batchdatetime timestamp, slipsinwardregister_createuser int,
  slipsinwardregister_createdatetime timestamp, slipsinwardregister_modifyuser int, slipsinwardregister_modifydatetime timestamp);

-- Ledger facts of a client: last payment (credit), date of the last posting, date of the last slip received.
create function dpclient_ledger(p_mainaccount varchar, p_subaccount varchar, p_segment varchar, p_clientid varchar,
  out amountcr numeric, out balancesince timestamp, out lasttransaction text) language sql as $$
  select coalesce((select round(accountsledger_amountcr, 2) from trans_accountsledger where accountsledger_mainaccountid = p_mainaccount
      and accountsledger_subaccountid = p_subaccount and accountsledger_exchangesegmentid = p_segment and accountsledger_amountcr > 0
      order by accountsledger_transactiondate desc limit 1), 0),
    coalesce((select max(accountsledger_transactiondate) from trans_accountsledger where accountsledger_mainaccountid = p_mainaccount
      and accountsledger_subaccountid = p_subaccount and accountsledger_exchangesegmentid = p_segment), '1900-01-01'),
    (select to_char(max(slipsinwardregister_receiptdatetime), 'DD Mon YYYY') from trans_slipsinwardregister
      where slipsinwardregister_clientid = p_clientid)
$$;

-- Sp_Fetch_slipsinwardregister_Data(@BenAccountID, @exchangesegmentid, @branchid): the NSDL client (of the
-- user's branches, a comma list) and its signatures.
create function sp_fetch_slipsinwardregister_data(p_benaccountid varchar, p_exchangesegmentid varchar, p_branchid varchar)
returns setof refcursor language plpgsql as $$
declare c1 refcursor; c2 refcursor;
begin
  open c1 for select c.*, b.branch_description as nsdlclients_branchname, l.amountcr as accountsledger_amountcr,
      l.balancesince, l.lasttransaction
    from master_nsdlclients c left join tbl_master_branch b on b.branch_id = c.nsdlclients_branchid
      cross join dpclient_ledger('SYSTM00043', p_benaccountid, p_exchangesegmentid, c.nsdlclients_benaccountid) l
    where c.nsdlclients_benaccountid = p_benaccountid
      and c.nsdlclients_branchid::text = any(string_to_array(replace(p_branchid, ' ', ''), ','));
  return next c1;
  open c2 for select dpclientsignature_holder as holder, dpclientsignature_location as signature from master_dpclientsignature
    where dpclientsignature_clientid = p_benaccountid order by dpclientsignature_id;
  return next c2;
end $$;

-- Fetch_slipsinwardregister_Data_CDSL(@CompID, @CdslClients_BOID, @exchangesegmentid, @CdslClients_BranchID):
-- @CdslClients_BOID is the 8-digit client number that ends the BO ID.
create function fetch_slipsinwardregister_data_cdsl(p_compid varchar, p_cdslclients_boid varchar, p_exchangesegmentid varchar,
  p_cdslclients_branchid varchar) returns setof refcursor language plpgsql as $$
declare c1 refcursor; c2 refcursor; v_boid varchar;
begin
  select cdslclients_boid into v_boid from master_cdslclients where right(cdslclients_boid, 8) = p_cdslclients_boid
    and cdslclients_branchid::text = any(string_to_array(replace(p_cdslclients_branchid, ' ', ''), ','));
  open c1 for select c.*, c.cdslclients_accountclossuspdate as accountclossuspdate, c.cdslclients_accountopeningdate as accountopeningdate,
      c.cdslclients_nextamcdue as nextamcdue, to_char(c.cdslclients_lastbilldate, 'DD Mon YYYY') as lastbill,
      b.branch_description as cdslclients_branchname, l.amountcr as accountsledger_amountcr, l.balancesince, l.lasttransaction
    from master_cdslclients c left join tbl_master_branch b on b.branch_id = c.cdslclients_branchid
      cross join dpclient_ledger('SYSTM00042', substr(c.cdslclients_boid, 4), p_exchangesegmentid, c.cdslclients_boid) l
    where c.cdslclients_boid = v_boid;
  return next c1;
  open c2 for select dpclientsignature_holder as holder, dpclientsignature_location as signature from master_dpclientsignature
    where dpclientsignature_clientid = v_boid order by dpclientsignature_id;
  return next c2;
end $$;

-- sp_insert_slipinwardregister: records the receipt of a slip and marks the slip used (status 1).
-- ClientID is the NSDL BenAccountID or the CDSL BO ID (DP ID + client number). Returns the rows added.
create function sp_insert_slipinwardregister(p_slipsinwardregister_finyear varchar, p_slipsinwardregister_companyid varchar,
  p_slipsinwardregister_branchid int, p_slipsinwardregister_dpid varchar, p_slipsinwardregister_clientid varchar,
  p_slipsinwardregister_receiptdatetime timestamp, p_slipsinwardregister_sliptype int, p_slipsinwardregister_slipnumber varchar,
  p_slipsinwardregister_instructions int, p_slipsinwardregister_status int, p_slipsinwardregister_reason varchar,
  p_slipsinwardregister_transactiondate timestamp, p_slipsinwardregister_executiondate timestamp,
  p_slipsinwardregister_batchnumber varchar, p_slipsinwardregister_batchdatetime timestamp, p_slipsinwardregister_createuser int,
  p_slipsinwardregister_createdatetime timestamp, p_slipsinwardregister_modifyuser int, p_slipsinwardregister_modifydatetime timestamp)
returns int language plpgsql as $$
declare n int;
begin
  insert into trans_slipsinwardregister (slipsinwardregister_finyear, slipsinwardregister_companyid, slipsinwardregister_branchid,
    slipsinwardregister_dpid, slipsinwardregister_clientid, slipsinwardregister_receiptdatetime, slipsinwardregister_sliptype,
    slipsinwardregister_slipnumber, slipsinwardregister_instructions, slipsinwardregister_status, slipsinwardregister_reason,
    slipsinwardregister_transactiondate, slipsinwardregister_executiondate, slipsinwardregister_batchnumber,
    slipsinwardregister_batchdatetime, slipsinwardregister_createuser, slipsinwardregister_createdatetime,
    slipsinwardregister_modifyuser, slipsinwardregister_modifydatetime)
  values (p_slipsinwardregister_finyear, p_slipsinwardregister_companyid, p_slipsinwardregister_branchid,
    p_slipsinwardregister_dpid, p_slipsinwardregister_clientid, p_slipsinwardregister_receiptdatetime, p_slipsinwardregister_sliptype,
    p_slipsinwardregister_slipnumber, p_slipsinwardregister_instructions, p_slipsinwardregister_status, p_slipsinwardregister_reason,
    p_slipsinwardregister_transactiondate, p_slipsinwardregister_executiondate, p_slipsinwardregister_batchnumber,
    p_slipsinwardregister_batchdatetime, p_slipsinwardregister_createuser, p_slipsinwardregister_createdatetime,
    p_slipsinwardregister_modifyuser, p_slipsinwardregister_modifydatetime);
  get diagnostics n = row_count;
  update trans_dpslipsusage set dpslipsusage_status = 1
    where dpslipsusage_slipnumber = p_slipsinwardregister_slipnumber and dpslipsusage_sliptype = p_slipsinwardregister_sliptype::text
      and p_slipsinwardregister_clientid in (dpslipsusage_benid, dpslipsusage_dpid || dpslipsusage_benid);
  return n;
end $$;

-- Specimen signatures uploaded for an offline NSDL account (OfflineClient_Signature, account = KeyVal).
create table trans_nsdlofflinesignature (nsdlofflinesignature_id serial primary key, nsdlofflinesignature_accountid int,
  nsdlofflinesignature_location varchar(300), nsdlofflinesignature_filesize int, nsdlofflinesignature_createuser int,
  nsdlofflinesignature_createdatetime timestamp);

-- Insert_NSDLOfflineContactSignature(@AccId, @Signature_Location, @FileSize, @createUser). Returns the rows added.
create function insert_nsdlofflinecontactsignature(p_accid int, p_signature_location varchar, p_filesize int, p_createuser int)
returns int language sql as $$
  insert into trans_nsdlofflinesignature (nsdlofflinesignature_accountid, nsdlofflinesignature_location, nsdlofflinesignature_filesize,
    nsdlofflinesignature_createuser, nsdlofflinesignature_createdatetime) values (p_accid, p_signature_location, p_filesize, p_createuser, now());
  select 1
$$;
