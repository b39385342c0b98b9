#!/bin/sh
# Starts the stand-in of the outside services (stubs/Services) on 127.0.0.1: builds it into out/Services when its
# sources are newer, then runs it under Mono. The programs reach it when TALROVIA_SERVICES holds the address it prints.
#   scripts/services.sh [port]       (8090)
set -e
cd "$(dirname "$0")/.."
OUT=out/Services
if [ ! -f $OUT/Services.exe ] || [ -n "$(find stubs/Services -newer $OUT/Services.exe -not -path '*/obj/*' -not -path '*/bin/*' -type f | head -1)" ]; then
    dotnet build stubs/Services -o $OUT ${OBJROOT:+-p:ObjRoot=$OBJROOT}
fi
exec mono $OUT/Services.exe "${1:-8090}"
