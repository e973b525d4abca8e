#!/usr/bin/env bash
# Starts the booking server stand-in in the background and the app in the console host in the
# foreground; the server stops when the host quits. Commands come from standard input.
set -e
cd "$(dirname "$0")/.."
dotnet build IxnoDex.sln -v q -nologo >&2
port=8686
dotnet stubs/BookingServer/bin/Debug/net10.0/BookingServer.dll --urls "http://127.0.0.1:$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 100); do
    (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.1
done
IXNODEX_API="http://127.0.0.1:$port/Service.svc/rest/" dotnet stubs/ConsoleHost/bin/Debug/net10.0/ConsoleHost.dll
