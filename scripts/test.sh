#!/bin/bash
# Builds both programs and the stand-ins, then runs the tests under Mono.
set -e
cd "$(dirname "$0")/.."
source scripts/env.sh
trap '[ -n "$ESIR_STARTED_PIDS" ] && kill $ESIR_STARTED_PIDS 2>/dev/null || true' EXIT
dotnet build PRITAVEL.slnx
dotnet test Tests/ESIR.Tests.csproj --no-build "$@"
