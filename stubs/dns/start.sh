#!/bin/sh
# Starts the DNS stand-in (dnsmasq with the test zones of dnsmasq.conf) on 127.0.0.1:53, for the
# console's DNS tests and tries. Needs root (port 53) and Debian's dnsmasq-base. Stop it with
#   kill $(cat /tmp/talritia-dnsmasq.pid)
set -e
PID=/tmp/talritia-dnsmasq.pid
if [ -f "$PID" ] && kill -0 "$(cat "$PID")" 2>/dev/null; then
    exit 0
fi
exec dnsmasq --conf-file="$(dirname "$0")/dnsmasq.conf" --pid-file="$PID" --user=root
