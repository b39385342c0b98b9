#!/bin/sh
# Starts the Rachunek program (006) on MariaDB: builds it when its sources are newer than the
# program, starts the server with the database and its user (scripts/mariadb.sh), loads the schema
# 006_TalroViaRachunekWinForms/rachunek.sql when its tables are missing, writes connection.xml
# beside Rachunek.exe (as ConnectionConfig writes it, method Remote) and runs the program under
# Mono, on a virtual display unless DISPLAY is set.
#   scripts/rachunek.sh [database [user [password]]]
# Port: MARIADB_PORT (3306). Program folder: RACHUNEK_OUT (out/Rachunek). OBJROOT, when set, is
# passed to the build as ObjRoot.
set -e
cd "$(dirname "$0")/.."
DB=${1:-rachunek}; USER=${2:-$DB}; PASS=${3:-$USER}
PORT=${MARIADB_PORT:-3306}
OUT=${RACHUNEK_OUT:-out/Rachunek}
if [ ! -f "$OUT/Rachunek.exe" ] || [ -n "$(find 004_TalroVia 005_GalnevexLibrary 006_TalroViaRachunekWinForms 007_GalnevexWinForms -newer "$OUT/Rachunek.exe" \( -name '*.cs' -o -name '*.csproj' -o -name '*.resources' \) -not -path '*/obj/*' -not -path '*/bin/*' | head -1)" ]; then
    dotnet build 006_TalroViaRachunekWinForms/TalroViaRachunek.csproj -o "$OUT" ${OBJROOT:+-p:ObjRoot=$OBJROOT}
fi
scripts/mariadb.sh "$DB" "$USER" "$PASS"
MYSQL="mysql -h 127.0.0.1 -P $PORT -u $USER -p$PASS $DB"
if [ -z "$($MYSQL -N -e "SHOW TABLES LIKE 'NAGLOWEK'")" ]; then
    $MYSQL < 006_TalroViaRachunekWinForms/rachunek.sql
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
    exec mono "$OUT/Rachunek.exe"
else
    exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$OUT/Rachunek.exe"
fi
