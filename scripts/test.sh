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
passed=0
failed=0
for t in Book ScanBook; do
    log=/tmp/book-services/$t.log
    mono "$runner" tests/$t.Tests/bin/$t.Tests.dll -noshadow -verbose > $log 2>&1 &
    pid=$!
    # Mono now and then hangs while unloading the tests' app domain after the last test has run:
    # once the runner says it finished, it gets a minute to exit.
    waited=0
    while kill -0 $pid 2>/dev/null; do
        sleep 1
        grep -q "Finished: *$t.Tests" $log && waited=$((waited + 1))
        [ $waited -gt 60 ] && kill -9 $pid && echo "(runner killed after it had finished)" >> $log
    done
    cat $log
    grep -q "Finished: *$t.Tests" $log || { rc=1; failed=$((failed + 1)); echo "$t.Tests did not finish"; }
    f=$(grep -cE '^ +[^ ].* \[FAIL\]$' $log)
    passed=$((passed + $(grep -cE '^ +[^ ].* \[FINISHED\] ' $log) - f))
    failed=$((failed + f))
done
bash scripts/mailad.sh stop
bash scripts/site.sh stop
[ $failed -eq 0 ] || rc=1
echo "$passed passed, $failed failed"
exit $rc
