#!/bin/bash
# Prepares the database the program needs (idempotent, run as root):
# - PostgreSQL 15 cluster 15/main (Debian's postgresql) created when missing and started;
# - role jupiter (password jupiter) and database Jupiter2003 it owns, created when missing, with
#   search_path dbo, public; db/schema.sql, procedures.sql and data.sql loaded in one transaction
#   when the tables are missing. The SQL Server stand-in connects to it on 127.0.0.1:5432;
# - the registry value dbname = 127.0.0.1,1433 (the stand-in) under HKLM\SOFTWARE\Elfin\JupiterPro,
#   kept by Mono in /etc/mono/registry (an existing value is left as it is).
set -e
cd "$(dirname "$0")"
pg() { runuser -u postgres -- psql -qAtX -v ON_ERROR_STOP=1 "$@"; }

pg_lsclusters -h | grep -q '^15 \+main ' || pg_createcluster 15 main
pg_lsclusters -h | grep -q '^15 \+main .* online' || pg_ctlcluster 15 main start

[ -n "$(pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'jupiter'")" ] ||
    pg -c "CREATE ROLE jupiter LOGIN PASSWORD 'jupiter'"
if [ -z "$(pg -c "SELECT 1 FROM pg_database WHERE datname = 'Jupiter2003'")" ]; then
    runuser -u postgres -- createdb -O jupiter -T template0 -E UTF8 --locale=C.UTF-8 \
        --locale-provider=icu --icu-locale=pl-PL Jupiter2003
    pg -c 'ALTER DATABASE "Jupiter2003" SET search_path = dbo, public'
fi
export PGPASSWORD=jupiter
if [ -z "$(psql -qAtX -h 127.0.0.1 -U jupiter -d Jupiter2003 -c "SELECT to_regclass('dbo.tdbver')")" ]; then
    psql -qX -1 -v ON_ERROR_STOP=1 -h 127.0.0.1 -U jupiter -d Jupiter2003 \
        -f schema.sql -f procedures.sql -f data.sql
fi

reg=/etc/mono/registry/LocalMachine/software/elfin/jupiterpro
val='<value name="dbname" type="string">127.0.0.1,1433</value>'
mkdir -p $reg
if [ ! -f $reg/values.xml ]; then
    printf '<values>\n%s\n</values>\n' "$val" > $reg/values.xml
elif ! grep -q 'name="dbname"' $reg/values.xml; then
    sed -i "s|</values>|$val\n</values>|" $reg/values.xml
fi
