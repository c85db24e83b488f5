#!/usr/bin/env bash
# Starts the server stand-in on loopback and the app on the phone stand-in, pointed at it.
# The phone reads its commands from standard input (see README). PORT picks the server's port.
set -euo pipefail
cd "$(dirname "$0")"
port=${PORT:-5080}
dotnet build ralvoria.slnx -v q --nologo -clp:ErrorsOnly >&2
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$port" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.1
done
RALVORIA_SERVER="http://127.0.0.1:$port" dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
