#!/usr/bin/env bash
# Installs what the editor needs and starts the local servers its tests and tries use.
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y mono-complete xvfb xauth libgdiplus gcc mariadb-server unixodbc odbc-mariadb

# MariaDB on this machine only, with a test database and user.
mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
if ! mysqladmin --protocol=socket ping >/dev/null 2>&1; then
  (mysqld_safe --bind-address=127.0.0.1 --port=3306 >/dev/null 2>&1 &)
  for i in $(seq 1 30); do mysqladmin --protocol=socket ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql --protocol=socket -e "CREATE DATABASE IF NOT EXISTS dataslave_test; CREATE USER IF NOT EXISTS 'dataslave'@'127.0.0.1' IDENTIFIED BY 'dataslave'; GRANT ALL ON *.* TO 'dataslave'@'127.0.0.1'; FLUSH PRIVILEGES;"

# The MS Access and MS Excel stand-in programs, registered in Mono's registry for the launchers.
dotnet build stubs/Stubs.csproj >/dev/null
mono stubs/bin/Debug/net48/Stubs.exe office-register
