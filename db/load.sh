#!/usr/bin/env bash
# Creates a fresh database "backoffice" (role backoffice) and loads db/*.sql in name order.
set -e
DB=$(cd "$(dirname "$0")" && pwd)
cd /tmp
su postgres -c "psql -q -v ON_ERROR_STOP=1" <<SQL
select pg_terminate_backend(pid) from pg_stat_activity where datname = 'backoffice' and pid <> pg_backend_pid();
drop database if exists backoffice;
do \$\$ begin
  if not exists (select 1 from pg_roles where rolname = 'backoffice') then
    create role backoffice login password 'backoffice';
  end if;
end \$\$;
grant pg_read_server_files to backoffice;
create database backoffice owner backoffice;
SQL
for f in "$DB"/*.sql; do
  PGPASSWORD=backoffice psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U backoffice -d backoffice -f "$f"
done
