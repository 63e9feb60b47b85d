#!/bin/bash
# Builds everything, starts the services the tests need, runs both test assemblies under Mono and
# prints one closing line "N passed, N failed".
cd "$(dirname "$0")/.."
export TZ=Asia/Shanghai
bash scripts/build.sh || exit 1
bash scripts/site.sh start || { bash scripts/site.sh stop; exit 1; }
bash scripts/mailad.sh start || { bash scripts/site.sh stop; exit 1; }
runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
rc=0
rm -f /tmp/book-services/*.xml
for t in Book ScanBook; do
    mono "$runner" tests/$t.Tests/bin/$t.Tests.dll -noshadow -xml /tmp/book-services/$t.xml || rc=1
done
bash scripts/mailad.sh stop
bash scripts/site.sh stop
python3 - <<'PY'
import glob, xml.etree.ElementTree as ET
passed = failed = 0
for f in glob.glob('/tmp/book-services/*.xml'):
    for a in ET.parse(f).getroot().iter('assembly'):
        passed += int(a.get('passed')); failed += int(a.get('failed')) + int(a.get('errors', 0))
print(f"{passed} passed, {failed} failed")
PY
exit $rc
