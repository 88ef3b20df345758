#!/usr/bin/env bash
# Starts the local stand-in servers the programs and tests talk to (all on 127.0.0.1).
# Each server script in stubs/*/start.sh is run once; a server already running is left alone.
here=$(cd "$(dirname "$0")" && pwd)
for s in "$here"/*/start.sh; do
  [ -f "$s" ] && bash "$s"
done
exit 0
