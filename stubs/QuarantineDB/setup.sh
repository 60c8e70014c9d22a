#!/bin/bash
# Stand-in for the SQL Server quarantine database: registers psqlODBC under the SQL Server driver
# name (odbcinst.ini here), starts PostgreSQL on loopback, and makes the database afresh from
# 012_FenraLor/sql/QuarantineDB.sql. Run as root. Needs: apt-get install -y postgresql
# odbc-postgresql unixodbc. Settings (the same defaults are used by 012's example and tests):
# QDB_NAME (quarantine), QDB_USER (quarsrv), QDB_PASS (quarsrv).
set -e
here="$(cd "$(dirname "$0")" && pwd)"
db="${QDB_NAME:-quarantine}"; user="${QDB_USER:-quarsrv}"; pass="${QDB_PASS:-quarsrv}"

odbcinst -i -d -f "$here/odbcinst.ini" >/dev/null

ver="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start

su postgres -c "psql -v ON_ERROR_STOP=1 -q" <<SQL
DROP DATABASE IF EXISTS "$db";
DO \$\$ BEGIN
  IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = '$user') THEN CREATE ROLE "$user" LOGIN; END IF;
END \$\$;
ALTER ROLE "$user" PASSWORD '$pass';
CREATE DATABASE "$db" OWNER "$user";
SQL
PGPASSWORD="$pass" psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U "$user" -d "$db" -f "$here/../../012_FenraLor/sql/QuarantineDB.sql"
echo "quarantine database '$db' ready on 127.0.0.1 (user '$user')"
