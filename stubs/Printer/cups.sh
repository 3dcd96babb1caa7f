#!/usr/bin/env bash
# Stand-in for the office printers (run as root): starts Debian's CUPS and adds queues whose
# device writes each job to a PostScript file in $OUT (default /tmp/ralnobex-print):
#   Buero-Drucker (A4), Letter-Drucker (paper Letter) and PDF-Drucker (named like a PDF printer).
set -euo pipefail
out="${OUT:-/tmp/ralnobex-print}"
mkdir -p "$out"
chmod 777 "$out"
grep -q '^FileDevice Yes' /etc/cups/cups-files.conf || echo 'FileDevice Yes' >> /etc/cups/cups-files.conf
running() { lpstat -r 2>/dev/null | grep -q 'is running'; }
if ! running; then
  mkdir -p /run/cups
  cupsd
  for _ in $(seq 50); do running && break; sleep 0.2; done
fi
add() { lpadmin -p "$1" -E -v "file://$out/$1.ps" -m drv:///sample.drv/generic.ppd -o PageSize="$2" 2>/dev/null; }
add Buero-Drucker A4
add Letter-Drucker Letter
add PDF-Drucker A4
lpadmin -d Buero-Drucker
lpstat -v
