#!/bin/bash
# Starts (start) or stops (stop) PostgreSQL and the SQL Server and Exchange stand-ins on 127.0.0.1.
# SQL Server stand-in: port 1433; Exchange stand-in: port 8081. Logs and pids go to /tmp/book-services.
cd "$(dirname "$0")/.."
export TZ=Asia/Shanghai
run=/tmp/book-services
wait_for() { for i in $(seq 1 60); do grep -q "listening" "$1" 2>/dev/null && return 0; sleep 0.5; done; cat "$1"; return 1; }
case "$1" in
start)
    mkdir -p $run
    bash stubs/SqlServer/setup-db.sh
    dotnet stubs/SqlServer/bin/SqlServer.dll 1433 "Host=127.0.0.1;Port=5432;Username=book;Password=book;Database=book" 001_Book/db/schema.sql > $run/sql.log 2>&1 &
    echo $! > $run/sql.pid
    dotnet stubs/Exchange/bin/Exchange.dll 8081 > $run/exchange.log 2>&1 &
    echo $! > $run/exchange.pid
    wait_for $run/sql.log && wait_for $run/exchange.log
    ;;
stop)
    for p in $run/*.pid; do [ -f "$p" ] && kill "$(cat "$p")" 2>/dev/null; rm -f "$p"; done
    pg_ctlcluster 15 main stop 2>/dev/null
    ;;
esac
