#!/usr/bin/env bash
# Serves an ASP.NET web application of this project on 127.0.0.1: Debian's fastcgi-mono-server4
# runs the application folder (Web.config, Global.asax, bin/), and nginx, run as this user with a
# config of its own, takes the HTTP requests and hands them on to it over FastCGI on a free port.
#
#   serve.sh layout <site> <bin folder> [web folder]  copy the web folder (default: the one beside this
#                                                     script) and the build output into <site>
#   serve.sh start <site> <port> [fastcgi port]       start both servers, return once the port answers
#   serve.sh stop <site>                              stop both servers
#
# Logs, pid files and nginx temp folders go to <site>.run/.
set -euo pipefail

command=${1:?usage: serve.sh layout|start|stop <site> ...}
site=$(mkdir -p "${2:?site folder}" && cd "$2" && pwd)
run="$site.run"

case "$command" in
layout)
    bin=${3:?bin folder}
    web=${4:-$(cd "$(dirname "$0")" && pwd)}
    mkdir -p "$site/bin" "$site/App_Data"
    find "$web" -maxdepth 1 -type f ! -name serve.sh -exec cp {} "$site/" \;
    find "$web" -mindepth 1 -maxdepth 1 -type d -exec cp -r {} "$site/" \;
    cp -r "$bin"/. "$site/bin/"
    ;;
start)
    port=${3:?port}
    fastcgi_port=${4:-}
    while [ -z "$fastcgi_port" ]; do
        candidate=$((20000 + RANDOM % 40000))
        (exec 3<>"/dev/tcp/127.0.0.1/$candidate") 2>/dev/null || fastcgi_port=$candidate
    done
    mkdir -p "$run/tmp"
    cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    uwsgi_temp_path $run/tmp/uwsgi;
    scgi_temp_path $run/tmp/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            # The default document, as IIS serves it: a folder url that holds index.html is served as that page.
            if (-f \$document_root\${uri}index.html) {
                rewrite ^ \${uri}index.html last;
            }
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
CONF
    (cd "$site" && exec fastcgi-mono-server4 /applications=/:. /socket=tcp:127.0.0.1:"$fastcgi_port" \
        > "$run/fastcgi.log" 2>&1) &
    echo $! > "$run/fastcgi.pid"
    nginx -p "$run" -e "$run/nginx-error.log" -c "$run/nginx.conf" > "$run/nginx.log" 2>&1 &
    echo $! > "$run/nginx.master.pid"
    for _ in $(seq 100); do
        if (exec 3<>"/dev/tcp/127.0.0.1/$fastcgi_port") 2>/dev/null && (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
            exit 0
        fi
        sleep 0.1
    done
    echo "serve.sh: the servers did not come up; see $run" >&2
    exit 1
    ;;
stop)
    for name in nginx.master fastcgi; do
        if [ -f "$run/$name.pid" ]; then
            pid=$(cat "$run/$name.pid")
            kill "$pid" 2>/dev/null || true
            for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
            kill -9 "$pid" 2>/dev/null || true
            rm -f "$run/$name.pid"
        fi
    done
    ;;
*)
    echo "usage: serve.sh layout|start|stop <site> ..." >&2
    exit 2
    ;;
esac
