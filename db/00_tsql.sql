-- T-SQL compatibility for the SQL Server stand-in (stubs/SqlServer): the T-SQL functions and the
-- string "+" that the project's SQL uses, as PostgreSQL functions and operators. The stand-in itself
-- rewrites only what cannot be a function (convert/cast type names, [names], TOP, dbo., @params).

create or replace function isnull(anycompatible, anycompatible) returns anycompatible
  language sql immutable as 'select coalesce($1, $2)';
create or replace function getdate() returns timestamp language sql stable as 'select localtimestamp(3)';
create or replace function getutcdate() returns timestamp language sql stable as $$select (now() at time zone 'utc')::timestamp(3)$$;
create or replace function len(text) returns integer language sql immutable as 'select length(rtrim($1))';
create or replace function len(anynonarray) returns integer language sql immutable as 'select length(rtrim($1::text))';
create or replace function charindex(text, text, integer default 1) returns integer language sql immutable as
  'select case when strpos(substr($2, greatest($3, 1)), $1) = 0 then 0 else strpos(substr($2, greatest($3, 1)), $1) + greatest($3, 1) - 1 end';
create or replace function space(integer) returns text language sql immutable as $$select repeat(' ', $1)$$;
create or replace function replicate(text, integer) returns text language sql immutable as 'select repeat($1, $2)';
create or replace function isnumeric(text) returns integer language sql immutable as
  $$select case when $1 ~ '^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?\s*$' then 1 else 0 end$$;
create or replace function newid() returns uuid language sql volatile as 'select gen_random_uuid()';
create or replace function scope_identity() returns bigint language sql volatile as 'select lastval()';
create or replace function round(double precision, integer) returns double precision language sql immutable as 'select round($1::numeric, $2)::float8';
create or replace function year(timestamp) returns integer language sql immutable as 'select extract(year from $1)::int';
create or replace function month(timestamp) returns integer language sql immutable as 'select extract(month from $1)::int';
create or replace function day(timestamp) returns integer language sql immutable as 'select extract(day from $1)::int';

-- date parts as T-SQL spells them (the stand-in quotes the first argument of datediff/dateadd/datepart/datename)
create or replace function tsql_part(text) returns text language sql immutable as $$
  select case lower($1) when 'yy' then 'year' when 'yyyy' then 'year' when 'qq' then 'quarter' when 'q' then 'quarter'
    when 'mm' then 'month' when 'm' then 'month' when 'dd' then 'day' when 'd' then 'day' when 'dy' then 'doy' when 'y' then 'doy'
    when 'wk' then 'week' when 'ww' then 'week' when 'dw' then 'dow' when 'weekday' then 'dow' when 'hh' then 'hour'
    when 'mi' then 'minute' when 'n' then 'minute' when 'ss' then 'second' when 's' then 'second'
    when 'ms' then 'millisecond' else lower($1) end$$;
create or replace function datepart(text, timestamp) returns integer language sql immutable as $$
  select case tsql_part($1) when 'dow' then extract(dow from $2)::int + 1 when 'millisecond' then extract(milliseconds from $2)::int % 1000
    else date_part(tsql_part($1), $2)::int end$$;
create or replace function datename(text, timestamp) returns text language sql immutable as $$
  select case tsql_part($1) when 'month' then to_char($2, 'FMMonth') when 'dow' then to_char($2, 'FMDay') else datepart($1, $2)::text end$$;
create or replace function dateadd(text, integer, timestamp) returns timestamp language sql immutable as $$
  select case tsql_part($1) when 'quarter' then $3 + make_interval(months => 3 * $2) when 'doy' then $3 + make_interval(days => $2)
    when 'dow' then $3 + make_interval(days => $2) else $3 + ($2 || ' ' || tsql_part($1))::interval end$$;
