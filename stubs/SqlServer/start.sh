#!/bin/bash
# Starts the SQL Server stand-in (TDS on 127.0.0.1) in the background, building it first when its
# sources are newer than the build; returns once the port answers. Needs the database of db/prepare.sh.
# Env: JUPITER_SQL_PORT (default 1433), JUPITER_SQL_DATA (logins file, unrun.log, server.out; default
# stubs/SqlServer/data), JUPITER_PG (Npgsql connection string; default role jupiter on 127.0.0.1:5432).
set -e
cd "$(dirname "$0")"
port=${JUPITER_SQL_PORT:-1433}
export JUPITER_SQL_DATA=${JUPITER_SQL_DATA:-$PWD/data}
up() { (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; }
up && exit 0
dll=bin/out/SqlServerStandIn.dll
if [ ! -f $dll ] || [ -n "$(find . -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer $dll)" ]; then
    dotnet build -c Release -o bin/out -v q -nologo >&2
fi
mkdir -p "$JUPITER_SQL_DATA"
setsid nohup dotnet $dll $port >> "$JUPITER_SQL_DATA/server.out" 2>&1 < /dev/null &
for i in $(seq 120); do up && exit 0; sleep 0.5; done
echo "SQL Server stand-in did not start, see $JUPITER_SQL_DATA/server.out" >&2
exit 1
