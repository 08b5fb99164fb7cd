#!/usr/bin/env bash
# Example for the VinaCAD loader: makes a folder with two bundles. The loader's bundle lists
# Sample.Tools 1.0; "Sample Tools.bundle" lists Sample.Tools 2.0 and Sample.Draw 1.0.
# Run after `dotnet build Program.sln`; prints the loader DLL to pass to vinacad.exe.
# usage: examples/vinacad/make-bundles.sh [out-dir, default /tmp/vinacad-bundles]
set -euo pipefail
cd "$(dirname "$0")/../.."
out="${1:-/tmp/vinacad-bundles}"
own="$out/MIVELIA.VinaCADLoader.bundle/Contents/VinaCAD"
other="$out/Sample Tools.bundle/Contents/VinaCAD"
mkdir -p "$own" "$other"
cp 001_MIVELIAVinaCADLoader/bin/Debug/net48/MIVELIA.VinaCADLoader.dll "$own/"
build() {
  mcs -nologo -target:library -r:stubs/VinaCAD/bin/Debug/net48/VinaCADMgd.dll $3 \
    -out:"$1/$2.dll" examples/vinacad/SamplePlugin.cs
}
build "$own" Sample.Tools ""
build "$other" Sample.Tools -define:V2
build "$other" Sample.Draw ""
printf 'Sample.Tools.dll\n' > "$own/vinacad-load.txt"
printf 'Sample.Tools.dll\nSample.Draw.dll\n' > "$other/vinacad-load.txt"
echo "$own/MIVELIA.VinaCADLoader.dll"
