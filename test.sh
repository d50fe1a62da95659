#!/usr/bin/env bash
# Builds both parts and the tests, starts the SQL Server stand-in (stubs/SqlServer: MariaDB
# behind a small TDS server) with the database in db/, and runs the tests under Mono.
# Installs what the machine lacks (Debian's packages) first.
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-complete)
[ -x /usr/sbin/mariadbd ] || need+=(mariadb-server)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
bash stubs/SqlServer/start.sh
dotnet test It.slnx
