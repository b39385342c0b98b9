#!/bin/sh
# Starts the Faktura program (001) on MariaDB: builds it when its sources are newer than the
# program, starts the server with the database and its user (scripts/mariadb.sh), loads the schema
# 001_TalroViaFakturaWinForms/faktura.sql when its tables are missing, writes connection.xml
# beside Faktura.exe (as ConnectionConfig writes it, method Remote) and runs the program under
# Mono, on a virtual display unless DISPLAY is set. The edition, FakturaVAT (the default) or
# SprzedazMagazyn, is passed to the program as its argument.
#   scripts/faktura.sh [edition [database [user [password]]]]
# Port: MARIADB_PORT (3306). Program folder: FAKTURA_OUT (out/Faktura). OBJROOT, when set, is
# passed to the build as ObjRoot.
set -e
cd "$(dirname "$0")/.."
EDITION=${1:-FakturaVAT}
DB=${2:-faktura}; USER=${3:-$DB}; PASS=${4:-$USER}
PORT=${MARIADB_PORT:-3306}
OUT=${FAKTURA_OUT:-out/Faktura}
if [ ! -f "$OUT/Faktura.exe" ] || [ -n "$(find 001_TalroViaFakturaWinForms 004_TalroVia 005_GalnevexLibrary 007_GalnevexWinForms -newer "$OUT/Faktura.exe" \( -name '*.cs' -o -name '*.csproj' -o -name '*.resources' \) -not -path '*/obj/*' -not -path '*/bin/*' | head -1)" ]; then
    dotnet build 001_TalroViaFakturaWinForms/TalroViaFaktura.csproj -o "$OUT" ${OBJROOT:+-p:ObjRoot=$OBJROOT}
fi
scripts/mariadb.sh "$DB" "$USER" "$PASS"
MYSQL="mysql -h 127.0.0.1 -P $PORT -u $USER -p$PASS $DB"
if [ -z "$($MYSQL -N -e "SHOW TABLES LIKE 'NAGLOWEK'")" ]; then
    $MYSQL < 001_TalroViaFakturaWinForms/faktura.sql
fi
cat > "$OUT/connection.xml" <<XML
<?xml version="1.0" encoding="utf-8"?>
<ConnectionConfig>
  <Method>Remote</Method>
  <Local>
    <FileName></FileName>
    <Driver></Driver>
  </Local>
  <Remote>
    <Server>127.0.0.1</Server>
    <Port>$PORT</Port>
    <Database>$DB</Database>
    <Uid>$USER</Uid>
    <Pwd>$PASS</Pwd>
  </Remote>
  <Cloud>
    <Login></Login>
    <Password></Password>
  </Cloud>
</ConnectionConfig>
XML
export MONO_IOMAP=all
# Polish numbers and dates, as under the Polish Windows the programs are made for.
export LC_ALL=pl_PL.UTF-8
if [ -n "$DISPLAY" ]; then
    exec mono "$OUT/Faktura.exe" "$EDITION"
else
    exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$OUT/Faktura.exe" "$EDITION"
fi
