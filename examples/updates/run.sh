#!/usr/bin/env bash
# Example for the updates: TBTP 1.0.0 is installed as a bundle, a local manifest offers 1.1.0.
# The first start checks after 60 s (the updater's own delay), queues and stages the update and
# installs it when the CAD quits; the second start reports the result.
# Run after `dotnet build Program.sln`. usage: examples/updates/run.sh [work-dir, default /tmp/tbtp-updates]
set -euo pipefail
cd "$(dirname "$0")/../.."
out="${1:-/tmp/tbtp-updates}"
rm -rf "$out"
export MIVELIA_UPDATES_ROOT="$out/updates"   # pending files, staged bundles, last-result.json
bundle="$out/ApplicationPlugins/TraceBoundary.bundle"
host="stubs/ZwCAD.Host/bin/Debug/net48/zwcad.exe"
tool="$PWD/stubs/UpdaterTool/bin/Debug/net48/MIVELIAUpdater.exe"

make_bundle() { # folder version
  mkdir -p "$1/Contents"
  cp -r 002_lorlaVik/bin/Debug/net48/. "$1/Contents/"
  printf '<ApplicationPackage Name="Trace Boundary" AppVersion="%s" />\n' "$2" > "$1/PackageContents.xml"
}
make_bundle "$bundle" 1.0.0
make_bundle "$out/new/TraceBoundary.bundle" 1.1.0
(cd "$out/new" && zip -qr ../TraceBoundary-1.1.0.zip TraceBoundary.bundle)
zip="$out/TraceBoundary-1.1.0.zip"
sha() { sha256sum "$1" | cut -d' ' -f1; }
cat > "$out/manifest.json" <<JSON
{
  "updater": { "version": "1.0.0", "url": "$tool", "sha256": "$(sha "$tool")" },
  "apps": {
    "TBTP": { "version": "1.1.0", "url": "$zip", "sha256": "$(sha "$zip")",
              "size": $(stat -c %s "$zip"), "notes": "Example release" }
  }
}
JSON
# The updater reads its manifest from HKCU\Software\MIVELIA\Updater\ManifestUrl (~/.mono/registry).
URL="$out/manifest.json" csharp -e 'using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\MIVELIA\Updater")) k.SetValue("ManifestUrl", System.Environment.GetEnvironmentVariable("URL"));'

echo "== first start of $(cat "$bundle/PackageContents.xml"); the check runs 60 s after loading"
pending="$MIVELIA_UPDATES_ROOT/pending/TBTP.json"
{
  sleep 61
  for i in $(seq 30); do grep -q '"staged"' "$pending" 2>/dev/null && break; sleep 1; done
  { echo; echo "== pending file made by the check, staged by MIVELIAUpdater.exe --prepare"; cat "$pending"
    echo "== staged bundle"; find "$MIVELIA_UPDATES_ROOT/TBTP" -name PackageContents.xml -print -exec cat {} \; ; } >&2
  echo   # Enter: the host pumps its dispatcher, where the check queued the notice
} | mono "$host" "$bundle/Contents/TraceBoundary.dll"

echo "== after quitting: MIVELIAUpdater.exe --install --wait-pid replaces the bundle"
for i in $(seq 30); do [ -f "$MIVELIA_UPDATES_ROOT/last-result.json" ] && break; sleep 1; done
cat "$bundle/PackageContents.xml" "$MIVELIA_UPDATES_ROOT/last-result.json"
echo "pending files: $(ls "$MIVELIA_UPDATES_ROOT/pending" | wc -l)"

echo "== second start: the result is reported once"
mono "$host" "$bundle/Contents/TraceBoundary.dll" < /dev/null
