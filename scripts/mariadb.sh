#!/bin/sh
# Starts Debian's mariadb-server on 127.0.0.1 (as root, server user mysql) unless it runs already,
# then, when given a database name, creates that database and a user with all rights on it.
#   scripts/mariadb.sh [database [user [password]]]
# Port: MARIADB_PORT (3306). Data directory: MARIADB_DATADIR (/var/lib/mysql).
set -e
PORT=${MARIADB_PORT:-3306}
DATADIR=${MARIADB_DATADIR:-/var/lib/mysql}
SOCKET=/run/mysqld/mysqld.sock
mkdir -p /run/mysqld "$DATADIR"
chown mysql:mysql /run/mysqld "$DATADIR"
if ! mysqladmin --socket=$SOCKET ping >/dev/null 2>&1; then
    if [ ! -d "$DATADIR/mysql" ]; then
        mariadb-install-db --user=mysql --datadir="$DATADIR" >/dev/null
    fi
    mysqld --user=mysql --datadir="$DATADIR" --socket=$SOCKET --bind-address=127.0.0.1 --port=$PORT \
        --character-set-server=utf8mb4 --collation-server=utf8mb4_polish_ci >/tmp/mariadb.log 2>&1 &
    i=0
    until mysqladmin --socket=$SOCKET ping >/dev/null 2>&1; do
        i=$((i + 1)); [ $i -gt 60 ] && { cat /tmp/mariadb.log; exit 1; }
        sleep 1
    done
fi
if [ -n "$1" ]; then
    DB=$1; USER=${2:-$1}; PASS=${3:-$USER}
    mysql --socket=$SOCKET -u root <<SQL
CREATE DATABASE IF NOT EXISTS \`$DB\` CHARACTER SET utf8mb4 COLLATE utf8mb4_polish_ci;
CREATE USER IF NOT EXISTS '$USER'@'127.0.0.1' IDENTIFIED BY '$PASS';
CREATE USER IF NOT EXISTS '$USER'@'localhost' IDENTIFIED BY '$PASS';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO '$USER'@'127.0.0.1';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO '$USER'@'localhost';
FLUSH PRIVILEGES;
SQL
fi
