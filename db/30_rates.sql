-- Rate masters: Libor rates, FX conversion premium rates, asset map, international duty rates.

-- A rate holds from its date until its Date To; the open (latest) rate has no Date To.
create table trans_libor (libor_id serial primary key, libor_datefrom timestamp, libor_dateto timestamp,
  libor_fromcurrency int, libor_rate numeric(20,8), libor_createuser int, libor_createdatetime timestamp,
  libor_modifyuser int, libor_modifydatetime timestamp);
create table trans_fxpremium (fxpremium_id serial primary key, fxpremium_datefrom timestamp, fxpremium_dateto timestamp,
  fxpremium_fromcurrency int, fxpremium_tocurrency int, fxpremium_profitrate numeric(20,8), fxpremium_lossrate numeric(20,8),
  fxpremium_createuser int, fxpremium_createdatetime timestamp, fxpremium_modifyuser int, fxpremium_modifydatetime timestamp);

-- The pages call only Action 'Show' (the listing); the entry forms that insert, update and delete
-- rates are not part of this site, so those actions are refused.
create function insertfetchupdel_liborrate(p_action varchar,
  p_insert_ratedate timestamp = null, p_insert_fromcurrency int = null, p_insert_createuser int = null,
  p_insert_createdatetime timestamp = null, p_insert_rate numeric = null,
  p_update_ratedate timestamp = null, p_update_fromcurrency int = null, p_update_modifyuser int = null,
  p_update_modifydatetime timestamp = null, p_update_rate numeric = null,
  p_delete_ratedate timestamp = null, p_delete_fromcurrency int = null)
returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
  if p_action <> 'Show' then raise exception 'InsertFetchUpDel_LiborRate: action % is not used by this site', p_action; end if;
  open c for select libor_id as Libor_ID, to_char(libor_datefrom, 'DD Mon YYYY') as RateDate,
      rtrim(currency_name) || ' [' || rtrim(currency_alphacode) || ']' as FromCurrency, libor_rate as Rate,
      libor_createuser::varchar as CreateUser, libor_fromcurrency as FromCurrencyID, 'Modify' as change
    from trans_libor left join master_currency on currency_id = libor_fromcurrency
    order by libor_datefrom desc, currency_name;
  return next c;
end $$;

create function insertfetchupdel_fxcoversionpremiumrate(p_action varchar,
  p_insert_ratedate timestamp = null, p_insert_fromcurrency int = null, p_insert_tocurrency int = null,
  p_insert_createuser int = null, p_insert_createdatetime timestamp = null, p_insert_profitrate numeric = null,
  p_insert_lossrate numeric = null,
  p_update_ratedate timestamp = null, p_update_fromcurrency int = null, p_update_tocurrency int = null,
  p_update_modifyuser int = null, p_update_modifydatetime timestamp = null, p_update_profitrate numeric = null,
  p_update_lossrate numeric = null,
  p_delete_ratedate timestamp = null, p_delete_fromcurrency int = null, p_delete_tocurrency int = null)
returns setof refcursor language plpgsql as $$
declare c refcursor;
begin
  if p_action <> 'Show' then raise exception 'InsertFetchUpDel_FXCoversionPremiumRate: action % is not used by this site', p_action; end if;
  open c for select fxpremium_id as FxPremium_ID, to_char(fxpremium_datefrom, 'DD Mon YYYY') as RateDate,
      to_char(fxpremium_dateto, 'DD Mon YYYY') as RateTillDate,
      rtrim(f.currency_name) || ' [' || rtrim(f.currency_alphacode) || ']' as FromCurrency,
      rtrim(t.currency_name) || ' [' || rtrim(t.currency_alphacode) || ']' as ToCurrency,
      fxpremium_profitrate as ProfitRate, fxpremium_lossrate as LossRate, fxpremium_createuser::varchar as CreateUser,
      fxpremium_fromcurrency as FromCurrencyID, fxpremium_tocurrency as ToCurrencyID,
      case when fxpremium_dateto is null then 'N' else 'Y' end as ToDateChk, 'Modify' as change
    from trans_fxpremium left join master_currency f on f.currency_id = fxpremium_fromcurrency
      left join master_currency t on t.currency_id = fxpremium_tocurrency
    order by fxpremium_datefrom desc, f.currency_name, t.currency_name;
  return next c;
end $$;

-- How an underlying asset trades on an exchange of a segment, with the codes other systems give it.
create table config_assetmap (assetmap_id serial primary key, assetmap_segment int, assetmap_productid int,
  assetmap_exchange int, assetmap_code varchar(50), assetmap_tradinglot numeric(18,4), assetmap_tradinglotuom int,
  assetmap_pricelot numeric(18,4), assetmap_pricelotuom int, assetmap_quotecurrency int, assetmap_broker varchar(20),
  assetmap_rtscode varchar(50), assetmap_xcode varchar(50), assetmap_aarnacode varchar(50), assetmap_berkcode varchar(50),
  assetmap_phillipcode varchar(50), assetmap_dgcxcode varchar(50), assetmap_orientcode varchar(50),
  assetmap_bpicode varchar(50), assetmap_edfcode varchar(50), assetmap_nsefocode varchar(50),
  assetmap_nsecdcode varchar(50), assetmap_mcxcode varchar(50), assetmap_kgicode varchar(50));

-- Duty rate of an underlying asset between two exchanges from a date.
create table trans_intdutyrates (intdutyrates_id serial primary key, intdutyrates_date timestamp, intdutyrates_assetid int,
  intdutyrates_exchangefrom int, intdutyrates_exchangeto int, intdutyrates_rate numeric(18,6),
  intdutyrates_exchangesegmentid int, intdutyrates_createtime timestamp, intdutyrates_createuser int);
