#!/usr/bin/env bash
# Builds the site, starts MariaDB with the schema, and serves the site with fastcgi-mono-server4 behind nginx.
set -e
cd "$(dirname "$0")"
DB=menudb DBUSER=menuuser DBPASS=menupass
dotnet build src/FrontEnd_DumpMenuInfoInDB.csproj -nologo -v q
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS $DB; CREATE USER IF NOT EXISTS '$DBUSER'@'127.0.0.1' IDENTIFIED BY '$DBPASS'; GRANT ALL ON $DB.* TO '$DBUSER'@'127.0.0.1';"
mariadb $DB < sql/stp_UserDumpMenuInfoInDBNew.sql
nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > /tmp/menu-fastcgi.log 2>&1 &
echo $! > /tmp/menu-fastcgi.pid
nginx -p "$PWD" -c nginx.conf
echo "Site: http://127.0.0.1:8080/FrontEnd/DumpMenuInfoInDB.aspx"
echo "Send DBIP=127.0.0.1 DBName=$DB DBUID=$DBUSER DBPWD=$DBPASS"
