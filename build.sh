#!/usr/bin/env bash
# Builds every project of All.sln; `./build.sh test` then runs the xunit tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build All.sln -c Debug -nologo -v q -clp:ErrorsOnly
[ "${1:-}" = test ] || exit 0
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mkdir -p tests/results
set +e
mono "$runner" tests/bin/Debug/Tests.dll -noshadow -nologo -xml tests/results/tests.xml | tee tests/results/tests.log
rc=${PIPESTATUS[0]}
set -e
total=$(grep -o 'total="[0-9]*"' tests/results/tests.xml | head -1 | tr -dc 0-9 || true)
failed=$(grep -o 'failed="[0-9]*"' tests/results/tests.xml | head -1 | tr -dc 0-9 || true)
errors=$(grep -o 'errors="[0-9]*"' tests/results/tests.xml | head -1 | tr -dc 0-9 || true)
skipped=$(grep -o 'skipped="[0-9]*"' tests/results/tests.xml | head -1 | tr -dc 0-9 || true)
failed=$(( ${failed:-0} + ${errors:-0} ))
echo "$(( ${total:-0} - failed - ${skipped:-0} )) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
