#!/bin/sh
# Starts PostgreSQL and creates the role and the database "lanrotec" when missing.
set -e
command -v pg_ctlcluster >/dev/null 2>&1 || {
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
}
ver=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$ver main" || pg_createcluster "$ver" main >/dev/null
pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start
for i in 1 2 3 4 5 6 7 8 9 10; do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='lanrotec'\"" | grep -q 1 ||
  su postgres -c "psql -qc \"CREATE ROLE lanrotec LOGIN PASSWORD 'lanrotec'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='lanrotec'\"" | grep -q 1 ||
  su postgres -c "createdb -O lanrotec lanrotec"
