#!/bin/sh
# Prepares the PostgreSQL database behind the SQL Server stand-in (run as root; idempotent).
set -e
pg_lsclusters -h | grep -q '^15 *main .*online' || pg_ctlcluster 15 main start
q() { su postgres -c "psql -tAc \"$1\""; }
[ "$(q "select 1 from pg_roles where rolname='book'")" = 1 ] || q "create role book login password 'book'"
[ "$(q "select 1 from pg_database where datname='book'")" = 1 ] || q "create database book owner book encoding 'UTF8' template template0"
