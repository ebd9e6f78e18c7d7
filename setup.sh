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

# ODBC: a system DSN "dataslave_test" for the local MariaDB through its ODBC driver (odbc-mariadb), loaded through
# stubs/Odbc/maodbc-fix.c, in unixODBC's odbc.ini and, for the ODBC wizards' DSN lists, in Mono's registry.
driver=$(dpkg -L odbc-mariadb | grep '/libmaodbc\.so$')
mkdir -p /usr/local/lib/odbc
gcc -shared -fPIC -O2 -o /usr/local/lib/odbc/libmaodbc-fix.so stubs/Odbc/maodbc-fix.c -Wl,--no-as-needed,-rpath,"$(dirname "$driver")" "$driver" -ldl
odbcinst -i -s -l -r <<INI
[dataslave_test]
Description=DataSlave test database on the local MariaDB
Driver=/usr/local/lib/odbc/libmaodbc-fix.so
Server=127.0.0.1
Port=3306
Database=dataslave_test
INI
csharp -e 'Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\ODBC\ODBC.INI\ODBC Data Sources").SetValue("dataslave_test", "MariaDB Unicode");'
