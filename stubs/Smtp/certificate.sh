#!/usr/bin/env bash
# Makes the SMTP stand-in's self-signed certificate for localhost (once) and adds it to the
# system's trust (update-ca-certificates) and Mono's (cert-sync), so the program's SmtpClient
# accepts it after STARTTLS. Needs root.
set -eu
folder=/var/lib/galriro-smtp
if [ ! -f "$folder/localhost.crt" ]; then
    mkdir -p "$folder"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
        -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
        -keyout "$folder/localhost.key" -out "$folder/localhost.crt" 2>/dev/null
fi
if ! cmp -s "$folder/localhost.crt" /usr/local/share/ca-certificates/galriro-smtp-localhost.crt; then
    cp "$folder/localhost.crt" /usr/local/share/ca-certificates/galriro-smtp-localhost.crt
    update-ca-certificates >/dev/null
    cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null
fi
