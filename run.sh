#!/usr/bin/env bash
# TELRANOR: ./run.sh test | ./run.sh start [port] | ./run.sh stop
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
WEB="$ROOT/TELRANOR.Web"
STATE="${TMPDIR:-/tmp}/telranor-run"

install_deps() {
    local need=()
    command -v mono >/dev/null || need+=(mono-complete)
    [ -e /usr/lib/mono/4.5/Microsoft.Web.Infrastructure.dll ] || ls /usr/lib/mono/gac/Microsoft.Web.Infrastructure >/dev/null 2>&1 || need+=(libmono-microsoft-web-infrastructure1.0-cil)
    command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
    command -v nginx >/dev/null || need+=(nginx-light)
    [ -e /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ] || need+=(fonts-dejavu-core)
    command -v python3 >/dev/null || need+=(python3)
    command -v curl >/dev/null || need+=(curl)
    if [ ${#need[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
    fi
}

build() {
    dotnet build "$ROOT/TELRANOR.sln" -nologo -v q "$@"
}

stop() {
    local port="${1:-}" dir pidfile
    for dir in "$STATE"/*/; do
        [ -d "$dir" ] || continue
        if [ -n "$port" ] && [ "$(basename "$dir")" != "$port" ]; then continue; fi
        for pidfile in "$dir"*.pid; do
            [ -f "$pidfile" ] || continue
            kill "$(cat "$pidfile")" 2>/dev/null || true
            rm -f "$pidfile"
        done
    done
}

start() {
    local port="${1:-8080}"
    local fport=$((port + 1000))
    local chatport=$((port + 2000))
    local dir="$STATE/$port"
    stop "$port"
    mkdir -p "$dir/tmp"
    cat > "$dir/nginx.conf" <<CONF
daemon off;
pid $dir/nginx.pid.run;
error_log $dir/nginx-error.log;
events { worker_connections 256; }
http {
    access_log $dir/nginx-access.log;
    client_body_temp_path $dir/tmp/body; fastcgi_temp_path $dir/tmp/fastcgi; proxy_temp_path $dir/tmp/proxy;
    uwsgi_temp_path $dir/tmp/uwsgi; scgi_temp_path $dir/tmp/scgi;
    include /etc/nginx/mime.types;
    server {
        listen 127.0.0.1:$port;
        client_max_body_size 50m;
        root $WEB;
        location ~* ^/(bin|obj|App_Data|Controllers)/ { return 404; }
        location / {
            fastcgi_pass 127.0.0.1:$fport;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    if [ -f "$ROOT/stubs/ChatApi/chat_api.py" ]; then
        python3 "$ROOT/stubs/ChatApi/chat_api.py" "$chatport" > "$dir/chat.log" 2>&1 &
        echo $! > "$dir/chat.pid"
    fi
    (cd "$WEB" && TELRANOR_CHAT_URL="http://127.0.0.1:$chatport/" \
        exec fastcgi-mono-server4 --applications=/:"$WEB" --socket=tcp:127.0.0.1:$fport --printlog --loglevels=Standard) > "$dir/fastcgi.log" 2>&1 &
    echo $! > "$dir/fastcgi.pid"
    nginx -c "$dir/nginx.conf" > "$dir/nginx.log" 2>&1 &
    echo $! > "$dir/nginx.pid"
    for _ in $(seq 1 120); do
        code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/Account/SignIn" || true)
        if [ "$code" != "000" ] && [ "$code" != "502" ]; then
            echo "TELRANOR answers on http://127.0.0.1:$port/ ($code); logs in $dir"
            return 0
        fi
        sleep 1
    done
    echo "TELRANOR did not answer on port $port; see $dir/fastcgi.log" >&2
    return 1
}

case "${1:-}" in
    test)
        install_deps
        build
        set +e
        dotnet test "$ROOT/tests/TELRANOR.Tests/TELRANOR.Tests.csproj" --no-build -nologo -v q --logger "console;verbosity=normal" 2>&1 | tee "$STATE-test.log"
        rc=${PIPESTATUS[0]}
        set -e
        python3 - "$STATE-test.log" <<'PY'
import re, sys
text = open(sys.argv[1], encoding="utf-8", errors="replace").read()
def last(label):
    found = re.findall(r"^\s*" + label + r":\s+(\d+)\s*$", text, re.M)
    return int(found[-1]) if found else 0
m = re.findall(r"Failed:\s+(\d+),\s+Passed:\s+(\d+),\s+Skipped:\s+(\d+)", text)
if m:
    failed, passed, skipped = map(int, m[-1])
else:
    failed, passed, skipped = last("Failed"), last("Passed"), last("Skipped")
print(f"{passed} passed, {failed} failed, {skipped} skipped")
PY
        exit $rc
        ;;
    start)
        install_deps
        build
        mkdir -p "$STATE"
        start "${2:-8080}"
        ;;
    stop)
        stop "${2:-}"
        ;;
    build)
        build
        ;;
    *)
        echo "usage: ./run.sh test | start [port] | stop [port]" >&2
        exit 2
        ;;
esac
