#!/usr/bin/env bash
# Starts the game: the game's server stand-in on loopback (it serves StreamingAssets/data with that folder's checksum, which
# a device takes at its next start), then the host, which plays the engine's part. The server keeps its state in
# stubs/GameServer/bin/store.json and stops with the host.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/GameServer -nologo -v q
dotnet build host -nologo -v q
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port 5080 --data StreamingAssets/data --store stubs/GameServer/bin/store.json & server=$!
trap 'kill $server' EXIT
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/5080) 2>/dev/null && break; sleep 0.1; done
dotnet run --no-build --project host
