#!/usr/bin/env bash
# Starts the program: builds it, makes the player's working folder (run/) with the app's
# External folders, then runs the player, which reads its commands from standard input
# (or from the script file given as the first argument).
set -e
cd "$(dirname "$0")"
dotnet build stubs/Player/Player.csproj -v q -nologo >/dev/null
mkdir -p "run/D:/GraphicProjects/NewAppche/External/Projects" "run/D:/GraphicProjects/NewAppche/External/Plugins"
cd run
exec dotnet ../build/Player/Player.dll "$@"
