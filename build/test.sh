#!/usr/bin/env bash
# Builds every project that is in the build (InBuild.slnf) and runs all tests.
set -uo pipefail
cd "$(dirname "$0")/.."
log=$(mktemp)
make -s -C stubs/libvalens_aphy || exit 1
dotnet build InBuild.slnf -nologo -v q || exit 1
# The https stand-ins serve with the SDK's development certificate, trusted for this user.
dotnet dev-certs https --trust >/dev/null 2>&1 || true
# One test project at a time: several start a stand-in chip linked as /dev/ttyUSB<n>, and discovery lists them all.
dotnet test InBuild.slnf --no-build -nologo -m:1 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
# The net48 tests run under mono with the xunit console runner, within Xvfb: some start Buddy.App's
# window modes (--ui-smoke-test, --ui-gallery). One test at a time: Mono can crash when two threads load
# assemblies at once.
xvfb-run -a mono tests/Buddy.Tests/bin/Debug/net48/xunit/xunit.console.exe tests/Buddy.Tests/bin/Debug/net48/Buddy.Tests.dll -nologo -parallel none 2>&1 | tee -a "$log"
[ "${PIPESTATUS[0]}" = 0 ] || status=1
# Buddy.App's package check (its payload.sha256 against the files beside it) counts as one test; a
# failure shows a message box, which the timeout ends.
timeout 120 xvfb-run -a mono 006_BuddyUpdater/bin/Debug/net48/Buddy.App.exe --check-package
code=$?
if [ $code = 0 ]; then r=Passed; else r=Failed; status=1; fi
echo "$r!  - Failed: $((code != 0)), Passed: $((code == 0)) - Buddy.App --check-package (exit $code)" | tee -a "$log"
awk -F'[:,]' '/^(Passed|Failed)!/ { f += $2; p += $4 }
  / Total: [0-9]+, Errors: / { f += $4 + $6; p += $2 - $4 - $6 - $8 } END { printf "%d passed, %d failed\n", p, f }' "$log"
exit $status
