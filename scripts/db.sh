#!/usr/bin/env bash
# Starts the local PostgreSQL (installing it where missing) and creates database $1 afresh from
# db/schema.sql, owned by the role aip.
set -euo pipefail
cd "$(dirname "$0")/.."
command -v pg_lsclusters >/dev/null || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql; }
read -r version cluster _ status _ < <(pg_lsclusters -h | head -n 1)
[ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
su postgres -c "psql -v ON_ERROR_STOP=1 -q" <<SQL
SET client_min_messages = warning;
DO \$\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'aip') THEN CREATE ROLE aip LOGIN PASSWORD 'aip'; END IF; END\$\$;
DROP DATABASE IF EXISTS $1 WITH (FORCE);
CREATE DATABASE $1 OWNER aip;
SQL
PGPASSWORD=aip psql -h 127.0.0.1 -U aip -d "$1" -v ON_ERROR_STOP=1 -q -f db/schema.sql
