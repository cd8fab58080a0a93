#!/usr/bin/env bash
# Builds everything, then runs all tests under Mono, in a virtual X display (some tests open
# windows). MONO_IOMAP=all lets the connector's paths with backslashes name real folders; the
# uninstaller's tests run apart without it, as the uninstaller itself runs (see README). Extra
# arguments go to the test runner's first run, of all the other tests.
set -euo pipefail
cd "$(dirname "$0")"
./build.sh
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0 failures=0 skipped=0

# run LOG IOMAP runner-arguments...: runs with MONO_IOMAP=IOMAP (none when empty) and adds the
# run's summary to the counts.
run() {
    local log=$1 status summary total errors failed skip _
    if [ -n "$2" ]; then export MONO_IOMAP=$2; else unset MONO_IOMAP; fi
    shift 2
    set +e
    xvfb-run -a mono "$runner" out/Tests.dll -noshadow -parallel none "$@" 2>&1 | tee "$log"
    status=${PIPESTATUS[0]}
    set -e
    # A run that a filter leaves empty prints "Total: 0" alone.
    summary=$(grep -o 'Total: [0-9]*\(, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*\)\?' "$log" | tail -n 1 || true)
    if [ -z "$summary" ]; then
        echo "tests: no summary from the runner"
        failures=$((failures + 1))
        return
    fi
    read -r total errors failed skip _ <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ') 0 0 0"
    passed=$((passed + total - failed - skip)) failures=$((failures + failed + errors)) skipped=$((skipped + skip))
    if [ "$status" -ne 0 ] && [ $((failed + errors)) -eq 0 ]; then
        # The summary is complete: a status past it comes from the runtime's exit, not from a test.
        echo "(the test runner exited with $status after its summary)"
    fi
}

run out/test-output.txt all -noclass Tests.UninstallerTests "$@"
run out/test-output-uninstaller.txt "" -class Tests.UninstallerTests
echo "tests: $passed passed, $failures failed, $skipped skipped"
[ "$failures" -eq 0 ]
