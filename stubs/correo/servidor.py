# Stand-in for the mail servers the code names (mail.correo.example, mail.sender.example, ...): Debian's
# aiosmtpd on 127.0.0.1:587, writing every message to a Maildir. As a submission server it takes mail
# only after STARTTLS and AUTH; any user and password are accepted. TLS 1.0 stays allowed because
# Mono's SmtpClient negotiates nothing newer.
# usage: servidor.py MAILDIR CERTIFICADO LLAVE
import ssl, sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

maildir, certificado, llave = sys.argv[1:4]
tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
tls.minimum_version = ssl.TLSVersion.TLSv1
tls.set_ciphers("DEFAULT:@SECLEVEL=0")
tls.load_cert_chain(certificado, llave)
Controller(Mailbox(maildir), hostname="127.0.0.1", port=587, tls_context=tls, require_starttls=False, auth_required=True,
           authenticator=lambda *datos: AuthResult(success=True)).start()
while True:
    time.sleep(3600)
