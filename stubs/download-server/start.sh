#!/usr/bin/env bash
# Stand-in for the vendor's download/update server: serves www/ over HTTP on
# http://127.0.0.1:8090/ in the background. Before that it runs every make-*.sh here (each builds
# its part of www/, e.g. zips, from text sources) and copies files/ into www/ (www/ is not
# committed). Does nothing if the server already answers. Every time it points the current user's
# setting AlternateServer (Globals\Settings, read by SelroVo.Net.AlternateServer) at it, so the
# programs download from here instead of the vendor's servers.
here=$(cd "$(dirname "$0")" && pwd)
url=http://127.0.0.1:8090/
answers() { (exec 3<>/dev/tcp/127.0.0.1/8090) 2>/dev/null; }
mkdir -p "$here/www"
bash "$here/../set-setting.sh" AlternateServer "$url"
answers && exit 0
set -e
for s in "$here"/make-*.sh; do [ -f "$s" ] && bash "$s"; done
cp -r "$here/files/." "$here/www/"
nohup python3 -m http.server 8090 --bind 127.0.0.1 --directory "$here/www" >"$here/www/.server.log" 2>&1 &
for _ in $(seq 1 50); do answers && exit 0; sleep 0.2; done
echo "download stand-in did not start, see $here/www/.server.log" >&2
exit 1
