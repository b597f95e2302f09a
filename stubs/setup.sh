#!/bin/sh
# Installs Mono and MariaDB when missing, starts MariaDB and creates the database and user of the Oracle stand-in.
set -e
if ! command -v mono >/dev/null || ! command -v mariadb >/dev/null; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mariadb-server
fi
service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS dallatix;
	CREATE USER IF NOT EXISTS 'dallatix'@'localhost' IDENTIFIED BY 'dallatix';
	GRANT ALL ON dallatix.* TO 'dallatix'@'localhost';"