create or replace function datediff(text, timestamp, timestamp) returns bigint language sql immutable as $$
  select case tsql_part($1)
    when 'year' then extract(year from $3) - extract(year from $2)
    when 'quarter' then (extract(year from $3) - extract(year from $2)) * 4 + extract(quarter from $3) - extract(quarter from $2)
    when 'month' then (extract(year from $3) - extract(year from $2)) * 12 + extract(month from $3) - extract(month from $2)
    when 'week' then (date_trunc('week', $3 + interval '1 day')::date - date_trunc('week', $2 + interval '1 day')::date) / 7
    when 'hour' then extract(epoch from date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600
    when 'minute' then extract(epoch from date_trunc('minute', $3) - date_trunc('minute', $2)) / 60
    when 'second' then extract(epoch from date_trunc('second', $3) - date_trunc('second', $2))
    else $3::date - $2::date end::bigint$$;

-- string concatenation with +; NULL + 'x' is NULL as in T-SQL
create or replace function tsql_concat(text, text) returns text language sql immutable strict as 'select $1 || $2';
drop operator if exists + (text, text);
create operator + (leftarg = text, rightarg = text, function = tsql_concat);

-- convert(varchar(n), expr, style): the stand-in turns it into cast(tsql_fmt(expr, style) as varchar(n))
create or replace function tsql_fmt(d timestamp, style integer) returns text language sql immutable as $$
  select case style % 100
    when 0 then to_char(d, 'Mon ') || lpad(extract(day from d)::text, 2) || to_char(d, ' YYYY ') || lpad(to_char(d, 'FMHH12'), 2) || to_char(d, ':MIAM')
    when 1 then to_char(d, 'MM/DD/') || y when 2 then y || to_char(d, '.MM.DD') when 3 then to_char(d, 'DD/MM/') || y
    when 4 then to_char(d, 'DD.MM.') || y when 5 then to_char(d, 'DD-MM-') || y when 6 then to_char(d, 'DD Mon ') || y
    when 7 then to_char(d, 'Mon DD, ') || y when 8 then to_char(d, 'HH24:MI:SS')
    when 9 then to_char(d, 'Mon ') || lpad(extract(day from d)::text, 2) || to_char(d, ' YYYY ') || lpad(to_char(d, 'FMHH12'), 2) || to_char(d, ':MI:SS:MSAM')
    when 10 then to_char(d, 'MM-DD-') || y when 11 then y || to_char(d, '/MM/DD') when 12 then y || to_char(d, 'MMDD')
    when 13 then to_char(d, 'DD Mon YYYY HH24:MI:SS:MS') when 14 then to_char(d, 'HH24:MI:SS:MS')
    when 20 then to_char(d, 'YYYY-MM-DD HH24:MI:SS') when 21 then to_char(d, 'YYYY-MM-DD HH24:MI:SS.MS')
    when 26 then to_char(d, 'YYYY-MM-DD"T"HH24:MI:SS.MS')
    else d::text end
  from (select case when style >= 100 then to_char(d, 'YYYY') else to_char(d, 'YY') end as y) s$$;
create or replace function tsql_fmt(numeric, integer) returns text language sql immutable as 'select $1::text';
create or replace function tsql_fmt(double precision, integer) returns text language sql immutable as 'select $1::text';
create or replace function tsql_fmt(text, integer) returns text language sql immutable as 'select $1';

-- convert(datetime, text, style): text in the style's layout -> timestamp
create or replace function tsql_todate(s text, style integer) returns timestamp language sql immutable as $$
  select case style % 100
    when 1 then to_timestamp(s, 'MM/DD/YYYY') when 3 then to_timestamp(s, 'DD/MM/YYYY') when 4 then to_timestamp(s, 'DD.MM.YYYY')
    when 5 then to_timestamp(s, 'DD-MM-YYYY') when 6 then to_timestamp(s, 'DD Mon YYYY') when 10 then to_timestamp(s, 'MM-DD-YYYY')
    when 11 then to_timestamp(s, 'YYYY/MM/DD') when 12 then to_timestamp(s, 'YYYYMMDD')
    when 13 then to_timestamp(s, 'DD Mon YYYY HH24:MI:SS:MS')
    else s::timestamptz end::timestamp$$;
create or replace function tsql_todate(timestamp, integer) returns timestamp language sql immutable as 'select $1';
-- cast(x as int) truncates in T-SQL: the translation wraps x in tsql_trunc.
create or replace function tsql_trunc(numeric) returns numeric language sql immutable as 'select trunc($1)';
create or replace function tsql_trunc(double precision) returns double precision language sql immutable as 'select trunc($1)';
create or replace function tsql_trunc(text) returns text language sql immutable as 'select $1';
