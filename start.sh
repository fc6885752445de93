#!/usr/bin/env bash
# The start: the stand-in servers (download site, game server), then the program at its login
# scene. An argument names the app's writable folder (default: ./run).
set -e
cd "$(dirname "$0")"
bash stubs/download/setup.sh
dotnet build stubs/GameServer -v q -nologo >/dev/null
dotnet build host -v q -nologo >/dev/null
mono stubs/GameServer/bin/Debug/GameServer.exe &
trap 'kill $! 2>/dev/null' EXIT
mono host/bin/Debug/Host.exe "$@"
