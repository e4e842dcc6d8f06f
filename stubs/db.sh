#!/usr/bin/env bash
# Sets up the stand-in company database: PostgreSQL 15 on this machine, installed where missing and
# started; the password of the README's connection string; the database "safari", made anew with
# schema.sql loaded.
set -e
cd "$(dirname "$0")"
[ -x /usr/lib/postgresql/15/bin/postgres ] || { apt-get update && apt-get install -y postgresql-15; }
# Started here, or still starting or stopping when this runs: wait until it takes connections.
for i in $(seq 60); do pg_isready -q && break; pg_ctlcluster 15 main start 2>/dev/null || sleep 1; done
sql() { runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 "$@"; }
sql -c "ALTER USER postgres PASSWORD 'postgres'" -c "DROP DATABASE IF EXISTS safari WITH (FORCE)" -c "CREATE DATABASE safari"
sql -d safari < schema.sql
