#!/usr/bin/env bash
# Builds both parts and the tests, and runs the tests under Mono.
# Installs what the machine lacks (Debian's packages) first.
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-complete)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
dotnet test It.slnx
