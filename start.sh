#!/bin/bash
# Instala o que falta, compila, cria o banco de exemplo e sobe o MobCom:
# stand-in do Menu Service (Pede+), fastcgi-mono-server4 e nginx, todos em 127.0.0.1.
# "./start.sh stop" encerra o que ele subiu (pelos pids gravados em .run).
set -e
RAIZ="$(cd "$(dirname "$0")" && pwd)"
RUN="$RAIZ/.run"
WEB="$RAIZ/Mobcom"
PORTA=8080
PORTA_FASTCGI=9000
PORTA_MENUSERVICE=5080
BANCO="$WEB/App_Data/SOLUS.sqlite"

parar() {
    for arquivo in "$RUN"/*.pid; do
        [ -f "$arquivo" ] || continue
        kill "$(cat "$arquivo")" 2>/dev/null || true
        rm -f "$arquivo"
    done
}

if [ "${1:-}" = "stop" ]; then
    parar
    echo "MobCom parado."
    exit 0
fi

if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null || ! command -v sqlite3 >/dev/null || ! command -v curl >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light sqlite3 curl >/dev/null
fi

dotnet build "$RAIZ/MobCom.slnx" -nologo -v q
cp "$RAIZ/stubs/SqlServer/bin/Debug/net48/SqlServerSqlite.dll" "$WEB/bin/"

mkdir -p "$WEB/App_Data" "$RUN/tmp"
if [ ! -f "$BANCO" ]; then
    cat "$RAIZ/database/schema.sql" "$RAIZ/stubs/sample-data.sql" | sqlite3 "$BANCO"
fi

parar
dotnet "$RAIZ/stubs/MenuService/bin/Debug/net10.0/MenuService.dll" --urls "http://127.0.0.1:$PORTA_MENUSERVICE" > "$RUN/menuservice.log" 2>&1 &
echo $! > "$RUN/menuservice.pid"

fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$PORTA_FASTCGI /printlog=false > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

sed -e "s#@RUN@#$RUN#g" -e "s#@WEB@#$WEB#g" -e "s#@PORTA@#$PORTA#g" -e "s#@PORTA_FASTCGI@#$PORTA_FASTCGI#g" \
    "$RAIZ/stubs/nginx.conf" > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN" 2>/dev/null

# a primeira requisição compila a página e inicia a integração Pede+ (Application_Start)
for i in $(seq 1 60); do
    curl -sf -o /dev/null "http://127.0.0.1:$PORTA/Default.aspx" && break
    sleep 1
done

echo "MobCom: http://127.0.0.1:$PORTA/Default.aspx"
