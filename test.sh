#!/usr/bin/env bash
# The test command: installs what is missing, sets up the download site stand-in, builds and runs
# every test (the tests start the game server stand-in themselves).
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || [ ! -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libmono-sqlite4.0-cil >/dev/null
fi
bash stubs/download/setup.sh
dotnet build stubs/GameServer -v q -nologo
dotnet test tests -v q -nologo "$@"
