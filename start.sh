#!/usr/bin/env bash
# Starts the back office on 127.0.0.1: PostgreSQL (loads db/ into a new database), the SQL Server
# stand-in (stubs/SqlServer), fastcgi-mono-server4 serving src/, and nginx in front of it.
# Settings (environment, with defaults): WEB_PORT 8080, TDS_PORT 14330,
# PG_DB backoffice, RUN_DIR /tmp/backoffice-run, IMPORT_DIR /tmp/backoffice-import.
# The web.config connection strings name TDS_PORT's default; change both together.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
WEB_PORT=${WEB_PORT:-8080}
TDS_PORT=${TDS_PORT:-14330}
PG_DB=${PG_DB:-backoffice}
RUN_DIR=${RUN_DIR:-/tmp/backoffice-run}
IMPORT_DIR=${IMPORT_DIR:-/tmp/backoffice-import}
mkdir -p "$RUN_DIR" "$IMPORT_DIR" "$root/src/Uploads"
chmod 1777 "$IMPORT_DIR"
# The pages sit one folder below the site root (their code maps "../ExportFiles"): management/ is src/ itself.
ln -sfn . "$root/src/management"

stop() { local pid; pid=$(cat "$RUN_DIR/$1.pid" 2>/dev/null) && kill "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done; true; }
wait_port() { for _ in $(seq 1 60); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 1; done; echo "port $1 did not open" >&2; return 1; }

# PostgreSQL: the first cluster Debian made, whatever its version.
read -r pg_ver pg_cluster pg_port _ < <(pg_lsclusters -h | head -1)
pg_ctlcluster "$pg_ver" "$pg_cluster" start 2>/dev/null || true
wait_port "$pg_port"
psql_su() { su postgres -c "psql -p $pg_port -qAt $*"; }
if [ -z "$(psql_su "-c \"select 1 from pg_database where datname='$PG_DB'\"")" ]; then
  psql_su "-c \"do \\\$\\\$ begin if not exists (select from pg_roles where rolname='backoffice') then create role backoffice login superuser password 'backoffice'; end if; end \\\$\\\$\""
  psql_su "-c 'create database $PG_DB owner backoffice'"
  for f in "$root"/db/*.sql; do
    PGPASSWORD=backoffice psql -h 127.0.0.1 -p "$pg_port" -U backoffice -d "$PG_DB" -q -v ON_ERROR_STOP=1 -f "$f" >/dev/null
  done
fi

# SQL Server stand-in.
stop tds
TDS_PORT=$TDS_PORT PG_CONN="Host=127.0.0.1;Port=$pg_port;Database=$PG_DB;Username=backoffice;Password=backoffice" \
  nohup dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" >"$RUN_DIR/tds.log" 2>&1 &
echo $! >"$RUN_DIR/tds.pid"
wait_port "$TDS_PORT"

# Mono serving src/ over FastCGI, on a socket that nginx's workers may use.
stop fcgi
rm -f "$RUN_DIR/fcgi.sock"
MONO_IOMAP=all nohup fastcgi-mono-server4 "/applications=/:$root/src" "/socket=unix:$RUN_DIR/fcgi.sock" >"$RUN_DIR/fcgi.log" 2>&1 &
echo $! >"$RUN_DIR/fcgi.pid"
for _ in $(seq 1 60); do [ -S "$RUN_DIR/fcgi.sock" ] && break; sleep 1; done
chmod 666 "$RUN_DIR/fcgi.sock"

# nginx in front of it.
[ -f "$RUN_DIR/nginx.pid" ] && nginx -c "$RUN_DIR/nginx.conf" -s quit 2>/dev/null || true
cat >"$RUN_DIR/nginx.conf" <<EOF
daemon on;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events {}
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_body_temp_path $RUN_DIR/body;
  fastcgi_temp_path $RUN_DIR/fastcgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$WEB_PORT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_index Login.aspx;
      fastcgi_param SCRIPT_FILENAME $root/src\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_read_timeout 300;
      fastcgi_pass unix:$RUN_DIR/fcgi.sock;
    }
  }
}
EOF
sleep 1
nginx -c "$RUN_DIR/nginx.conf"

for _ in $(seq 1 120); do
  if curl -fs -o /dev/null "http://127.0.0.1:$WEB_PORT/Login.aspx"; then
    echo "Back office: http://127.0.0.1:$WEB_PORT/Login.aspx"
    exit 0
  fi
  sleep 1
done
echo "the sign-in page did not answer; see $RUN_DIR/*.log" >&2
exit 1
