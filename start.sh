#!/usr/bin/env bash
# Starts the program: builds it, starts the server stand-in on 127.0.0.1 and points the app at it,
# makes the player's working folder (run/) with the app's External folders, then runs the player,
# which reads its commands from standard input (or from the script file given as the argument).
set -e
cd "$(dirname "$0")"
dotnet build stubs/Player/Player.csproj -v q -nologo >/dev/null
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
port=${APPCHE_PORT:-8085}
(cd build/Server && exec dotnet Server.dll --port "$port") > build/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q listening build/server.log; do sleep 0.2; done
export APPCHE_SERVER_ROOT="http://127.0.0.1:$port"
mkdir -p "run/D:/GraphicProjects/NewAppche/External/Projects" "run/D:/GraphicProjects/NewAppche/External/Plugins"
cd run
dotnet ../build/Player/Player.dll "$@"
