#!/usr/bin/env bash
# Installs MariaDB from Debian if missing, starts it, and (re)creates the app database (ewarehouse)
# from src/eWarehouse.Data/Sql/*.sql and the ERP stand-in database (erp) from stubs/erp/*.sql.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mysqld_safe >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    if [ ! -d /var/lib/mysql/mysql ]; then
        mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
    fi
    (mysqld_safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do
        mariadb-admin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi
mariadb-admin ping --silent

mariadb <<'SQL'
DROP DATABASE IF EXISTS ewarehouse;
DROP DATABASE IF EXISTS erp;
CREATE DATABASE ewarehouse CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE DATABASE erp CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'ewarehouse'@'localhost' IDENTIFIED BY 'ewarehouse';
CREATE USER IF NOT EXISTS 'ewarehouse'@'127.0.0.1' IDENTIFIED BY 'ewarehouse';
GRANT ALL PRIVILEGES ON ewarehouse.* TO 'ewarehouse'@'localhost', 'ewarehouse'@'127.0.0.1';
GRANT ALL PRIVILEGES ON erp.* TO 'ewarehouse'@'localhost', 'ewarehouse'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL

for f in src/eWarehouse.Data/Sql/*.sql; do [ -e "$f" ] && mariadb ewarehouse < "$f"; done
for f in stubs/erp/*.sql; do [ -e "$f" ] && mariadb erp < "$f"; done
echo "MariaDB is up: databases ewarehouse and erp loaded."
