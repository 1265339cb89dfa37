#!/usr/bin/env bash
# Run as root: installs PostgreSQL and starts it unless a server already answers (clearing a dead one's socket files), creates the site's role and database, applies the schema.
set -euo pipefail
cd "$(dirname "$0")"
ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1 || { apt-get update && apt-get install -y postgresql; }
ready=0; pg_isready -q || ready=$?
# No answer: a killed server may have left its socket lock behind, which would stop a new one from starting.
[ "$ready" != 2 ] || { rm -f /var/run/postgresql/.s.PGSQL.*; service postgresql start; } || true
for i in $(seq 30); do pg_isready -q && break; sleep 1; done
as_postgres() { runuser -u postgres -- psql -qtAc "$1"; }
[ "$(as_postgres "SELECT 1 FROM pg_roles WHERE rolname = 'veldalix'")" = 1 ] ||
  as_postgres "CREATE ROLE veldalix LOGIN PASSWORD 'veldalix'"
[ "$(as_postgres "SELECT 1 FROM pg_database WHERE datname = 'veldalix'")" = 1 ] ||
  as_postgres "CREATE DATABASE veldalix OWNER veldalix"
PGPASSWORD=veldalix PGOPTIONS="-c client_min_messages=warning" psql -h localhost -U veldalix -d veldalix -q -v ON_ERROR_STOP=1 -f schema.sql
