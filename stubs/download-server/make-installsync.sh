#!/usr/bin/env bash
# Stand-in release mirror source for Zennelia.InstallSync: builds the two broken copies of
# files/InstallSync/ that its error paths are tried against (start.sh copies files/ itself):
#   www/InstallSyncMissing/  - a patch named in the patch list is missing on the server
#   www/InstallSyncBadHash/  - a patch whose .hash does not match its content
here=$(cd "$(dirname "$0")" && pwd)
src="$here/files/InstallSync"
www="$here/www"
mkdir -p "$www"
rm -rf "$www/InstallSyncMissing" "$www/InstallSyncBadHash"
cp -r "$src" "$www/InstallSyncMissing"
rm -f "$www/InstallSyncMissing/R-2024-1/Patches/Patch_2.txt" "$www/InstallSyncMissing/R-2024-1/Patches/Patch_2.txt.hash"
cp -r "$src" "$www/InstallSyncBadHash"
printf '00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00' > "$www/InstallSyncBadHash/R-2024-1/Patches/Patch_2.txt.hash"
