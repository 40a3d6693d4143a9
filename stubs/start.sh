#!/usr/bin/env bash
# Starts the tracking server replacement on 127.0.0.1 (port DORVIVEL_PORT, default 5080) and the
# app on the phone stand-in, pointed at it; stops the server when the app quits.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${DORVIVEL_PORT:-5080}"
dotnet build DorviVel.sln -v q -nologo -clp:NoSummary >/dev/null
dotnet stubs/TrackingServer/bin/Debug/net10.0/TrackingServer.dll "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 2
DORVIVEL_SERVER_URL="http://127.0.0.1:$port" dotnet stubs/Host/bin/Debug/net10.0/Host.dll
