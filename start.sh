#!/usr/bin/env bash
# The start: builds and starts the game-server stand-in in the background, then the host (the boot
# scene and the player loop, the log on stdout); the server stops with the host. Extra arguments go
# to dotnet build (e.g. --artifacts-path DIR). Settings: see README.md.
set -euo pipefail
cd "$(dirname "$0")"
https="127.0.0.1:${KART_HTTPS_PORT:-7443}"
export KART_HOST_MAP="${KART_HOST_MAP:-config-host.example=$https;clock.game-services.example=$https}"
server=$(dotnet build stubs/GameServer/GameServer.csproj -t:Build -getProperty:TargetPath "$@")
host=$(dotnet build host/Host.csproj -t:Build -getProperty:TargetPath "$@")
dotnet "$server" &
trap "kill $!" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/"${KART_SERVER_PORT:-7400}") 2>/dev/null; do sleep 0.2; done
dotnet "$host"
