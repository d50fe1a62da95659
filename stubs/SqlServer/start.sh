#!/usr/bin/env bash
# Stand-in for SQL Server: starts a private MariaDB, loads db/*.sql (then tests/db/*.sql) into the database
# Documentale, builds and starts the small TDS server (SqlServerStandIn) that hands the
# library's stored-procedure calls on to MariaDB.
#   bash stubs/SqlServer/start.sh [start]   start (or reload db/ and restart the stand-in)
#   bash stubs/SqlServer/start.sh stop      stop the stand-in and the private MariaDB
# Settings (environment): SQLSERVER_STANDIN_PORT (1433), SQLSERVER_STANDIN_STATE
# (/tmp/it-sqlserver-standin: MariaDB data, socket, logs, pids), SQLSERVER_STANDIN_MARIADB_PORT (3307).
set -euo pipefail

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
STATE="${SQLSERVER_STANDIN_STATE:-/tmp/it-sqlserver-standin}"
PORT="${SQLSERVER_STANDIN_PORT:-1433}"
MPORT="${SQLSERVER_STANDIN_MARIADB_PORT:-3307}"
SOCK="$STATE/mariadb.sock"
DB_USER=standin
DB_PASS=standin

alive() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }

wait_port() { # port seconds
    for _ in $(seq $(($2 * 10))); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.1
    done
    return 1
}

stop_pid() { # pidfile
    if alive "$1"; then
        local pid; pid="$(cat "$1")"
        kill "$pid"
        for _ in $(seq 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    fi
    rm -f "$1"
}

sql() { mariadb --no-defaults --protocol=socket -S "$SOCK" -uroot "$@"; }

start_mariadb() {
    mkdir -p "$STATE"
    if alive "$STATE/mariadb.pid"; then return 0; fi
    if [ ! -d "$STATE/data/mysql" ]; then
        rm -rf "$STATE/data"
        mariadb-install-db --no-defaults --user="$(id -un)" --datadir="$STATE/data" \
            --auth-root-authentication-method=normal --skip-test-db >"$STATE/install.log" 2>&1 \
            || { cat "$STATE/install.log" >&2; exit 1; }
    fi
    /usr/sbin/mariadbd --no-defaults --user="$(id -un)" --datadir="$STATE/data" \
        --bind-address=127.0.0.1 --port="$MPORT" --socket="$SOCK" --pid-file="$STATE/mariadbd.pid" \
        --skip-name-resolve --character-set-server=utf8mb4 --collation-server=utf8mb4_unicode_ci \
        --log-error="$STATE/mariadb.log" >/dev/null 2>&1 &
    echo $! >"$STATE/mariadb.pid"
    for _ in $(seq 300); do
        sql -e 'SELECT 1' >/dev/null 2>&1 && return 0
        alive "$STATE/mariadb.pid" || break
        sleep 0.1
    done
    echo "MariaDB did not start; see $STATE/mariadb.log" >&2
    tail -n 20 "$STATE/mariadb.log" >&2 || true
    exit 1
}

load_db() {
    sql <<SQL
CREATE USER IF NOT EXISTS '$DB_USER'@'%' IDENTIFIED BY '$DB_PASS';
GRANT ALL PRIVILEGES ON *.* TO '$DB_USER'@'%';
DROP DATABASE IF EXISTS Documentale;
CREATE DATABASE Documentale CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
SQL
    local f
    for f in "$ROOT"/db/*.sql "$ROOT"/tests/db/*.sql; do
        [ -e "$f" ] || continue
        sql Documentale <"$f" || { echo "loading $f failed" >&2; exit 1; }
    done
}

start_standin() {
    local proj="$HERE/SqlServerStandIn.csproj" out="$STATE/standin-bin"
    # Stopped before the build (which rewrites its files) and started anew, so that it also
    # forgets procedure metadata cached before db/ was reloaded.
    stop_pid "$STATE/standin.pid"
    dotnet build "$proj" -c Release -o "$out" --nologo -v q -clp:ErrorsOnly >"$STATE/build.log" 2>&1 \
        || { cat "$STATE/build.log" >&2; exit 1; }
    SQLSERVER_STANDIN_PORT="$PORT" \
    SQLSERVER_STANDIN_MARIADB="${SQLSERVER_STANDIN_MARIADB:-Server=127.0.0.1;Port=$MPORT;User ID=$DB_USER;Password=$DB_PASS}" \
        nohup dotnet "$out/SqlServerStandIn.dll" >"$STATE/standin.log" 2>&1 </dev/null &
    echo $! >"$STATE/standin.pid"
    if ! wait_port "$PORT" 30 || ! alive "$STATE/standin.pid"; then
        echo "the SQL Server stand-in did not start; see $STATE/standin.log" >&2
        tail -n 20 "$STATE/standin.log" >&2 || true
        exit 1
    fi
}

case "${1:-start}" in
    start)
        start_mariadb
        load_db
        start_standin
        echo "SQL Server stand-in on 127.0.0.1:$PORT (MariaDB on 127.0.0.1:$MPORT, state in $STATE)"
        ;;
    stop)
        stop_pid "$STATE/standin.pid"
        stop_pid "$STATE/mariadb.pid"
        ;;
    *)
        echo "usage: $0 [start|stop]" >&2
        exit 2
        ;;
esac
