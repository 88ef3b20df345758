#!/usr/bin/env bash
# Starts the customer web-service stand-in (server.py) on http://127.0.0.1:8089/zennelia/ in the
# background. Does nothing if it already answers. The client reads its address from the HKCU
# registry value Software\Valsatec + Beldevan GmbH\Globals\Settings\WebserviceUrl, set here every time.
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/received"
bash "$here/../set-setting.sh" WebserviceUrl http://127.0.0.1:8089/zennelia/
answers() { (exec 3<>/dev/tcp/127.0.0.1/8089) 2>/dev/null; }
answers && exit 0
nohup python3 "$here/server.py" >"$here/received/server.log" 2>&1 &
for _ in $(seq 1 50); do answers && exit 0; sleep 0.2; done
echo "web-service stand-in did not start, see $here/received/server.log" >&2
exit 1
