#!/usr/bin/env bash
# Serves the directory that the directory claim server (166) reads: Debian's slapd, run as this user
# from a folder of its own on 127.0.0.1, with the schema beside this script (directory.schema) and
# the users of users.ldif, under DC=example,DC=com. Anyone may read it, as the claim server binds
# with no account.
#
#   slapd.sh start <folder> <port>   write the config and load the users into <folder>, start slapd
#                                    on 127.0.0.1:<port> and return once the port answers
#   slapd.sh stop <folder>           stop it
set -euo pipefail

command=${1:?usage: slapd.sh start|stop <folder> ...}
folder=$(mkdir -p "${2:?folder}" && cd "$2" && pwd)
here=$(cd "$(dirname "$0")" && pwd)

case "$command" in
start)
    port=${3:?port}
    rm -rf "$folder/data"
    mkdir -p "$folder/data"
    cat > "$folder/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include "$here/directory.schema"
pidfile "$folder/slapd.pid"
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "dc=example,dc=com"
directory "$folder/data"
access to * by * read
CONF
    /usr/sbin/slapadd -q -f "$folder/slapd.conf" -l "$here/users.ldif"
    /usr/sbin/slapd -f "$folder/slapd.conf" -h "ldap://127.0.0.1:$port/"
    for _ in $(seq 100); do
        if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
            exit 0
        fi
        sleep 0.1
    done
    echo "slapd.sh: slapd did not come up on 127.0.0.1:$port" >&2
    exit 1
    ;;
stop)
    if [ -f "$folder/slapd.pid" ]; then
        pid=$(cat "$folder/slapd.pid")
        kill "$pid" 2>/dev/null || true
        for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
        kill -9 "$pid" 2>/dev/null || true
        rm -f "$folder/slapd.pid"
    fi
    ;;
*)
    echo "usage: slapd.sh start|stop <folder> ..." >&2
    exit 2
    ;;
esac
