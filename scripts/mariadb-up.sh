#!/usr/bin/env bash
# 在本机 127.0.0.1 上启动 MariaDB，建库、建用户并载入远程数据库结构（MediInfoSysDal/mysql_schema.sql）。
# 程序与测试用环境变量 VANALYSIS_MYSQL 指向这里（见 README）。
set -euo pipefail
cd "$(dirname "$0")/.."
DB=${VANALYSIS_DB_NAME:-sample_db}
DBUSER=${VANALYSIS_DB_USER:-app_user}
DBPWD=${VANALYSIS_DB_PWD:-vanalysis}

if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

# Windows 上的 MySQL 表名不区分大小写，代码里写作 t_CheckResult 与 t_checkresult
cat > /etc/mysql/mariadb.conf.d/99-vanalysis.cnf <<CNF
[mysqld]
lower_case_table_names=1
bind-address=127.0.0.1
port=3306
CNF

# 安装时已启动的服务还没有上面的设置：先停下
if mariadb-admin ping >/dev/null 2>&1 && [ "$(mariadb -N -e 'select @@lower_case_table_names')" != 1 ]; then
  mariadb-admin shutdown
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mariadbd-safe >/dev/null 2>&1 &)
  for i in $(seq 1 60); do
    mariadb-admin ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb-admin ping >/dev/null

mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`$DB\` DEFAULT CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$DBUSER'@'localhost' IDENTIFIED BY '$DBPWD';
CREATE USER IF NOT EXISTS '$DBUSER'@'127.0.0.1' IDENTIFIED BY '$DBPWD';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO '$DBUSER'@'localhost';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO '$DBUSER'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
mariadb "$DB" < MediInfoSysDal/mysql_schema.sql
# 较早建好的库：补上 testresults.orderid
mariadb "$DB" -e 'ALTER TABLE testresults ADD COLUMN IF NOT EXISTS `orderid` INT AS (`idorder`) VIRTUAL'
echo "MariaDB ready: server=127.0.0.1;database=$DB;uid=$DBUSER"
