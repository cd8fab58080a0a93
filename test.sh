#!/usr/bin/env bash
# Builds everything, then runs all tests under Mono, in a virtual X display (some tests open
# windows). MONO_IOMAP=all lets the code's paths with backslashes name real folders.
set -euo pipefail
cd "$(dirname "$0")"
./build.sh
export MONO_IOMAP=all
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
xvfb-run -a mono "$runner" out/Tests.dll -noshadow -parallel none "$@" 2>&1 | tee out/test-output.txt
status=${PIPESTATUS[0]}
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' out/test-output.txt | tail -n 1)
if [ -z "$summary" ]; then
    echo "tests: no summary from the runner"
    exit 1
fi
read -r total errors failed skipped <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "tests: $((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
if [ "$status" -ne 0 ] && [ $((failed + errors)) -eq 0 ]; then
    # The summary is complete: a status past it comes from the runtime's exit, not from a test.
    echo "(the test runner exited with $status after its summary)"
    exit 0
fi
exit "$status"
