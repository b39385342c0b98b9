#!/bin/sh
# Starts the Ksiegowosc program on MariaDB in one of its variants, Ksiega (the default),
# Ryczalt, MalaKsiegowosc or PelnaRachunkowosc: builds it when its sources are newer than the
# program, as the variant's program where the posting of Rachunek, Faktura and KadryPlace looks for
# it beside their folders (out/Ksiega/Ksiega.exe, out/Ryczalt/Ryczalt.exe, out/MalaKsiegowosc/Biuro.exe,
# out/PelnaRachunkowosc/Ksiegowosc.exe), starts the server with the database and its user
# (scripts/mariadb.sh), writes connection.xml beside it (as ConnectionConfig writes it, method Remote) and runs the
# program under Mono, on a virtual display unless DISPLAY is set. There is no schema to load: the
# program makes its tables on its first start. The variant is passed to the program as its argument.
#   scripts/ksiegowosc.sh [variant [database [user [password]]]]
# Port: MARIADB_PORT (3306). Program folder: KSIEGOWOSC_OUT (out/VARIANT). OBJROOT, when set, is
# passed to the build as ObjRoot.
set -e
cd "$(dirname "$0")/.."
VARIANT=${1:-Ksiega}
DB=${2:-ksiegowosc}; USER=${3:-$DB}; PASS=${4:-$USER}
case $VARIANT in
    MalaKsiegowosc) PROGRAMNAME=Biuro ;;
    PelnaRachunkowosc) PROGRAMNAME=Ksiegowosc ;;
    *) PROGRAMNAME=$VARIANT ;;
esac
PROJECT=TalroVia.Ksiegowosc.WinForms; EXE=$PROGRAMNAME.exe; SCHEMA=
OUT=${KSIEGOWOSC_OUT:-out/$VARIANT}
set -- "$VARIANT"
. scripts/program.sh
