#!/usr/bin/env bash
# Stand-in for the MP3 codec's installer: declares stubs/Mp3Codec/l3codeca.acm in Mono's registry
# (HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Drivers32, value msacm.l3acm), where the program's
# MP3 check reads it.
set -e
codec="$(cd "$(dirname "$0")" && pwd)/l3codeca.acm"
if [ -w /etc/mono/registry ] || [ "$(id -u)" = 0 ]; then root=/etc/mono/registry; else root="$HOME/.mono/registry"; fi
key="$root/LocalMachine/software/microsoft/windows nt/currentversion/drivers32"
mkdir -p "$key"
printf '<values>\n<value name="msacm.l3acm"\ntype="string">%s</value>\n</values>\n' "$codec" > "$key/values.xml"
