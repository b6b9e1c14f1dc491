#!/usr/bin/env bash
# Installs and starts what the tests need (PostgreSQL, the stand-in printer), then builds the solution and runs all tests.
# Run as root on Debian from anywhere in the checkout.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v pg_ctlcluster >/dev/null || ! command -v snmpd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql snmpd >/dev/null
fi

# PostgreSQL: the cluster Debian made, with the role and database the tests use
pgversion=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_ctlcluster "$pgversion" main status >/dev/null || pg_ctlcluster "$pgversion" main start
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='selvevia'\"" | grep -q 1 \
    || su postgres -c "psql -qc \"CREATE ROLE selvevia LOGIN PASSWORD 'selvevia'\""
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='selvevia'\"" | grep -q 1 \
    || su postgres -c "createdb -O selvevia selvevia"

# The stand-in printer: snmpd with stubs/printer/snmpd.conf on udp 127.0.0.1:161, its state in a new folder
pkill -x snmpd && sleep 1 || true
snmpstate=$(mktemp -d)
SNMP_PERSISTENT_DIR="$snmpstate" MIBS= snmpd -C -c stubs/printer/snmpd.conf -p "$snmpstate/snmpd.pid" -Lf "$snmpstate/snmpd.log"

dotnet build SystemsAndNetworking.slnx
dotnet test SystemsAndNetworking.slnx --no-build
