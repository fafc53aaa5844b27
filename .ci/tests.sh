#!/usr/bin/env bash
# Wszystkie testy od czystej kopii: pakiety Debiana, restore NuGet, budowa, a potem Xvfb,
# MariaDB, FTP i SMTP na tej maszynie i testy xunit pod Mono.
set -eu
cd "$(dirname "$0")/.."
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete libmono-sqlite4.0-cil mariadb-server python3-pyftpdlib python3-aiosmtpd \
  xvfb openbox netcat-openbsd iproute2 util-linux >/dev/null
# nazwa serwera z danych licencyjnych (czytaj_user) wskazuje na tę maszynę
grep -q ' default-server.example' /etc/hosts || echo '127.0.0.1 default-server.example' >> /etc/hosts
dotnet build tests/CV_CALL.Tests -c Release -nologo -v q
# Testy we własnej przestrzeni sieciowej z samym loopbackiem: program słucha na pierwszym adresie
# IPv4 hosta, a Mono podaje jako taki adres karty sieciowej; tam jest nim 127.0.0.1.
set -o pipefail
log=$(mktemp)
rc=0
timeout 1800 unshare -n bash .ci/serwery.sh mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/CV_CALL.Tests/bin/Release/net48/CV_CALL.Tests.dll -parallel none -noshadow 2>&1 | tee "$log" || rc=$?
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' "$log" |
  while read -r t e f s; do echo "$((t - f - s)) passed, $((f + e)) failed"; done
exit $rc
