#!/usr/bin/env bash
# Stand-in for the SQL Server databases: starts the installed PostgreSQL 15 cluster, makes the
# login role and the workflow and payroll databases anew, and loads the schema files.
set -euo pipefail
export PGOPTIONS=--client-min-messages=warning
top=$(cd "$(dirname "$0")/.." && pwd)
role=${WF_DB_USER:-workflow}
password=${WF_DB_PASSWORD:-workflow}
as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; }

pg_ctlcluster 15 main start 2>/dev/null || true
until pg_isready -q -h localhost; do sleep 1; done

as_postgres -c "DO \$\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = '$role') THEN CREATE ROLE $role LOGIN; END IF; END \$\$;" \
    -c "ALTER ROLE $role PASSWORD '$password'"
for db in workflow payroll; do
    as_postgres -c "DROP DATABASE IF EXISTS $db WITH (FORCE)" -c "CREATE DATABASE $db OWNER $role"
done

load() { PGPASSWORD=$password psql -v ON_ERROR_STOP=1 -q -h localhost -U "$role" -d "$1" -f "$2"; }
load workflow "$top/DAL.Workflow.Repositories/sql/workflow.sql"
load workflow "$top/BLL.Workflow.AppServices.AdministrativeRequests/sql/workflow.sql"
load payroll "$top/DAL.Workflow.Repositories/sql/payroll.sql"
echo "workflow and payroll databases ready on localhost for role $role"
