#!/usr/bin/env bash
# Writes one string value under the current user's key Software\Valsatec + Beldevan GmbH\Globals\Settings
# in Mono's registry (the settings that point the programs at the stand-ins): set-setting.sh NAME VALUE
here=$(cd "$(dirname "$0")" && pwd)
exe="$here/bin/set-setting.exe"
if [ ! -f "$exe" ]; then
  mkdir -p "$here/bin"
  printf '%s\n' 'class S { static void Main(string[] a) { Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Valsatec + Beldevan GmbH\Globals\Settings").SetValue(a[0], a[1]); } }' > "$here/bin/set-setting.cs"
  mcs -nologo -out:"$exe" "$here/bin/set-setting.cs"
fi
mono "$exe" "$1" "$2"
