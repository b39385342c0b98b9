# The part that the programs' start scripts share, read by them with ".": builds the program of
# PROJECT into OUT (as PROGRAMNAME.exe when set) when its sources are newer than OUT/EXE, starts the server with DB and its user
# USER/PASS (scripts/mariadb.sh), loads SCHEMA (if any) when its table TABLE (default NAGLOWEK) is missing,
# writes connection.xml beside the program (as ConnectionConfig writes it, method Remote) and runs
# it under Mono in its folder, as an installed program starts, with the script's remaining
# arguments, on a virtual display unless DISPLAY is set.
PORT=${MARIADB_PORT:-3306}
if [ ! -f "$OUT/$EXE" ] || [ -n "$(find $PROJECT TalroVia Galnevex.Library Galnevex.WinForms -newer "$OUT/$EXE" \( -name '*.cs' -o -name '*.csproj' -o -name '*.resources' \) -not -path '*/obj/*' -not -path '*/bin/*' | head -1)" ]; then
    dotnet build $PROJECT -o "$OUT" ${OBJROOT:+-p:ObjRoot=$OBJROOT} ${PROGRAMNAME:+-p:ProgramName=$PROGRAMNAME}
fi
scripts/mariadb.sh "$DB" "$USER" "$PASS"
MYSQL="mysql -h 127.0.0.1 -P $PORT -u $USER -p$PASS $DB"
if [ -n "$SCHEMA" ] && [ -z "$($MYSQL -N -e "SHOW TABLES LIKE '${TABLE:-NAGLOWEK}'")" ]; then
    $MYSQL < "$SCHEMA"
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
cd "$OUT"
if [ -n "$DISPLAY" ]; then
    exec mono "$EXE" "$@"
else
    exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$EXE" "$@"
fi
