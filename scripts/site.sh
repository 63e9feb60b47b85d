#!/bin/bash
# Starts (start) or stops (stop) the web site with the services it needs: PostgreSQL, the SQL Server
# and Exchange stand-ins, fastcgi-mono-server4 and nginx. The site answers on http://127.0.0.1:8080/.
cd "$(dirname "$0")/.."
export TZ=Asia/Shanghai MONO_IOMAP=all
run=/tmp/book-services
root=$PWD/001_Book/src/Book
case "$1" in
start)
    bash scripts/services.sh start || exit 1
    fastcgi-mono-server4 /applications=/:$root /socket=tcp:127.0.0.1:9000 > $run/fastcgi.log 2>&1 &
    echo $! > $run/fastcgi.pid
    sed -e "s#SITE_ROOT#$root#; s#RUN#$run#g" scripts/nginx.conf > $run/nginx.conf
    nginx -c $run/nginx.conf
    for i in $(seq 1 120); do
        [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/login.aspx)" = 200 ] && break; sleep 1
    done
    echo "site: http://127.0.0.1:8080/"
    ;;
stop)
    [ -f $run/nginx.pid ] && kill "$(cat $run/nginx.pid)" 2>/dev/null
    bash scripts/services.sh stop
    ;;
esac
