#!/usr/bin/env bash
# Builds the site and serves it at http://127.0.0.1:$PORT/ (default 8080) through nginx and
# fastcgi-mono-server4 (on 127.0.0.1:$FASTCGI_PORT, default 9000), in the foreground until stopped.
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
port=${PORT:-8080}
fastcgi=${FASTCGI_PORT:-9000}
dotnet build stubs/SqlServer/SqlServerStandIn.csproj -nologo -v q
dotnet build src/MiroRio.csproj -nologo -v q
run=$root/.run
mkdir -p "$run"
cat > "$run/nginx.conf" <<CONF
user root;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_max_body_size 50m;
    client_body_temp_path $run/client_body;
    proxy_temp_path $run/proxy;
    fastcgi_temp_path $run/fastcgi;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $root/src;
        location / {
            fastcgi_pass 127.0.0.1:$fastcgi;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$root/src/" /socket=tcp:127.0.0.1:"$fastcgi" &
host=$!
nginx -c "$run/nginx.conf" -g 'daemon off;' &
web=$!
trap 'kill $web $host 2>/dev/null; wait' EXIT INT TERM
echo "Serving http://127.0.0.1:$port/"
wait $web
