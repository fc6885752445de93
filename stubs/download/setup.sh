#!/bin/bash
# Stand-in for the game's download site: nginx serving https://gamedown.game-server.example/zjh/ on 127.0.0.1:443
# from site/, with a self-signed certificate the system (and Mono) trust. Safe to run again.
set -e
HOST=gamedown.game-server.example
DIR=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
RUN=$DIR/run

MISSING=
command -v nginx >/dev/null || MISSING="$MISSING nginx"
command -v openssl >/dev/null || MISSING="$MISSING openssl"
dpkg -s ca-certificates >/dev/null 2>&1 || MISSING="$MISSING ca-certificates"
# Mono runs the program, its tests and cert-sync below; Mono.Data.Sqlite is the game's database.
command -v mono >/dev/null && [ -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ] || MISSING="$MISSING mono-devel libmono-sqlite4.0-cil"
if [ -n "$MISSING" ]; then
    apt-get update -qq >/dev/null
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $MISSING >/dev/null
fi

# One certificate for the machine, shared by every checkout, so that the trust stores keep one.
CRT=/usr/local/share/ca-certificates/yz-download.crt
KEY=/etc/ssl/private/yz-download.key
if [ ! -s "$CRT" ] || [ ! -s "$KEY" ]; then
    mkdir -p /etc/ssl/private
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$HOST" \
        -addext "subjectAltName=DNS:$HOST" -addext "basicConstraints=critical,CA:TRUE" \
        -keyout "$KEY" -out "$CRT" 2>/dev/null
    chmod 600 "$KEY"
    update-ca-certificates >/dev/null 2>&1
fi
# Mono's own trust store follows the system's.
cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || true
mkdir -p "$RUN"

grep -qE "^127\.0\.0\.1[[:space:]].*\b$HOST\b" /etc/hosts || echo "127.0.0.1 $HOST" >> /etc/hosts

cat > "$RUN/nginx.conf" <<CONF
user $(stat -c '%U %G' "$DIR/site");
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events { worker_connections 64; }
http {
    include /etc/nginx/mime.types;
    access_log $RUN/access.log;
    client_body_temp_path $RUN/body;
    proxy_temp_path $RUN/proxy;
    fastcgi_temp_path $RUN/fastcgi;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:443 ssl;
        server_name $HOST;
        ssl_certificate $CRT;
        ssl_certificate_key $KEY;
        root $DIR/site;
    }
}
CONF

if [ -s "$RUN/nginx.pid" ] && kill -0 "$(cat "$RUN/nginx.pid")" 2>/dev/null; then
    nginx -q -e "$RUN/error.log" -c "$RUN/nginx.conf" -s reload
else
    # A download site left running by another checkout holds the port: stop it first.
    pkill -f -- "-c .*/stubs/download/run/nginx.conf" && sleep 0.5
    nginx -q -e "$RUN/error.log" -c "$RUN/nginx.conf"
fi
