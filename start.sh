#!/usr/bin/env bash
# Starts the back office: PostgreSQL (fresh database from db/), the SQL Server stand-in,
# fastcgi-mono-server4 with the site src/, and nginx in front on 127.0.0.1:$PORT.
# Settings (environment): PORT (8080), FCGI_PORT (9000), SQLSTANDIN_PORT (14330), RUN_DIR (/tmp/backoffice-run).
# "bash start.sh stop" stops what it started.
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}; FCGI_PORT=${FCGI_PORT:-9000}; RUN_DIR=${RUN_DIR:-/tmp/backoffice-run}
export SQLSTANDIN_PORT=${SQLSTANDIN_PORT:-14330}
stop() {
  for p in nginx fastcgi sqlserver; do
    [ -f "$RUN_DIR/$p.pid" ] && kill "$(cat "$RUN_DIR/$p.pid")" 2>/dev/null || true
    rm -f "$RUN_DIR/$p.pid"
  done
}
stop; [ "$1" = stop ] && exit 0
mkdir -p "$RUN_DIR" /tmp/backoffice-csv
chmod 777 /tmp/backoffice-csv
[ -f "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll" ] || bash "$ROOT/build.sh"

PGVER=$(ls /etc/postgresql | sort -n | tail -1)
pg_ctlcluster "$PGVER" main status >/dev/null 2>&1 || pg_ctlcluster "$PGVER" main start
bash "$ROOT/db/load.sh" >"$RUN_DIR/db.log" 2>&1 || { cat "$RUN_DIR/db.log"; exit 1; }

dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll" >"$RUN_DIR/sqlserver.log" 2>&1 &
echo $! >"$RUN_DIR/sqlserver.pid"

# Mono's ASP.NET writes its compiled pages under the temp folder; MONO_IOMAP lets paths with backslashes stay.
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$FCGI_PORT \
  >"$RUN_DIR/fastcgi.log" 2>&1 &
echo $! >"$RUN_DIR/fastcgi.pid"

sed -e "s#@PORT@#$PORT#; s#@FCGI_PORT@#$FCGI_PORT#; s#@ROOT@#$ROOT/src#; s#@RUN_DIR@#$RUN_DIR#g" \
  "$ROOT/etc/nginx.conf" >"$RUN_DIR/nginx.conf"
nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR" -g "pid $RUN_DIR/nginx.pid;"

for i in $(seq 1 120); do
  curl -sf -o /dev/null "http://127.0.0.1:$PORT/SignIn.axd" && break; sleep 1
done
echo "Back office at http://127.0.0.1:$PORT/"
