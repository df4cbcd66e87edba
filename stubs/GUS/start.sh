#!/bin/bash
# Starts the GUS company register stand-in (HTTP on 127.0.0.1) in the background, building it first when
# its sources are newer than the build; returns once the port answers.
# Env: JUPITER_GUS_PORT (default 8091; the program's GUSUrl setting points at it), JUPITER_GUS_DATA
# (companies and login keys; default stubs/GUS/firmy.xml). The log goes to stubs/GUS/data/gus.out.
set -e
cd "$(dirname "$0")"
port=${JUPITER_GUS_PORT:-8091}
up() { (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; }
up && exit 0
dll=bin/out/GUSStandIn.dll
if [ ! -f $dll ] || [ -n "$(find . -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer $dll)" ]; then
    dotnet build -c Release -o bin/out -v q -nologo >&2
fi
mkdir -p data
setsid nohup dotnet $dll $port "${JUPITER_GUS_DATA:-$PWD/firmy.xml}" >> data/gus.out 2>&1 < /dev/null &
for i in $(seq 120); do up && exit 0; sleep 0.5; done
echo "GUS stand-in did not start, see $PWD/data/gus.out" >&2
exit 1
