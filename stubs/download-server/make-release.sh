#!/usr/bin/env bash
# Builds the binary part of the download stand-in's release folder, www/Release/Zennelia_German/
# (its text files come from files/): the release zips R-2024-1.zip and R-2024-2.zip with the
# stand-in FCC.exe and ZenneliaPatch.exe (compiled here with mcs from standins/), the side
# installation R-2024-2-x86.zip, the help zips, the patches R-2024-2/Patch01.zip and Patch02.zip
# with their .md5, the demo project zips and the cross-section library database of ZenneliaData.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out="$here/www/Release/Zennelia_German"
stage=$(mktemp -d)
trap 'rm -rf "$stage"' EXIT
mkdir -p "$out/R-2024-2" "$out/ZenneliaData"

mkzip() { rm -f "$2"; (cd "$1" && python3 -m zipfile -c "$2" .); }
standin() { # name, file version, target folder
  printf '[assembly: System.Reflection.AssemblyFileVersion("%s")]\n' "$2" > "$stage/version.cs"
  mcs -nologo -out:"$3/$1.exe" "$here/standins/$1.cs" "$stage/version.cs"
}
release() { # name, FCC file version
  local dir="$stage/$1"
  mkdir -p "$dir"
  printf '%s\n' "$1" > "$dir/Label.ID"
  printf 'Zennelia %s: release of the download stand-in.\n' "$1" > "$dir/Readme.txt"
  cp "$here/files/Release/Zennelia_German/${1%-x86}/ComponentsDefault.xml" "$dir/"
  standin FCC "$2" "$dir"
  standin ZenneliaPatch "$2" "$dir"
  mkzip "$dir" "$out/$1.zip"
  for help in DEU DEU-PDD ENG ENG-PDD; do
    [[ $1 == *-x86 ]] && break
    mkdir -p "$stage/$1_$help/${help%-PDD}/PDF"
    printf 'Zennelia %s help (%s)\n' "$1" "$help" > "$stage/$1_$help/${help%-PDD}/PDF/Zennelia_${help}.txt"
    mkzip "$stage/$1_$help" "$out/$1_$help.zip"
  done
}
release R-2024-1 4.2024.1.0
release R-2024-2 4.2024.2.0
release R-2024-2-x86 4.2024.2.0

patch() { # name, info text; the patch files are in $stage/$1
  printf '%s\n' "$2" > "$stage/$1/_info.txt"
  mkzip "$stage/$1" "$out/R-2024-2/$1.zip"
  (cd "$out/R-2024-2" && md5sum "$1.zip" > "$1.zip.md5")
}
mkdir -p "$stage/Patch01" "$stage/Patch02"
standin FCC 4.2024.2.1 "$stage/Patch01"
patch Patch01 "Patch 01: FCC.exe in Version 4.2024.2.1."
printf 'Zennelia R-2024-2: release of the download stand-in, with patch 02.\n' > "$stage/Patch02/Readme.txt"
patch Patch02 "Patch 02: neue Readme.txt."

for demo in DemoProjects DemoProjectsFolders; do
  mkdir -p "$stage/$demo/Durchlauftraeger"
  printf 'Demo project of the download stand-in (%s)\n' "$demo" > "$stage/$demo/Durchlauftraeger/Projekt.txt"
  mkzip "$stage/$demo" "$out/ZenneliaData/$demo.zip"
done

# The library database as a SQLite file with its Control row (Name DB, Version as in _databaseversions.txt).
rm -f "$out/ZenneliaData/FRILOCROSSSECTIONS.LITE"
python3 - "$out/ZenneliaData/FRILOCROSSSECTIONS.LITE" <<'PY'
import sqlite3, sys, uuid, datetime
db = sqlite3.connect(sys.argv[1])
db.execute("CREATE TABLE Control (Guid TEXT PRIMARY KEY, Version INTEGER, Owner TEXT, CreateTime TEXT, ChangeTime TEXT, Name TEXT, TableGroup TEXT, Description TEXT)")
now = datetime.datetime(2024, 6, 1).isoformat(sep=" ")
db.execute("INSERT INTO Control VALUES (?,?,?,?,?,?,?,?)", (str(uuid.uuid4()), 3, "stand-in", now, now, "DB", "", "Cross sections"))
db.commit()
PY
