#!/usr/bin/env bash
# Uruchamia Xvfb z openbox, MariaDB (baza kloss), FTP (pyftpdlib) i SMTP (aiosmtpd) na 127.0.0.1,
# potem polecenie z argumentów (z DISPLAY, MONO_IOMAP=all) i zatrzymuje serwery.
set -eu
ip link set lo up 2>/dev/null || true
T=$(mktemp -d /tmp/cv_call.XXXXXX)
trap 'kill $(jobs -p) 2>/dev/null; wait 2>/dev/null' EXIT
mkdir -p "$T/db" "$T/ftp/main_fol/files"
# Xvfb na wolnym numerze ekranu (zapisuje go, gdy jest gotowy), potem menedżer okien: bez niego
# okna nie są aktywowane (Form.Activated)
Xvfb -displayfd 3 -nolisten tcp 3>"$T/ekran" >/dev/null 2>&1 &
for i in $(seq 60); do [ -s "$T/ekran" ] && break; sleep 1; done
export DISPLAY=:$(cat "$T/ekran")
openbox --startup "touch $T/wm" >/dev/null 2>&1 &
mariadb-install-db --datadir="$T/db" --user=root --auth-root-authentication-method=normal >/dev/null 2>&1
mariadbd --datadir="$T/db" --socket="$T/my.sock" --pid-file="$T/my.pid" --bind-address=127.0.0.1 --port=3306 --user=root >"$T/db.log" 2>&1 &
/usr/bin/python3 .ci/ftp_serwer.py 127.0.0.1 21 stirlitz szpion "$T/ftp" >"$T/ftp.log" 2>&1 &
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$T/mail" >"$T/smtp.log" 2>&1 &
for i in $(seq 60); do [ -e "$T/wm" ] && [ -S "$T/my.sock" ] && nc -z 127.0.0.1 21 && nc -z 127.0.0.1 2525 && break; sleep 1; done
mariadb -S "$T/my.sock" -u root <<SQL
CREATE DATABASE kloss;
CREATE USER 'stirlitz'@'localhost' IDENTIFIED BY 'szpion';
GRANT ALL ON kloss.* TO 'stirlitz'@'localhost';
SQL
mariadb -S "$T/my.sock" -u root kloss < src/CV_CALL/SFK_oddzialy.sql
export MONO_IOMAP=all CV_FTP_DIR="$T/ftp" CV_MAILDIR="$T/mail"
"$@"
