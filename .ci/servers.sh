#!/usr/bin/env bash
# Installs (if missing) and starts PostgreSQL 15 and MariaDB on loopback, with test logins.
set -eu
export DEBIAN_FRONTEND=noninteractive
if ! command -v pg_ctlcluster >/dev/null || ! command -v mariadbd >/dev/null; then
  apt-get update -qq
  apt-get install -y -qq postgresql mariadb-server >/dev/null
fi
pg_ctlcluster 15 main start 2>/dev/null || true
for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
su postgres -c "psql -qc \"DO \\\$\\\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname='garvoria') THEN CREATE ROLE garvoria LOGIN SUPERUSER PASSWORD 'garvoria'; END IF; END\\\$\\\$\""
if ! mariadb -e 'select 1' >/dev/null 2>&1; then
  (mariadbd-safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mariadb -e 'select 1' >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE USER IF NOT EXISTS 'garvoria'@'127.0.0.1' IDENTIFIED BY 'garvoria'; GRANT ALL ON *.* TO 'garvoria'@'127.0.0.1' WITH GRANT OPTION; CREATE USER IF NOT EXISTS 'garvoria'@'localhost' IDENTIFIED BY 'garvoria'; GRANT ALL ON *.* TO 'garvoria'@'localhost' WITH GRANT OPTION;"
