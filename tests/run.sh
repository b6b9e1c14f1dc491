#!/usr/bin/env bash
# Installs and starts what the tests need (PostgreSQL, the stand-in printer and MS-SQL server), then builds the solution
# and runs all tests.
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

# The stand-ins an earlier run started are stopped by the pids they left here
standins=/tmp/systems-and-networking
mkdir -p "$standins"
for pidfile in "$standins"/*.pid; do
    if [ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null; then sleep 1; fi
    rm -f "$pidfile"
done

# The stand-in printer: snmpd with stubs/printer/snmpd.conf on udp 127.0.0.1:161, its state in a new folder
snmpstate=$(mktemp -d)
SNMP_PERSISTENT_DIR="$snmpstate" MIBS= snmpd -C -c stubs/printer/snmpd.conf -p "$standins/snmpd.pid" -Lf "$snmpstate/snmpd.log"
# and a second one on udp 127.0.0.3:161 with odd supplies and alert texts
mkdir "$snmpstate/second"
SNMP_PERSISTENT_DIR="$snmpstate/second" MIBS= snmpd -C -c stubs/printer/snmpd-second.conf -I -smux -p "$standins/snmpd-second.pid" \
    -Lf "$snmpstate/snmpd-second.log"

dotnet build SystemsAndNetworking.slnx

# The stand-in MS-SQL server on tcp 127.0.0.1:1433, ready once it accepts a connection
dotnet stubs/MsSqlServer/bin/Debug/net10.0/MsSqlServer.dll 1433 >"$standins/mssql.log" 2>&1 </dev/null &
echo $! >"$standins/mssql.pid"
for try in $(seq 50); do
    if (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then break; fi
    sleep 0.2
done
dotnet test SystemsAndNetworking.slnx --no-build
