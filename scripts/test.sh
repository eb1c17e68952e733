#!/usr/bin/env bash
# Builds and tests everything.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet test Aip.Service.slnx
