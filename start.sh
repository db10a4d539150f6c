#!/bin/bash
# Builds the game, starts the server stand-in on a free local port and runs the player against it.
set -e
cd "$(dirname "$0")"
dotnet build Game.slnx -v q -nologo
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mono stubs/GameServer/bin/Debug/net48/GameServer.exe "$port" &
trap "kill $!" EXIT
GAME_SERVER_URL="http://127.0.0.1:$port" mono stubs/UnityPlayer/bin/Debug/net48/UnityPlayer.exe GameStart "${1:-20}"
