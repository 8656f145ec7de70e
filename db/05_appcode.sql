-- Objects the App_Code classes need (DBEngine.OpeningBalance, clsNsdlHolding, clsCdslHolding,
-- GenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", ...)).
-- Procedure X(@A, @B) is function x(p_a, p_b); result sets are returned as SETOF refcursor.

-- Ledger postings; a credit raises the balance, a debit lowers it.
create table if not exists Trans_AccountsLedger (
    AccountsLedger_ID serial primary key,
    AccountsLedger_TransactionDate timestamp not null,
    AccountsLedger_MainAccountID varchar(20) not null,
    AccountsLedger_SubAccountID varchar(20),
    AccountsLedger_ExchangeSegmentID varchar(20),
    AccountsLedger_CompanyID varchar(20),
    AccountsLedger_AmountDr numeric(28,4) not null default 0,
    AccountsLedger_AmountCr numeric(28,4) not null default 0
);

-- Holdings of an account as of a date, valued at that date's closing rate.
create table if not exists Trans_NsdlHolding (
    NsdlHolding_ID serial primary key,
    NsdlHolding_BenAccountID varchar(16) not null,
    NsdlHolding_ISIN varchar(12) not null,
    NsdlHolding_HoldingDate timestamp not null,
    NsdlHolding_Quantity numeric(28,3) not null,
    NsdlHolding_ClosingRate numeric(28,4) not null default 0
);

create table if not exists Trans_CdslHolding (
    CdslHolding_ID serial primary key,
    CdslHolding_BOID varchar(16) not null,
    CdslHolding_ISIN varchar(12) not null,
    CdslHolding_HoldingDate timestamp not null,
    CdslHolding_Quantity numeric(28,3) not null,
    CdslHolding_ClosingRate numeric(28,4) not null default 0
);

-- Settings per user segment, e.g. GS_DEBUGSTATE = 1 makes the import pages write the
-- procedure call they ran under ExportFiles/ServerDebugging.
create table if not exists Config_GlobalSettings (
    GlobalSettings_SegmentID varchar(20) not null,
    GlobalSettings_Name varchar(50) not null,
    GlobalSettings_Value int not null,
    primary key (GlobalSettings_SegmentID, GlobalSettings_Name)
);

-- dbo.GetGlobalSettingsValue('<segment>~<name>'): the setting's value, 0 when not set.
create or replace function getglobalsettingsvalue(p_key varchar) returns int language sql as $$
    select coalesce((select GlobalSettings_Value from Config_GlobalSettings
        where GlobalSettings_SegmentID = split_part(p_key, '~', 1)
          and GlobalSettings_Name = split_part(p_key, '~', 2)), 0)
$$;

-- OpeningBalance(@MainAccount, @SubAccount, @Date, @Segment, @Company): one row, column cl =
-- credits less debits of the account up to @Date.
create or replace function openingbalance(p_mainaccount varchar, p_subaccount varchar, p_date timestamp,
    p_segment varchar, p_company varchar) returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
    open c for
        select coalesce(sum(AccountsLedger_AmountCr - AccountsLedger_AmountDr), 0)::numeric(28,2) as cl
        from Trans_AccountsLedger
        where AccountsLedger_MainAccountID = p_mainaccount
          and AccountsLedger_SubAccountID = p_subaccount
          and AccountsLedger_TransactionDate <= p_date
          and AccountsLedger_ExchangeSegmentID = p_segment
          and AccountsLedger_CompanyID = p_company;
    return next c;
end $$;
