#!/bin/bash
# Starts the e-Deklaracje gateway stand-in (HTTP on 127.0.0.1) in the background, building it first
# when its sources are newer than the build; returns once the port answers.
# Env: JUPITER_EDEKL_PORT (default 8092; the program's url_testowy/url_roboczy point at it),
# JUPITER_EDEKL_DATA (received documents and gateway.out; default stubs/EDeklaracjeGateway/data).
set -e
cd "$(dirname "$0")"
port=${JUPITER_EDEKL_PORT:-8092}
data=${JUPITER_EDEKL_DATA:-$PWD/data}
up() { (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; }
up && exit 0
dll=bin/out/EDeklaracjeGateway.dll
if [ ! -f $dll ] || [ -n "$(find . -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer $dll)" ]; then
    dotnet build -c Release -o bin/out -v q -nologo >&2
fi
mkdir -p "$data"
setsid nohup dotnet $dll $port "$data" >> "$data/gateway.out" 2>&1 < /dev/null &
for i in $(seq 120); do up && exit 0; sleep 0.5; done
echo "e-Deklaracje gateway stand-in did not start, see $data/gateway.out" >&2
exit 1
