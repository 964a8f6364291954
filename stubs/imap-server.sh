#!/bin/bash
# Stand-in for the mail service's IMAP host: Debian's dovecot-imapd on 127.0.0.1 with implicit TLS,
# a private config, a self-signed certificate for "localhost" trusted by Mono, one passwd-file test user
# and a maildir seeded with a few messages in INBOX and a subfolder "Work".
# Usage: stubs/imap-server.sh start|stop   (env: IMAP_DIR, IMAP_PORT, IMAP_USER, IMAP_PASS, IMAP_SEED_COUNT,
#   IMAP_SEED_EXTRA=1 adds one unread INBOX message with a non-ASCII subject and a text attachment)
set -e
D=${IMAP_DIR:-/tmp/mailbackup-imap}; PORT=${IMAP_PORT:-10993}
U=${IMAP_USER:-tester@hotmail.com}; P=${IMAP_PASS:-secret}; N=${IMAP_SEED_COUNT:-3}
stop() { MP=$(cat "$D/run/master.pid" 2>/dev/null || true); [ -n "$MP" ] && kill "$MP" 2>/dev/null && for i in $(seq 1 50); do kill -0 "$MP" 2>/dev/null || break; sleep 0.2; done; sleep 1; }
msg() { # folder-dir name subject body
  printf 'From: Sender <sender@example.com>\r\nTo: %s\r\nSubject: %s\r\nDate: %s\r\nMessage-ID: <%s@example.com>\r\n\r\n%s\r\n' \
    "$U" "$3" "$(date -R -d "$5")" "$2" "$4" > "$1/cur/$2:2,S"; }
case "$1" in
stop) stop; exit 0;;
start) ;;
*) echo "usage: $0 start|stop"; exit 2;;
esac
command -v dovecot >/dev/null || { apt-get install -y --no-install-recommends dovecot-imapd openssl ca-certificates ca-certificates-mono >/dev/null; }
stop; rm -rf "$D"; mkdir -p "$D/run" "$D/state" "$D/mail"
id vmail >/dev/null 2>&1 || useradd --system --no-create-home vmail
if [ ! -f /usr/local/share/ca-certificates/mailbackup-imap.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost,IP:127.0.0.1 -keyout /usr/local/share/mailbackup-imap.key \
    -out /usr/local/share/ca-certificates/mailbackup-imap.crt 2>/dev/null
  update-ca-certificates >/dev/null 2>&1
fi
echo "$U:{PLAIN}$P" > "$D/users"; chown root:dovecot "$D/users"; chmod 640 "$D/users"
M="$D/mail/$U"; mkdir -p "$M/cur" "$M/new" "$M/tmp" "$M/.Work/cur" "$M/.Work/new" "$M/.Work/tmp"; touch "$M/.Work/maildirfolder"
for i in $(seq 1 "$N"); do msg "$M" "$(printf 'inbox%04d' "$i")" "Inbox message $i" "Body of inbox message $i." "2024-01-$(( (i % 28) + 1 )) 10:00"; done
[ -n "$IMAP_SEED_EXTRA" ] && printf 'From: Sender <sender@example.com>\r\nTo: %s\r\nSubject: =?UTF-8?B?R3LDvMOfZSBhdXMgS8O2bG4=?=\r\nDate: %s\r\nMessage-ID: <extra0001@example.com>\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary="b1"\r\n\r\n--b1\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nBody with attachment.\r\n--b1\r\nContent-Type: text/plain; name="note.txt"\r\nContent-Disposition: attachment; filename="note.txt"\r\nContent-Transfer-Encoding: base64\r\n\r\nQXR0YWNoZWQgbm90ZSB0ZXh0Lgo=\r\n--b1--\r\n' "$U" "$(date -R -d '2024-01-15 12:00')" > "$M/cur/inbox9999:2,"
msg "$M/.Work" work0001 "Work message" "Body of work message." "2024-02-01 10:00"
chown -R vmail:vmail "$D/mail"
cat > "$D/dovecot.conf" <<CONF
base_dir = $D/run
state_dir = $D/state
log_path = $D/dovecot.log
protocols = imap
listen = 127.0.0.1
ssl = required
ssl_cert = </usr/local/share/ca-certificates/mailbackup-imap.crt
ssl_key = </usr/local/share/mailbackup-imap.key
auth_mechanisms = plain login
passdb {
  driver = passwd-file
  args = scheme=PLAIN $D/users
}
userdb {
  driver = static
  args = uid=vmail gid=vmail home=$D/mail/%u
}
first_valid_uid = 100
mail_location = maildir:$D/mail/%u
namespace inbox {
  inbox = yes
  separator = /
}
service imap-login {
  inet_listener imap {
    port = 0
  }
  inet_listener imaps {
    port = $PORT
    ssl = yes
  }
}
CONF
dovecot -c "$D/dovecot.conf" </dev/null >/dev/null 2>&1
for i in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.2; done
echo "IMAP stand-in on localhost:$PORT, user $U"
