#!/usr/bin/env bash
# Starts the drug-data service replacement, then the host stand-in with the app pointed at it.
# DRUGDATA_PORT, CONNECTIVITY_PROBE_URL and DORMELIA_APP_DATA may be set before.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -v q -nologo stubs/Host/Host.csproj >/dev/null
dotnet build -v q -nologo stubs/DrugData/DrugData.csproj >/dev/null
port=${DRUGDATA_PORT:-5080}
dotnet stubs/DrugData/bin/Debug/net10.0/DrugData.dll "http://127.0.0.1:$port" &
service=$!
trap 'kill $service' EXIT
trap 'exit 130' INT TERM
until (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
export DRUGDATA_SERVICE_URL="http://127.0.0.1:$port"
export CONNECTIVITY_PROBE_URL=${CONNECTIVITY_PROBE_URL:-$DRUGDATA_SERVICE_URL/generate_204}
dotnet stubs/Host/bin/Debug/net10.0/Host.dll
