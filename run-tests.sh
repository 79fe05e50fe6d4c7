#!/bin/bash
# Builds everything, starts the controller stand-in and runs all the tests under Mono:
#   bash run-tests.sh
set -euo pipefail
cd "$(dirname "$0")"
dotnet build NS5000Z.slnx -nologo -v q "-clp:ErrorsOnly;NoSummary"
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 >/dev/null 2>&1 &
    export DISPLAY=:99
    sleep 1
fi
export NS5000_PORT=$(bash stubs/start-controller.sh)
trap 'kill $(cat "${NS5000_RUN:-/tmp/ns5000}/pids") 2>/dev/null' EXIT
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
out=$(mktemp)
status=0
LD_PRELOAD="$PWD/stubs/libptyioctl.so" mono "${packages%/}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/Tests.dll | tee "$out" || status=$?
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out" |
    while read total errors failed skipped; do echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"; done
rm -f "$out"
exit $status
