#!/usr/bin/env bash
# Builds and tests everything, against a fresh test database (aip_test) on the local PostgreSQL.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/db.sh aip_test
dotnet test Aip.Service.slnx
