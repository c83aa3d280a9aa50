#!/usr/bin/env bash
# Builds, starts the SQL Server stand-in and the host on a fresh database, runs the tests, stops
# what it started, and ends with the line "N passed, N failed".
top=$(cd "$(dirname "$0")/.." && pwd)
export HEALTH_RUN=$top/run/test HEALTH_SQL_DATA=$top/run/test/data HEALTH_HTTP_PORT=${HEALTH_HTTP_PORT:-8081}
export HEALTH_URL=http://127.0.0.1:$HEALTH_HTTP_PORT/health/
rm -rf "$HEALTH_SQL_DATA"
"$top/host/health.sh" start || { "$top/host/health.sh" stop; echo "0 passed, 1 failed"; exit 1; }
dotnet test "$top/tests/Health.Tests.csproj" -nologo --logger "console;verbosity=normal" 2>&1 | tee "$HEALTH_RUN/tests.log"
rc=${PIPESTATUS[0]}
"$top/host/health.sh" stop
passed=$(grep -cE '^\s+Passed ' "$HEALTH_RUN/tests.log"); failed=$(grep -cE '^\s+Failed ' "$HEALTH_RUN/tests.log")
echo "$passed passed, $failed failed"
[ "$rc" = 0 ] && [ "$failed" = 0 ] && [ "$passed" -gt 0 ]
