#!/usr/bin/env bash
# Stand-in installation of Nexus Personal with a signature card (run as root), laid out as the
# middleware's installer would: the PKCS#11 module at <PersonalInstall>/bin64/personal64.dll, the
# registry values NexusInstallationFinder reads (HKLM SOFTWARE\Wow6432Node\Personal CurrentVersion,
# and PersonalInstall under the version's key; Mono keeps HKLM in /etc/mono/registry), and the
# card's certificate plus a second valid signature certificate in CurrentUser/My (Mono's store).
#   install.sh [--expired] [--version 5.1.0] [--prefix /opt/nexus-personal]
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
prefix=/opt/nexus-personal version=5.1.0 expired=""
while [ $# -gt 0 ]; do
  case "$1" in
    --expired) expired=--expired ;;
    --version) version="$2"; shift ;;
    --prefix) prefix="$2"; shift ;;
    *) echo "unknown option $1" >&2; exit 2 ;;
  esac
  shift
done
mkdir -p "$prefix/bin64" "$prefix/card"
gcc -shared -fPIC -O2 -Wall -o "$prefix/bin64/personal64.dll" "$here/personal64.c" -lcrypto -ldl
python3 "$here/make_card.py" "$prefix/card" $expired
rm -f "$prefix/card/wrong-pin-once"
cat > /tmp/nexus-registry.cs <<CS
Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Personal", "CurrentVersion", "$version");
Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Personal\\$version", "PersonalInstall", "$prefix");
CS
csharp /tmp/nexus-registry.cs
mkdir -p ~/.config/.mono/certs/My
rm -f ~/.config/.mono/certs/My/*
certmgr -add -c My "$prefix/card/card.cer" >/dev/null
certmgr -add -c My "$prefix/card/second.cer" >/dev/null
echo "Nexus Personal stand-in $version installed in $prefix"
