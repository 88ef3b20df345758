#!/usr/bin/env bash
# Starts the refusing licence stand-in (see LicenceServer.cs) in the background:
#   backend web service  https://localhost:8443/LicenceBackendService.svc  (the licence server list names "localhost")
#   local network server http://127.0.0.1:8734/LocalLicenceBackendService.svc (registry Settings "LocalLicenceServer")
# Does nothing if it already answers. Makes a self-signed localhost certificate for Mono's
# HttpListener (makecert + httpcfg) and lets the client trust it (cert-sync --user), and points
# this machine's settings at it (LicenceServer.exe --configure).
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
answers() { (exec 3<>/dev/tcp/127.0.0.1/8734) 2>/dev/null; }
answers && exit 0
set -e
mkdir -p "$here/bin"
exe="$here/bin/LicenceServer.exe"
src=("$here/LicenceServer.cs" "$root"/013_ZenneliaLicensing/src/ServiceReference/*.cs "$root"/019_ZenneliaLicensingCommon/src/LocalNetworkServiceReference/Reference.cs)
mcs -nologo -out:"$exe" -r:System.ServiceModel.dll -r:System.Runtime.Serialization.dll \
  $(printf '%s\n' "${src[@]}" | grep -v LicenceBackendServiceClient.cs)
if ! httpcfg -list 2>/dev/null | grep -q "Port: 8443"; then
  rm -f "$here/bin/localhost.pvk" "$here/bin/localhost.cer"
  makecert -r -n "CN=localhost" -a sha256 -sv "$here/bin/localhost.pvk" "$here/bin/localhost.cer" >/dev/null
  httpcfg -add -port 8443 -pvk "$here/bin/localhost.pvk" -cert "$here/bin/localhost.cer" >/dev/null
fi
cer=$(ls "${XDG_CONFIG_HOME:-$HOME/.config}"/.mono/httplistener/8443.cer "$HOME"/.mono/httplistener/8443.cer 2>/dev/null | head -1)
python3 -c "import ssl,sys;open(sys.argv[2],'w').write(ssl.DER_cert_to_PEM_cert(open(sys.argv[1],'rb').read()))" "$cer" "$here/bin/localhost.pem"
cert-sync --quiet --user "$here/bin/localhost.pem" >/dev/null
mono "$exe" --configure
nohup mono "$exe" https://localhost:8443/LicenceBackendService.svc http://127.0.0.1:8734/LocalLicenceBackendService.svc \
  >"$here/bin/licence-server.log" 2>&1 &
for _ in $(seq 1 50); do answers && exit 0; sleep 0.2; done
echo "licence stand-in did not start, see $here/bin/licence-server.log" >&2
exit 1
