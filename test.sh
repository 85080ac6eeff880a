#!/usr/bin/env bash
# Builds everything and runs the tests under Mono (and Xvfb where there is no display).
# The last line reads "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build CyriRen.sln -nologo -clp:ErrorsOnly || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
display=""
[ -n "${DISPLAY:-}" ] || display="xvfb-run -a"
export MONO_IOMAP=all
out=$(mktemp)
$display mono "$runner" tests/CyriRen.Tests/bin/Debug/net48/CyriRen.Tests.dll -noshadow -parallel none | tee "$out"
status=${PIPESTATUS[0]}
line=$(grep -aE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" "$out" | tail -1)
rm -f "$out"
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
if [ -z "$line" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $status
