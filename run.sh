#!/usr/bin/env bash
# "bash run.sh start" serves the site on http://127.0.0.1:8080/; "bash run.sh test" serves a copy with
# test data on ports of its own and runs tests/http.sh against it. Both install what they need first.
set -u
cd "$(dirname "$0")"
for tool in mcs fastcgi-mono-server4 nginx sqlite3 curl; do
  command -v "$tool" >/dev/null || {
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light sqlite3 curl >/dev/null || exit 1
    break
  }
done
mkdir -p src/bin && mcs -nologo -t:library -r:System.Web -out:src/bin/obout_ComboBox.dll stubs/Obout/*.cs || exit 1
tmp=$(mktemp -d)
trap 'kill $(cat "$tmp"/*.pid 2>/dev/null) 2>/dev/null; rm -rf "$tmp"' EXIT

# serve SITE HTTP_PORT FASTCGI_PORT: Mono's FastCGI server behind nginx on loopback.
serve() {
  cat > "$tmp/nginx.conf" <<CONF
user root;
pid $tmp/nginx.pid;
error_log $tmp/nginx.log;
events {}
http {
  access_log off;
  client_body_temp_path $tmp;
  server {
    listen 127.0.0.1:$2;
    root $1;
    location / {
      fastcgi_pass 127.0.0.1:$3;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
  fastcgi-mono-server4 --applications=/:"$1" --socket=tcp:127.0.0.1:"$3" > "$tmp/mono.log" 2>&1 &
  echo $! > "$tmp/mono.pid"
  nginx -c "$tmp/nginx.conf" || exit 1
  # The first request compiles App_Code and the pages.
  for i in $(seq 60); do
    curl -sf -o /dev/null -m 120 "http://127.0.0.1:$2/KeepSessionAlive.aspx" && return
    sleep 2
  done
  cat "$tmp/mono.log"
  exit 1
}

case "${1:-}" in
  start)
    [ -f src/App_Data/zadmin.db ] || sqlite3 src/App_Data/zadmin.db < src/App_Data/schema.sql
    serve "$PWD/src" 8080 9000
    echo "Serving http://127.0.0.1:8080/z_admin/Authorize.aspx; Ctrl-C stops it."
    wait ;;
  test)
    cp -r src "$tmp/site"
    rm -f "$tmp/site/App_Data/zadmin.db"
    sqlite3 "$tmp/site/App_Data/zadmin.db" < src/App_Data/schema.sql
    serve "$tmp/site" 8181 9181
    . tests/http.sh ;;
  *) echo "usage: bash run.sh start|test"; exit 2 ;;
esac
