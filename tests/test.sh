#!/usr/bin/env bash
# End-to-end test: starts the site with start.sh, sends real GETs and reads the stored rows back from MariaDB.
cd "$(dirname "$0")/.."
mariadb-admin ping >/dev/null 2>&1 && db_was_running=1
./start.sh || exit 1
URL=http://127.0.0.1:8080/FrontEnd/DumpMenuInfoInDB.aspx
KEY=$(sed -n 's/.*"WAVE_API_KEY" value="\([^"]*\)".*/\1/p' src/Web.config)
QS="DBIP=127.0.0.1&DBName=menudb&DBUID=menuuser&DBPWD=menupass"
passed=0 failed=0
check() { if [ "$2" = "$3" ]; then passed=$((passed + 1)); echo "ok: $1"; else failed=$((failed + 1)); echo "FAIL: $1: got '$2', want '$3'"; fi; }
record() { echo "App $1|Menu [$1]|Click|$1|127.0.0.1|Broker|U$1|User $1|srv|G1|2026-12-13 10:00:0$1|$2"; }
records() { echo "$(record 1 "$1")~$(record 2 "$1")"; }
tdes() { printf '%s' "$QS&TotalMenuInfo=$(records "$2")" | openssl enc -des-ede3 -K "$1" -nosalt -base64 -A; }
stored() { mariadb -N menudb -e "SELECT GROUP_CONCAT(MenuString ORDER BY Id) FROM UserMenuInfo WHERE Remarks='$1'"; }
send() { curl -s -o /dev/null -G "$URL" "$@"; }
for i in $(seq 60); do [ "$(curl -s -o /dev/null -w '%{http_code}' "$URL?param=1")" = 200 ] && break; sleep 2; done
mariadb menudb -e "TRUNCATE UserMenuInfo"; rm -rf src/Logs

send -d "$QS" --data-urlencode "TotalMenuInfo=$(records plain)"
check "plain request stores both records with spaces and brackets" "$(stored plain)" "Menu [1],Menu [2]"
send -d "$QS" --data-urlencode "TotalMenuInfo=$(record 3 single)"
check "plain request with a single record stores it" "$(stored single)" "Menu [3]"

send -d type=1 --data-urlencode "enct=$(printf '%s' "$QS&TotalMenuInfo=$(records base64)" | base64 -w0)"
check "type=1 (base64) request stores its records" "$(stored base64)" "Menu [1],Menu [2]"

HEX=$(printf '%s' "$KEY" | md5sum | cut -c1-32)
send -d type=2 --data-urlencode "enct=$(tdes "$HEX${HEX:0:16}" tdes)"
check "type=2 (TDES) request stores its records" "$(stored tdes)" "Menu [1],Menu [2]"

check "request log masks DBPWD" "$(grep -c 'DBPWD=\*\*\*\*' src/Logs/ErrorLog.log)" 4
check "request log never shows the password" "$(grep -c menupass src/Logs/ErrorLog.log)" 0

send -d "${QS/menupass/wrong}" --data-urlencode "TotalMenuInfo=$(records badpwd)"
check "wrong DBPWD stores nothing" "$(stored badpwd)" NULL
check "wrong DBPWD is written to the failure log" "$(grep -c 'FE | DumpMenuInfoInDB.aspx | Page_Load | .*Access denied' src/Logs/LogWriter.log)" 1

send -d type=2 --data-urlencode "enct=$(tdes "${HEX:16}$HEX" badkey)"
check "type=2 under another key stores nothing" "$(stored badkey)" NULL
check "type=2 under another key is written to the failure log" "$(grep -c 'FE | DumpMenuInfoInDB.aspx | Page_Load' src/Logs/LogWriter.log)" 2

kill "$(cat /tmp/menu-fastcgi.pid)"; nginx -p "$PWD" -c nginx.conf -s stop 2>/dev/null
[ -n "$db_was_running" ] || mariadb-admin shutdown
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
