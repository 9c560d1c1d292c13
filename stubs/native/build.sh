#!/bin/sh
# Builds each stubs/native/<Library>/ folder into <out>/lib<Library>.so; a folder's LINK* files hold
# its extra link flags.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=$1
mkdir -p "$out"
for d in "$here"/*/; do
    ls "$d"*.c >/dev/null 2>&1 || continue
    name=$(basename "$d")
    gcc -shared -fPIC -O2 -fvisibility=hidden -Wl,-Bsymbolic -o "$out/lib$name.so" "$d"*.c -lm $(cat "$d"LINK* 2>/dev/null)
done
