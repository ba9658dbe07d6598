#!/usr/bin/python3
"""Stand-in for the SMTP server that FrmEposta sends through (port 587, STARTTLS, AUTH): Debian's
aiosmtpd, its Controller with the Mailbox handler, so each message lands in a Maildir. STARTTLS
uses the certificate that certificate.sh made for localhost and added to the system's and Mono's
trust; as Mono's SmtpClient offers only old TLS, the context allows TLS 1.0 up. The authenticator
accepts the login the program sends: it stands in for the mail provider's sign-in.

    /usr/bin/python3 smtp.py --maildir DIR [--port 587] [--certificate DIR]
"""
import argparse, signal, ssl
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

parser = argparse.ArgumentParser()
parser.add_argument("--maildir", required=True)
parser.add_argument("--port", type=int, default=587)
parser.add_argument("--certificate", default="/var/lib/galriro-smtp")
options = parser.parse_args()

context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers("DEFAULT@SECLEVEL=0")
context.load_cert_chain(options.certificate + "/localhost.crt", options.certificate + "/localhost.key")


def accept(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=True)


controller = Controller(Mailbox(options.maildir), hostname="localhost", port=options.port, tls_context=context,
                        require_starttls=True, authenticator=accept, auth_require_tls=True)
controller.start()
print("SMTP stand-in listening on localhost:%d" % options.port, flush=True)
signal.sigwait([signal.SIGTERM, signal.SIGINT])
controller.stop()
