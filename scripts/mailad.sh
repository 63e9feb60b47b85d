#!/bin/bash
# Starts (start) or stops (stop) the mail and directory servers for the mail and AD tests:
# an SMTP server on 127.0.0.1:25 (aiosmtpd; each message a file in /tmp/book-services/mail/new/)
# and a private OpenLDAP slapd on ldap://127.0.0.1:389/ loaded with scripts/ldap/people.ldif.
cd "$(dirname "$0")"
run=/tmp/book-services
stop() {
    for p in $run/smtp.pid $run/slapd.pid; do
        [ -f $p ] && pid=$(cat $p) && kill $pid 2>/dev/null && while kill -0 $pid 2>/dev/null; do sleep 0.1; done
        rm -f $p
    done
}
case "$1" in
start)
    stop
    service slapd stop > /dev/null 2>&1    # the system instance that installing slapd may start
    rm -rf $run/mail $run/ldap && mkdir -p $run/mail/new $run/mail/cur $run/mail/tmp $run/ldap
    /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox $run/mail > $run/smtp.log 2>&1 &
    echo $! > $run/smtp.pid
    slapadd -q -f ldap/slapd.conf -l ldap/people.ldif && slapd -f ldap/slapd.conf -h ldap://127.0.0.1:389/ || exit 1
    for i in $(seq 1 40); do
        ldapsearch -x -H ldap://127.0.0.1/ -b dc=example,dc=com -s base > /dev/null 2>&1 && (: > /dev/tcp/127.0.0.1/25) 2>/dev/null && exit 0
        sleep 0.25
    done
    exit 1
    ;;
stop) stop ;;
esac
