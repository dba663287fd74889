#!/bin/bash
# Sobe o MobCom do zero sobre um banco de exemplo novo, roda os testes xunit sob o Mono, para tudo
# e termina com a linha "N passed, N failed" (status diferente de zero quando algum falha).
set -u
RAIZ="$(cd "$(dirname "$0")" && pwd)"
cd "$RAIZ"

./start.sh stop >/dev/null
rm -rf Mobcom/App_Data/SOLUS.sqlite Mobcom/ImpRemota
./start.sh || exit 1

for i in $(seq 1 60); do
    curl -s http://127.0.0.1:5080/companies | grep -q 1 && break
    sleep 1
done

RUNNER="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mono "$RUNNER" tests/bin/Debug/net48/Tests.dll -noshadow 2>&1 | tee .run/testes.log
./start.sh stop >/dev/null

RESUMO="$(grep -E 'Tests[[:space:]]+Total:' .run/testes.log | tail -1)"
TOTAL=$(echo "$RESUMO" | sed -E 's/.*Total: ([0-9]+).*/\1/')
FALHAS=$(echo "$RESUMO" | sed -E 's/.*Errors: ([0-9]+), Failed: ([0-9]+).*/\1 \2/' | awk '{print $1 + $2}')
if [ -z "$RESUMO" ]; then TOTAL=0; FALHAS=1; fi
echo "$((TOTAL - FALHAS)) passed, $FALHAS failed"
[ "$FALHAS" -eq 0 ] && [ "$TOTAL" -gt 0 ]
