#!/bin/sh
# Starts the Faktura program on MariaDB: builds it when its sources are newer than the
# program, starts the server with the database and its user (scripts/mariadb.sh), loads the schema
# TalroVia.Faktura.WinForms/faktura.sql when its tables are missing, writes connection.xml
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
PROJECT=TalroVia.Faktura.WinForms; EXE=Faktura.exe; SCHEMA=$PROJECT/faktura.sql
OUT=${FAKTURA_OUT:-out/Faktura}
set -- "$EDITION"
. scripts/program.sh
