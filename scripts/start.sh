#!/usr/bin/env bash
# Starts PostgreSQL, creates the database aip afresh with the schema and the sample data, makes
# the source and target folders under the temp folder and runs the service on 127.0.0.1:5080.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/db.sh aip
tmp="${TMPDIR:-/tmp}"
mkdir -p "$tmp/aip-service/source" "$tmp/aip-service/target"
PGPASSWORD=aip psql -h 127.0.0.1 -U aip -d aip -v ON_ERROR_STOP=1 -q -v mipdata="$PWD/stubs/Mip/data" -v tmp="$tmp" -f db/sample-data.sql
exec dotnet run --project src -- --urls "${URLS:-http://127.0.0.1:5080}"
