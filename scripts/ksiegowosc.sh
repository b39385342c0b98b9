#!/bin/sh
# Starts the Ksiegowosc program (009) on MariaDB in one of its variants, Ksiega (the default),
# Ryczalt, MalaKsiegowosc or PelnaRachunkowosc: builds it when its sources are newer than the
# program, starts the server with the database and its user (scripts/mariadb.sh), writes
# connection.xml beside Ksiegowosc.exe (as ConnectionConfig writes it, method Remote) and runs the
# program under Mono, on a virtual display unless DISPLAY is set. There is no schema to load: the
# program makes its tables on its first start. The variant is passed to the program as its argument.
#   scripts/ksiegowosc.sh [variant [database [user [password]]]]
# Port: MARIADB_PORT (3306). Program folder: KSIEGOWOSC_OUT (out/Ksiegowosc). OBJROOT, when set, is
# passed to the build as ObjRoot.
set -e
cd "$(dirname "$0")/.."
VARIANT=${1:-Ksiega}
DB=${2:-ksiegowosc}; USER=${3:-$DB}; PASS=${4:-$USER}
PROJECT=009_TalroViaKsiegowoscWinForms; EXE=Ksiegowosc.exe; SCHEMA=
OUT=${KSIEGOWOSC_OUT:-out/Ksiegowosc}
set -- "$VARIANT"
. scripts/program.sh
