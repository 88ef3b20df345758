#!/usr/bin/env bash
# Builds the solution and runs every test under Mono (forms under Xvfb); ends with "N passed, N failed".
set -uo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
dotnet build Zennelia.slnx -nologo -v q || exit 1
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
out="${BuildRoot:-$root/}bin"
bash stubs/start-servers.sh
rm -f "$out/test-results.xml"
timeout ${TEST_TIMEOUT:-45m} xvfb-run -a mono "$runner" "$out/Zennelia.Tests.dll" -parallel none -xml "$out/test-results.xml"
rc=$?
python3 - "$out/test-results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().findall("assembly")
p = sum(int(x.get("passed", 0)) for x in a); f = sum(int(x.get("failed", 0)) + int(x.get("errors", 0) or 0) for x in a)
print(f"{p} passed, {f} failed")
PY
exit $rc
