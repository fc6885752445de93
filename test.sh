#!/usr/bin/env bash
# The test command: sets up the download site stand-in (installing what is missing), builds and runs
# every test (the tests start the game server stand-in themselves).
set -e
cd "$(dirname "$0")"
bash stubs/download/setup.sh
dotnet build stubs/GameServer -v q -nologo
dotnet test tests -v q -nologo "$@"
