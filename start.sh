#!/bin/bash
# Prepares what the program needs and starts it: PostgreSQL with the Jupiter2003 database (created and seeded
# when missing), the SQL Server stand-in, the registry value dbname, then `mono JupiterPro.exe`.
set -e
cd "$(dirname "$0")"
ROOT=$PWD

if ! command -v mono >/dev/null || ! command -v psql >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libgdiplus xvfb xauth postgresql xchm >/dev/null
fi

dotnet build JupiterPro.sln -v q -nologo
OUT="$ROOT/003_JupiterPro/bin/Debug"

bash db/prepare.sh
export JUPITER_SQL_START="bash $ROOT/stubs/SqlServer/start.sh"
$JUPITER_SQL_START
bash stubs/GUS/start.sh
bash stubs/EDeklaracjeGateway/start.sh

export MONO_IOMAP=all
export MONO_HELP_VIEWER=xchm
export PATH="$ROOT/stubs/IExplore:$PATH"
cd "$OUT"
exec mono JupiterPro.exe "$@"
