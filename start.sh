#!/usr/bin/env bash
# Builds SiteMan and serves it at http://127.0.0.1:PORT/ until it is stopped (Ctrl-C).
# nginx in front of fastcgi-mono-server4 stands in for IIS, both on loopback.
# Usage: ./start.sh [ROOT] [PORT] [FASTCGI_PORT]
# ROOT is the web site's root folder (default: site/ in the repo); the site is laid
# out in ROOT/SiteMan, keeping a ROOT/SiteMan/System/Users.xml that is already there.
set -e
repo=$(cd "$(dirname "$0")" && pwd)
root=${1:-$repo/site}
port=${2:-8080}
fcgi=${3:-$((port + 1))}
mkdir -p "$root/SiteMan"
root=$(cd "$root" && pwd)
app=$root/SiteMan

[ -n "$SITEMAN_NO_BUILD" ] || dotnet build "$repo/SiteMan/Siteman.csproj" -nologo -v q
keep=()
[ ! -f "$app/System/Users.xml" ] || keep=(--exclude=./System/Users.xml)
tar -C "$repo/SiteMan/src" --exclude='*.cs' --exclude='*.xslt' "${keep[@]}" -cf - . | tar -C "$app" -xf -

run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  client_max_body_size 4m;
  server {
    listen 127.0.0.1:$port;
    root $app;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

trap 'exit' INT TERM
trap 'kill $mono_pid $nginx_pid 2>/dev/null; rm -rf "$run"' EXIT
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:$fcgi &
mono_pid=$!
nginx -e "$run/error.log" -c "$run/nginx.conf" &
nginx_pid=$!
echo "SiteMan is served at http://127.0.0.1:$port/ from $app (Ctrl-C stops it)"
wait $nginx_pid
