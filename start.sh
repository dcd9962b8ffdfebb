#!/bin/sh
# Starts the web site: PostgreSQL (database and seed when missing), the build into web/bin, then
# fastcgi-mono-server4 behind nginx, both on 127.0.0.1, with the BaseCenter web application (Lanrotec.BaseCenter.Web,
# built into its bin/) beside it at /base/. Prints the URLs.
set -e
cd "$(dirname "$0")"
root=$(pwd)
need=""
command -v mono >/dev/null 2>&1 || need="$need mono-complete"
command -v fastcgi-mono-server4 >/dev/null 2>&1 || need="$need mono-fastcgi-server4"
command -v nginx >/dev/null 2>&1 || need="$need nginx-light"
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
./db.sh
mkdir -p /var/lib/lanrotec/store /var/lib/lanrotec/mail /var/lib/lanrotec/run
dotnet build web/Lanrotec.Web.csproj -v q -nologo
dotnet build src/Lanrotec.BaseCenter.Web -v q -nologo
dotnet build stubs/SmsGateway -v q -nologo
run=/var/lib/lanrotec/run
[ -f $run/nginx.pid ] && nginx -c $run/nginx.conf -s stop 2>/dev/null || true
pkill -f "fastcgi-mono-server4.*$root/web" 2>/dev/null || true
sleep 1
cat > $run/nginx.conf <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 256; }
http {
  include /etc/nginx/mime.types;
  access_log $run/nginx-access.log;
  client_max_body_size 100m;
  server {
    listen 127.0.0.1:8080;
    root $root/web;
    index index.aspx;
    location / {
      fastcgi_split_path_info ^(.+\.(?:aspx|ashx|asmx|axd))(/.*)\$;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO \$fastcgi_path_info;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
# the servers keep running after this script: they must not hold its caller's descriptors (a lock)
for fd in 3 4 5 6 7 8 9; do eval "exec $fd>&-"; done
MONO_IOMAP=all nohup fastcgi-mono-server4 --applications=/:$root/web,/base/:$root/src/Lanrotec.BaseCenter.Web --socket=tcp:127.0.0.1:9000 \
  --logfile=$run/fastcgi.log --printlog > $run/fastcgi.out 2>&1 &
nginx -c $run/nginx.conf
# the SMS gateway stand-in, at the address the site's setting SMSApiUrl names; messages in /var/lib/lanrotec/sms
[ -f $run/sms.pid ] && kill $(cat $run/sms.pid) 2>/dev/null || true
sms=$(sed -n 's/.*key="SMSApiUrl" value="\([^"]*\)".*/\1/p' web/web.config)
nohup mono stubs/SmsGateway/bin/Debug/net48/SmsGateway.exe "$sms" /var/lib/lanrotec/sms/messages.txt > $run/sms.out 2>&1 &
echo $! > $run/sms.pid
for i in $(seq 1 60); do curl -s -o /dev/null -w "%{http_code}" http://127.0.0.1:8080/Ajax.ashx | grep -q 200 && break; sleep 1; done
echo "Lanrotec Box: http://127.0.0.1:8080/"
echo "BaseCenter: http://127.0.0.1:8080/base/"
