#!/bin/sh
# Builds everything and runs the tests under the stand-in and
# Xvfb (stubs/run.sh builds the stand-in); ends with the line "N passed, N failed".
cd "$(dirname "$0")/.." || exit 1
dotnet build Watchdog.slnx -nologo -v q || exit 1
runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
WDT_KEYS=none xvfb-run -a stubs/run.sh mono "$runner" tests/bin/Debug/Tests.dll -noshadow > tests/bin/xunit.log 2>&1
status=$?
cat tests/bin/xunit.log
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' tests/bin/xunit.log |
  awk '{ t += $1; e += $2; f += $3; s += $4 } END { printf "%d passed, %d failed\n", t - e - f - s, f + e }'
exit $status
