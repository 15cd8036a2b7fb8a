#!/usr/bin/env python3
# Stand-in for the SMTP server the code names (smtp.gmail.com): a local catcher, not a mail server.
"""Local SMTP catcher for runs and tests: accepts every message (STARTTLS and AUTH included)
and writes each one to <folder>/<n>.eml instead of delivering it.
Usage: smtp-catcher.py <host> <port> <cert.pem> <key.pem> <folder>"""
import os, socketserver, ssl, sys, threading

host, port, cert, key, folder = sys.argv[1], int(sys.argv[2]), sys.argv[3], sys.argv[4], sys.argv[5]
os.makedirs(folder, exist_ok=True)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
# Mono's SmtpClient offers TLS 1.0 only.
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers("DEFAULT:@SECLEVEL=0")
lock = threading.Lock()


def save(envelope, data):
    with lock:
        n = len([f for f in os.listdir(folder) if f.endswith(".eml")]) + 1
        with open(os.path.join(folder, "%d.eml" % n), "wb") as f:
            f.write(envelope + data)


class Session(socketserver.StreamRequestHandler):
    def send(self, line):
        self.wfile.write(line.encode() + b"\r\n")
        self.wfile.flush()

    def handle(self):
        self.send("220 localhost LANLENOR SMTP catcher")
        sender, recipients = "", []
        while True:
            line = self.rfile.readline()
            if not line:
                return
            verb = line.decode("utf-8", "replace").strip().split(" ")[0].upper()
            if verb in ("EHLO", "HELO"):
                self.wfile.write(b"250-localhost\r\n250-AUTH PLAIN LOGIN\r\n")
                self.send("250 STARTTLS" if not isinstance(self.connection, ssl.SSLSocket) else "250 8BITMIME")
            elif verb == "STARTTLS":
                self.send("220 ready")
                self.connection = context.wrap_socket(self.connection, server_side=True)
                self.rfile = self.connection.makefile("rb")
                self.wfile = self.connection.makefile("wb")
            elif verb == "AUTH":
                parts = line.split()
                if len(parts) > 1 and parts[1].upper() == b"LOGIN":
                    if len(parts) == 2:
                        self.send("334 VXNlcm5hbWU6")
                        self.rfile.readline()
                    self.send("334 UGFzc3dvcmQ6")
                    self.rfile.readline()
                elif len(parts) == 2:
                    self.send("334 ")
                    self.rfile.readline()
                self.send("235 authenticated")
            elif verb == "MAIL":
                sender, recipients = line.decode("utf-8", "replace").strip(), []
                self.send("250 ok")
            elif verb == "RCPT":
                recipients.append(line.decode("utf-8", "replace").strip())
                self.send("250 ok")
            elif verb == "DATA":
                self.send("354 end with <CRLF>.<CRLF>")
                data = b""
                while True:
                    chunk = self.rfile.readline()
                    if not chunk or chunk in (b".\r\n", b".\n"):
                        break
                    data += chunk[1:] if chunk.startswith(b"..") else chunk
                envelope = ("X-Envelope: %s %s\r\n" % (sender, " ".join(recipients))).encode()
                save(envelope, data)
                self.send("250 queued")
            elif verb == "QUIT":
                self.send("221 bye")
                return
            else:
                self.send("250 ok")


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


Server((host, port), Session).serve_forever()
