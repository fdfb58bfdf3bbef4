#!/usr/bin/env bash
# Starts NorvaRia against the service stand-in (stubs/server) on 127.0.0.1, with the music player,
# browser, AudioCtl and win32 stand-ins of stubs/. Usage: ./start.sh [port] (default 8765).
set -euo pipefail
cd "$(dirname "$0")"
port="${1:-8765}"
dotnet build norvaria/norvaria.csproj -v q -nologo >/dev/null
python3 stubs/server/server.py --port "$port" --state stubs/server/state &
server=$!
trap 'kill $server' EXIT
sleep 1
run=(mono norvaria/bin/Debug/net48/norvaria.exe serverLoc "http://127.0.0.1:$port/client/v2/api")
if [ -z "${DISPLAY:-}" ]; then run=(xvfb-run -a "${run[@]}"); fi
"${run[@]}"
