#!/usr/bin/env bash
# Starts and stops the program: the SQL Server stand-in, fastcgi-mono-server4 and nginx.
#   host/health.sh start   build, start everything in the background, print the login page's URL
#   host/health.sh stop    stop what start started
# Settings: HEALTH_HTTP_PORT (8080), HEALTH_SQL_PORT (14330, also in src/web.config),
# HEALTH_SQL_DATA (data/, the stand-in's databases), HEALTH_RUN (run/, pids, sockets and logs).
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
run=${HEALTH_RUN:-$top/run}
port=${HEALTH_HTTP_PORT:-8080}
export HEALTH_SQL_PORT=${HEALTH_SQL_PORT:-14330}
export HEALTH_SQL_DATA=${HEALTH_SQL_DATA:-$top/data}
export HEALTH_SQL_SCHEMA=$top/src/db/health.sql

wait_for() { for _ in $(seq 1 120); do [ -e "$1" ] || (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.5; done; echo "timed out waiting for $1" >&2; return 1; }

stop() {
    [ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -s stop 2>/dev/null || true
    for p in mono sql; do
        [ -f "$run/$p.pid" ] && kill "$(cat "$run/$p.pid")" 2>/dev/null || true
        rm -f "$run/$p.pid"
    done
    rm -f "$run/mono.sock"
}

start() {
    stop
    mkdir -p "$run/www" "$top/src/BAK" "$top/src/upfile"
    rm -f "$top/src/sql.config"
    [ "$HEALTH_SQL_PORT" = 14330 ] || sed -n -e '/<appSettings/s/ file="[^"]*"//' -e '/<appSettings/,/<\/appSettings>/p' \
        "$top/src/web.config" | sed "s/,14330;/,$HEALTH_SQL_PORT;/" > "$top/src/sql.config"
    ln -sfn "$top/src" "$run/www/health"
    dotnet build "$top/src/health.csproj" -nologo -v q
    dotnet build "$top/stubs/sqlserver/sqlserver.csproj" -nologo -v q -o "$run/sqlserver"
    dotnet "$run/sqlserver/sqlserver.dll" > "$run/sqlserver.log" 2>&1 & echo $! > "$run/sql.pid"
    wait_for "$HEALTH_SQL_PORT"
    fastcgi-mono-server4 /applications=/health/:"$top/src/" /socket=unix:"$run/mono.sock" \
        /logfile="$run/mono.log" > "$run/mono.out" 2>&1 & echo $! > "$run/mono.pid"
    wait_for "$run/mono.sock"
    sed -e "s#@RUN@#$run#g" -e "s#@PORT@#$port#g" "$top/host/nginx.conf" > "$run/nginx.conf"
    nginx -c "$run/nginx.conf"
    echo "http://127.0.0.1:$port/health/default.aspx"
}

"${1:-start}"
