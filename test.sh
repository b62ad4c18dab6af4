#!/bin/bash
# Builds the whole solution and runs every test under Mono (with a virtual display for the forms).
set -o pipefail
cd "$(dirname "$0")"
dotnet build DownloadPlayer.slnx -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
xvfb-run -a mono "$runner" tests/DownloadPlayer.Tests/bin/Debug/net48/DownloadPlayer.Tests.dll -noshadow -xml TestResults.xml "$@"
status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('TestResults.xml').getroot().find('assembly')
print('%s passed, %s failed' % (a.get('passed'), int(a.get('failed')) + int(a.get('errors'))))
PY
exit $status
