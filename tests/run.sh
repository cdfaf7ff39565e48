#!/bin/bash
# Builds the program and its tests, then runs the tests with the stand-ins of stubs/start.sh:
# once with the HCD-Lite emulator (with the tests that need no device) and once with the HCD-900
# emulator. Ends with the line "N passed, N failed".
set -uo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$ROOT/tests/ZenvoRa.Tests/ZenvoRa.Tests.csproj" -nologo -v q || exit 1
PACKAGES=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
XUNIT=$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
TESTS=$ROOT/tests/ZenvoRa.Tests/bin/Debug/net48/ZenvoRa.Tests.dll
OUT=$(mktemp -d /tmp/zenvora-tests.XXXXXX)

run() {  # run DEVICE TRAIT...
  local device=$1; shift
  local traits=()
  for trait in "$@"; do traits+=(-trait "Device=$trait"); done
  timeout 1500 "$ROOT/stubs/start.sh" --device "$device" --state "$OUT/$device" \
    mono "$XUNIT" "$TESTS" -noappdomain -parallel none -xml "$OUT/$device.xml" "${traits[@]}"
}
run lite none lite
run 900 900

python3 - "$OUT" <<'PY'
import glob, sys, xml.etree.ElementTree as ET
passed = failed = 0
runs = glob.glob(sys.argv[1] + "/*.xml")
for path in runs:
    for assembly in ET.parse(path).getroot().iter("assembly"):
        passed += int(assembly.get("passed", 0))
        failed += int(assembly.get("failed", 0)) + int(assembly.get("errors", 0))
failed += 2 - len(runs)   # a run that wrote no results counts as a failure
print("%d passed, %d failed" % (passed, failed))
sys.exit(1 if failed else 0)
PY
