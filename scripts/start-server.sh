#!/usr/bin/env bash
# Starts Debian's MariaDB for tests and tries: on 127.0.0.1, port $MYSQLGLANCE_PORT (3317),
# data in $MYSQLGLANCE_DATADIR (outside the repo), with the performance_schema options the
# sampler needs. Initialises the data folder and the user glance/glance once; does nothing
# when the server already answers.
set -eu
port=${MYSQLGLANCE_PORT:-3317}
datadir=${MYSQLGLANCE_DATADIR:-/var/tmp/mysqlglance-mariadb}
sock=$datadir/mariadb.sock
owner=$(id -un); [ "$owner" = root ] && owner=mysql

if mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1; then
    echo "MariaDB already runs on port $port"; exit 0
fi
if [ ! -d "$datadir/mysql" ]; then
    mkdir -p "$datadir"; chown "$owner" "$datadir"
    mariadb-install-db --no-defaults --user="$owner" --datadir="$datadir" \
        --auth-root-authentication-method=normal >"$datadir/install.log" 2>&1
    fresh=1
fi
mariadbd --no-defaults --user="$owner" --datadir="$datadir" --socket="$sock" \
    --pid-file="$datadir/mariadb.pid" --log-error="$datadir/error.log" \
    --bind-address=127.0.0.1 --port="$port" \
    --performance_schema=ON \
    --performance-schema-consumer-events-statements-current=ON \
    --performance-schema-instrument='wait/%=ON' >/dev/null 2>&1 &
for _ in $(seq 60); do
    mariadb-admin --no-defaults --socket="$sock" -uroot ping >/dev/null 2>&1 && break
    sleep 1
done
if [ "${fresh:-0}" = 1 ]; then
    # MariaDB gives sys.innodb_lock_waits.locked_type (an ENUM of information_schema) a length of
    # 2 characters, which a DataTable loading 'RECORD' refuses; MySQL 8.0 has a varchar(32) there.
    lockview=$(mariadb --no-defaults --socket="$sock" -uroot -N -e "select view_definition
        from information_schema.views where table_schema='sys' and table_name='innodb_lock_waits'")
    lockview=${lockview//'`rl`.`lock_type` AS'/'cast(`rl`.`lock_type` as char(32)) AS'}
    mariadb --no-defaults --socket="$sock" -uroot -e \
        "create user 'glance'@'127.0.0.1' identified by 'glance';
         grant all on *.* to 'glance'@'127.0.0.1'; flush privileges;
         create or replace sql security invoker view sys.innodb_lock_waits as $lockview;"
fi
mariadb-admin --no-defaults --socket="$sock" -uroot ping
