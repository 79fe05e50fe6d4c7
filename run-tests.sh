#!/bin/bash
# Builds everything and runs all the tests under Mono: bash run-tests.sh
set -eu
cd "$(dirname "$0")"
dotnet build NS5000Z.slnx -nologo -v q
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 >/dev/null 2>&1 &
    export DISPLAY=:99
    sleep 1
fi
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
out=$(mktemp)
status=0
mono "${packages%/}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/Tests.dll | tee "$out" || status=$?
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out" |
    while read total errors failed skipped; do echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"; done
rm -f "$out"
exit $status
