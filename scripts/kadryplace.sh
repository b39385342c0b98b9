#!/bin/sh
# Starts the KadryPlace program (008, Kadry i płace) on MariaDB: builds it when its sources are
# newer than the program, starts the server with the database and its user (scripts/mariadb.sh),
# loads the schema TalroVia.KadryPlace.WinForms/kadryplace.sql when its tables are missing,
# writes connection.xml beside KadryPlace.exe (as ConnectionConfig writes it, method Remote) and
# runs the program under Mono, on a virtual display unless DISPLAY is set.
#   scripts/kadryplace.sh [database [user [password]]]
# Port: MARIADB_PORT (3306). Program folder: KADRYPLACE_OUT (out/KadryPlace). OBJROOT, when set,
# is passed to the build as ObjRoot.
set -e
cd "$(dirname "$0")/.."
DB=${1:-kadryplace}; USER=${2:-$DB}; PASS=${3:-$USER}
PROJECT=TalroVia.KadryPlace.WinForms; EXE=KadryPlace.exe; SCHEMA=$PROJECT/kadryplace.sql
TABLE=PRACOWNIK
OUT=${KADRYPLACE_OUT:-out/KadryPlace}
set --
. scripts/program.sh
