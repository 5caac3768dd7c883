#!/usr/bin/env bash
# Installs what the module needs to build and run here (Mono, PostgreSQL), starts PostgreSQL, creates the role and
# database named by the host's default settings, and loads schema.sql and the schema-*.sql files. Running it again does no harm.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

if ! command -v mono >/dev/null || ! command -v pg_ctlcluster >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete postgresql
fi

version=$(ls /etc/postgresql | sort -n | tail -n 1)
if ! pg_lsclusters -h | grep -q "^$version main"; then
  pg_createcluster "$version" main
fi
pg_ctlcluster "$version" main start 2>/dev/null || true
until pg_isready -h 127.0.0.1 -q; do sleep 1; done

as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; }
as_postgres -tc "SELECT 1 FROM pg_roles WHERE rolname = 'fkdocs'" | grep -q 1 \
  || as_postgres -c "CREATE ROLE fkdocs LOGIN PASSWORD 'fkdocs'"
as_postgres -tc "SELECT 1 FROM pg_database WHERE datname = 'fkdocs'" | grep -q 1 \
  || as_postgres -c "CREATE DATABASE fkdocs OWNER fkdocs"
for file in "$here/schema.sql" "$here"/schema-*.sql; do
  if [ -f "$file" ]; then PGPASSWORD=fkdocs psql -h 127.0.0.1 -U fkdocs -d fkdocs -v ON_ERROR_STOP=1 -q -f "$file"; fi
done
