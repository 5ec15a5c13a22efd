#!/usr/bin/env bash
# Builds every project that is in the build (InBuild.slnf) and runs all tests.
set -uo pipefail
cd "$(dirname "$0")/.."
log=$(mktemp)
make -s -C stubs/libvalens_aphy || exit 1
dotnet build InBuild.slnf -nologo -v q || exit 1
dotnet test InBuild.slnf --no-build -nologo 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
awk -F'[:,]' '/^(Passed|Failed)!/ { f += $2; p += $4 } END { printf "%d passed, %d failed\n", p, f }' "$log"
exit $status
