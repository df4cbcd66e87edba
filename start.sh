#!/bin/bash
# Prepares what the program needs and starts it: PostgreSQL with the Jupiter2003 database (created and seeded
# when missing), the SQL Server stand-in, the registry value dbname, then `mono JupiterPro.exe`.
set -e
cd "$(dirname "$0")"
ROOT=$PWD

if ! command -v mono >/dev/null || ! command -v psql >/dev/null || ! command -v xchm >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libgdiplus xvfb xauth postgresql xchm xmlsec1 libssl-dev gcc >/dev/null
fi

dotnet build JupiterPro.sln -v q -nologo
OUT="$ROOT/003_JupiterPro/bin/Debug"

bash db/prepare.sh
export JUPITER_SQL_START="bash $ROOT/stubs/SqlServer/start.sh"
$JUPITER_SQL_START
bash stubs/GUS/start.sh
bash stubs/EDeklaracjeGateway/start.sh

# The e-declaration signer signs with the PEM key and certificate these name; without one of the user's own, a
# self-signed one for trying is made once.
if [ -z "$EC2XADES_KLUCZ" ]; then
    mkdir -p ~/.jupiter
    [ -f ~/.jupiter/klucz.pem ] || openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=JupiterPro" \
        -keyout ~/.jupiter/klucz.pem -out ~/.jupiter/certyfikat.pem 2>/dev/null
    export EC2XADES_KLUCZ=~/.jupiter/klucz.pem EC2XADES_CERTYFIKAT=~/.jupiter/certyfikat.pem
fi

export MONO_IOMAP=all
export MONO_HELP_VIEWER=xchm
export PATH="$ROOT/stubs/IExplore:$PATH"
cd "$OUT"
exec mono JupiterPro.exe "$@"
