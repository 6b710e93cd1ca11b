#!/usr/bin/env bash
# Sets up the real WordPress (Debian's package) the app reads: MariaDB, `php -S` on 127.0.0.1:$WP_PORT and two sites
# filled from data.json. Idempotent: a second run starts what is not running and keeps what the first run made.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${WP_PORT:-8089}"
hosts=(content-host.example sa-content-host.example)
state=/var/lib/wordpress/standin
pkgs=(wordpress mariadb-server php-cli php-mysql php-gd)

if [ "$(dpkg-query -W -f='${db:Status-Abbrev}\n' "${pkgs[@]}" 2>/dev/null | grep -c '^ii')" != "${#pkgs[@]}" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get install -y -qq --no-install-recommends "${pkgs[@]}" >/dev/null 2>&1 ||
    { apt-get update -qq && apt-get install -y -qq --no-install-recommends "${pkgs[@]}" >/dev/null; }
fi
mkdir -p "$state"
# The sites' names resolve to this machine (the app pings the site's host before reporting an empty feed).
for host in "${hosts[@]}"; do grep -qE "^127\.0\.0\.1[[:space:]]+$host\$" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts; done

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  setsid mysqld_safe >"$state/mysqld.log" 2>&1 < /dev/null &
  for _ in $(seq 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
  mariadb-admin ping --silent >/dev/null
fi

pw_file="$state/db-password"
[ -s "$pw_file" ] || php -r 'echo bin2hex(random_bytes(12));' > "$pw_file"
pw="$(cat "$pw_file")"
mariadb -e "CREATE USER IF NOT EXISTS 'wpstandin'@'localhost' IDENTIFIED BY '$pw'; ALTER USER 'wpstandin'@'localhost' IDENTIFIED BY '$pw';"
for host in "${hosts[@]}"; do
  db="wp_${host//[.-]/_}"
  mariadb -e "CREATE DATABASE IF NOT EXISTS $db CHARACTER SET utf8mb4; GRANT ALL ON $db.* TO 'wpstandin'@'localhost';"
  cat > "/etc/wordpress/config-$host.php" <<PHP
<?php
// Site $host of the stand-in web (written by stubs/Web/wordpress/setup.sh).
define('DB_NAME', '$db');
define('DB_USER', 'wpstandin');
define('DB_PASSWORD', '$pw');
define('DB_HOST', 'localhost');
define('DB_CHARSET', 'utf8mb4');
define('WP_HOME', 'https://$host');
define('WP_SITEURL', 'https://$host');
define('DISABLE_WP_CRON', true);
define('WP_HTTP_BLOCK_EXTERNAL', true);
define('AUTOMATIC_UPDATER_DISABLED', true);
if ((\$_SERVER['HTTP_X_FORWARDED_PROTO'] ?? '') === 'https') \$_SERVER['HTTPS'] = 'on';
PHP
  chmod 640 "/etc/wordpress/config-$host.php"
done
mkdir -p /var/lib/wordpress/wp-content/mu-plugins
cp "$here/standin-sizes.php" /var/lib/wordpress/wp-content/mu-plugins/
cp "$here/router.php" "$state/router.php"

if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
  PHP_CLI_SERVER_WORKERS=4 setsid php -S "127.0.0.1:$port" -t /usr/share/wordpress "$state/router.php" \
    >"$state/php.log" 2>&1 < /dev/null &
  for _ in $(seq 30); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.5; done
fi

for host in "${hosts[@]}"; do
  php "$here/install.php" "$here/data.json" "$host" install
  php "$here/install.php" "$here/data.json" "$host" fill
done
echo "WordPress: http://127.0.0.1:$port (hosts: ${hosts[*]})"
