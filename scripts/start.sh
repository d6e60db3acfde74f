#!/bin/bash
# Starts the ESIR on this machine with the stand-ins for the hosts it talks to: the LPFR (PIN 1234)
# on port 7555, VSDC on 7556, the licence and update server on 4545 (updates staged in staged/),
# CUPS and, without a display, Xvfb. Ends what it started when the ESIR (and its updater) end.
cd "$(dirname "$0")/.."
ROOT="$(pwd)"
[ -f bin/BRIRIRIO-ESIR.exe ] && [ -f bin/stubs/FiscalApi.exe ] && [ -f bin/stubs/LicenceServer.exe ] || dotnet build PRITAVEL.slnx || exit 1
source scripts/env.sh
trap 'kill $ESIR_STARTED_PIDS 2>/dev/null' EXIT
mkdir -p staged bin/data
mono bin/stubs/FiscalApi.exe --role lpfr --port 7555 --pin 1234 & ESIR_STARTED_PIDS="$ESIR_STARTED_PIDS $!"
mono bin/stubs/FiscalApi.exe --role vsdc --port 7556 & ESIR_STARTED_PIDS="$ESIR_STARTED_PIDS $!"
mono bin/stubs/LicenceServer.exe --port 4545 --staged "$ROOT/staged" & ESIR_STARTED_PIDS="$ESIR_STARTED_PIDS $!"
# A new settings file points the ESIR at this machine's stand-ins.
[ -f bin/data/settings.json ] || cat > bin/data/settings.json <<'JSON'
{"lpfrIP":"http://127.0.0.1:7555/api/v3","esirAPIPort":"9000","serverLink":"http://localhost:4545"}
JSON
for port in 7555 7556 4545; do
    for i in $(seq 1 100); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
done
mono "$ROOT/bin/BRIRIRIO-ESIR.exe" "$@"
# The ESIR may have handed over to its updater or restarted itself: wait until none is left.
while pgrep -f "$ROOT/bin/.*BRIRIRIO-ESIR" >/dev/null; do sleep 2; done
