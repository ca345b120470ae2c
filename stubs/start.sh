#!/usr/bin/env bash
# Starts the stand-in API server on a free loopback port and the stand-in phone host pointed at it.
# Usage: [API_ARGS="--TokenMinutes 1"] bash stubs/start.sh [--data DIR]   (then type the host commands)
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/Api/Api.csproj -v q -nologo >&2
dotnet build stubs/Host/Host.csproj -v q -nologo >&2
port=$((20000 + RANDOM % 20000))
dotnet stubs/Api/bin/Debug/net10.0/Api.dll --urls "http://127.0.0.1:$port" ${API_ARGS:-} &
api=$!
trap 'kill $api 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
dotnet stubs/Host/bin/Debug/net10.0/Host.dll --api "http://127.0.0.1:$port/" "$@"
