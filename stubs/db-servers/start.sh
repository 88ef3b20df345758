#!/usr/bin/env bash
# Starts the Debian database servers the database tests use (not stand-ins: Debian's own
# mariadb-server and firebird3.0-server, installed by .ci/run) on 127.0.0.1, and gives each the
# test user zennelia / zennelia. Idempotent: a server that already answers is left running.
set -u
if command -v mysqladmin >/dev/null; then
  if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || /etc/init.d/mariadb start >/dev/null 2>&1
    for _ in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 0.5; done
  fi
  mysql -u root <<'SQL'
CREATE USER IF NOT EXISTS 'zennelia'@'localhost' IDENTIFIED BY 'zennelia';
CREATE USER IF NOT EXISTS 'zennelia'@'127.0.0.1' IDENTIFIED BY 'zennelia';
GRANT ALL PRIVILEGES ON *.* TO 'zennelia'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO 'zennelia'@'127.0.0.1';
SQL
fi
if [ -x /etc/init.d/firebird3.0 ]; then
  fb_up() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
  if ! fb_up; then
    service firebird3.0 start >/dev/null 2>&1 || /etc/init.d/firebird3.0 start >/dev/null 2>&1
    for _ in $(seq 60); do fb_up && break; sleep 0.5; done
  fi
  # User management needs a database connection: a scratch one, dropped again. The mapping gives
  # the user the admin role, which Firebird 3 asks of whoever creates a database.
  . /etc/firebird/3.0/SYSDBA.password
  scratch=/tmp/zennelia-fb-setup-$$.fdb
  isql-fb -q >/dev/null <<SQL
CREATE DATABASE '127.0.0.1:$scratch' USER '$ISC_USER' PASSWORD '$ISC_PASSWORD';
CREATE OR ALTER USER zennelia PASSWORD 'zennelia';
CREATE OR ALTER GLOBAL MAPPING zennelia_admin USING PLUGIN Srp FROM USER zennelia TO ROLE RDB\$ADMIN;
COMMIT;
DROP DATABASE;
SQL
fi
exit 0
