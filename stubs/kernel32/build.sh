#!/usr/bin/env bash
# Builds the kernel32 stand-in (geo.c) into stubs/out/ and writes stubs/out/mono-config:
# Mono's whole global config (/etc/mono/config) with GetUserGeoID and GetGeoInfo of kernel32.dll
# mapped to the stand-in. Use it as MONO_CONFIG=stubs/out/mono-config when running CopyLocContent.exe.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=$(cd "$here/.." && pwd)/out
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/libkernel32geo.so" "$here/geo.c"
entries="\t\t<dllentry dll=\"$out/libkernel32geo.so\" name=\"GetUserGeoID\" target=\"GetUserGeoID\"/>\n\t\t<dllentry dll=\"$out/libkernel32geo.so\" name=\"GetGeoInfo\" target=\"GetGeoInfo\"/>"
sed "s|^\(\s*<dllmap dll=\"i:kernel32.dll\">\)\s*$|\1\n$entries|" /etc/mono/config > "$out/mono-config"
grep -q libkernel32geo "$out/mono-config"
