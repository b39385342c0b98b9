#!/bin/sh
# Makes a signing certificate with openssl and puts it, with its private key, into Mono's certificate store of the
# user, where the programs list the certificates of "Podpis kwalifikowany" (ListaCertyfikatow) and sign with them
# (XadesBes): a self-signed RSA certificate for two years, for the stand-ins of the JPK and e-Deklaracje gateways.
#   scripts/certificate.sh [subject [folder]]     (/C=PL/O=Firma Testowa/CN=Jan Kowalski, out/certificate)
set -e
cd "$(dirname "$0")/.."
SUBJECT=${1:-/C=PL/O=Firma Testowa/CN=Jan Kowalski}
DIR=${2:-out/certificate}
mkdir -p "$DIR"
# Mono's native X.509 code takes no key of which a private part (the exponent, a prime, an exponent of a prime or the
# coefficient) is a byte shorter than its place (it then finds no private key in the store): such a key is made again.
while openssl req -x509 -newkey rsa:2048 -sha256 -days 730 -nodes -keyout "$DIR/podpis.key" -out "$DIR/podpis.crt" -subj "$SUBJECT" 2>/dev/null &&
    openssl rsa -in "$DIR/podpis.key" -traditional -outform der 2>/dev/null | openssl asn1parse -inform der |
    awk 'NR >= 5 && NR <= 10 { sub(/.* l= */, ""); if ($1 + 0 < (NR == 5 ? 256 : 128)) short = 1 } END { exit !short }'; do :; done
# Mono reads PKCS#12 files only in the older encryption.
openssl pkcs12 -export -legacy -inkey "$DIR/podpis.key" -in "$DIR/podpis.crt" -out "$DIR/podpis.p12" -passout pass:podpis
# The programs' store is the folder MY; certmgr's store My is another folder, so the certificate goes there by
# itself, and certmgr puts the key where Mono looks for the certificate's key.
STORE=${XDG_CONFIG_HOME:-$HOME/.config}/.mono/certs/MY
mkdir -p "$STORE"
openssl x509 -in "$DIR/podpis.crt" -outform der -out "$STORE/$(openssl x509 -in "$DIR/podpis.crt" -noout -fingerprint -sha1 | cut -d= -f2 | tr -d :).cer"
certmgr -importKey -c -p podpis My "$DIR/podpis.p12" > /dev/null
