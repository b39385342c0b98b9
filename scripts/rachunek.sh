#!/bin/sh
# Starts the Rachunek program on MariaDB: builds it when its sources are newer than the
# program, starts the server with the database and its user (scripts/mariadb.sh), loads the schema
# TalroVia.Rachunek.WinForms/rachunek.sql when its tables are missing, writes connection.xml
# beside Rachunek.exe (as ConnectionConfig writes it, method Remote) and runs the program under
# Mono, on a virtual display unless DISPLAY is set.
#   scripts/rachunek.sh [database [user [password]]]
# Port: MARIADB_PORT (3306). Program folder: RACHUNEK_OUT (out/Rachunek). OBJROOT, when set, is
# passed to the build as ObjRoot.
set -e
cd "$(dirname "$0")/.."
DB=${1:-rachunek}; USER=${2:-$DB}; PASS=${3:-$USER}
PROJECT=TalroVia.Rachunek.WinForms; EXE=Rachunek.exe; SCHEMA=$PROJECT/rachunek.sql
OUT=${RACHUNEK_OUT:-out/Rachunek}
set --
. scripts/program.sh
