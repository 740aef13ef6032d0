#!/usr/bin/env bash
# The example host, SharePoint's part: builds the product, lays out a web root as SharePoint does
# (bin/, /_layouts/MeldeVik/, /_controltemplates/MeldeVik/) and serves it with fastcgi-mono-server4
# behind nginx on 127.0.0.1:$PORT (8080 unless set). Ctrl-C stops both.
# "start.sh layout <dll folder> <web root>" only lays out the web root (the tests use it).
set -euo pipefail
cd "$(dirname "$0")/.."

layout()
{
    mkdir -p "$2/bin" "$2/_layouts/MeldeVik" "$2/_controltemplates/MeldeVik"
    cp "$1/Lorlevo.SPS2010.Features.dll" "$1/Microsoft.SharePoint.dll" "$2/bin/"
    cp example/web.config example/Global.asax example/fieldpicker.aspx "$2/"
    cp src/LorlevoAutoRef/Layouts/MeldeVik/*.aspx src/LorlevoAutoRef/Layouts/MeldeVik/*.js "$2/_layouts/MeldeVik/"
    cp stubs/SP.UI.Dialog.js "$2/_layouts/"
    cp src/ControlTemplates/MeldeVik/*.ascx src/Source/Lorlevo.SPS2010.Features/CONTROLTEMPLATES/MeldeVik/*.ascx "$2/_controltemplates/MeldeVik/"
}

if [ "${1:-}" = layout ]; then layout "$2" "$3"; exit 0; fi

PORT=${PORT:-8080}
WEB=$PWD/example/bin/webroot
dotnet build src -o example/bin/build
rm -rf "$WEB"
layout example/bin/build "$WEB"

cat > example/bin/nginx.conf <<CONF
pid $PWD/example/bin/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $PWD/example/bin/nginx-body;
    server {
        listen 127.0.0.1:$PORT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME $WEB\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((PORT + 1));
        }
    }
}
CONF

fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$((PORT + 1)) &
trap 'kill $! 2>/dev/null' EXIT
echo "Serving http://127.0.0.1:$PORT/_layouts/MeldeVik/wsautorefconfig.aspx"
nginx -c "$PWD/example/bin/nginx.conf" -g 'daemon off;'
