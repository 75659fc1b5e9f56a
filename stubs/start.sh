#!/usr/bin/env bash
# Starts the app here: builds it, starts the TfL and live departure board replacements on free
# loopback ports, points the app at them and runs the host program on the app (commands on stdin).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build BusArrivals.sln -v q -nologo >&2
free_port() { python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
tfl_port=$(free_port)
mono stubs/TflApi/bin/Debug/net48/TflApi.exe "$tfl_port" >/dev/null 2>&1 &
tfl_pid=$!
darwin_port=$(free_port)
mono stubs/Darwin/bin/Debug/net48/Darwin.exe "$darwin_port" >/dev/null 2>&1 &
darwin_pid=$!
trap 'kill $tfl_pid $darwin_pid 2>/dev/null' EXIT
export TFL_API_URL="http://127.0.0.1:$tfl_port"
export DARWIN_LDB_URL="http://127.0.0.1:$darwin_port/OpenLDBWS/ldb11.asmx"
export ANDROID_DATA_DIR="${ANDROID_DATA_DIR:-$PWD/data}"
sleep 1
mono stubs/AndroidHost/bin/Debug/net48/AndroidHost.exe src/bin/Debug/net48/BusArrivals.dll
