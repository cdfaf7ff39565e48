#!/usr/bin/python3
"""Stand-in for the update, firmware and licence server (updates.vendor.example, updates.example,
firmware.example), which cannot be reached from here.

It serves the folder stubs/files/www over HTTP on 127.0.0.1:80 (any host name) and the folder
stubs/files over FTP on 127.0.0.1:21 for directory lists, with any user name and password
(pyftpdlib does the FTP work). As the licence server it always refuses the licence lists with 403.
Run it with Debian's /usr/bin/python3, where python3-pyftpdlib is.
"""
import argparse
import http.server
import os
import threading
import urllib.parse

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

FILES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "files")
WWW = os.path.join(FILES, "www")
REFUSED = {"/HCD-Lite/HCD-Lite_SN.txt", "/updata/Reference Manager.d", "/FenlaviaHCD/Pretest_SN.txt"}


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=WWW, **kwargs)

    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
        if path in REFUSED:
            self.send_error(403, "Licence refused")
            return
        super().do_GET()


class AnyUser(DummyAuthorizer):
    """Every user name and password logs in, read-only, at stubs/files."""

    def validate_authentication(self, username, password, handler):
        pass

    def get_home_dir(self, username):
        return FILES

    def has_user(self, username):
        return True

    def has_perm(self, username, perm, path=None):
        return perm in "elr"

    def get_perms(self, username):
        return "elr"

    def get_msg_login(self, username):
        return "Welcome."

    def get_msg_quit(self, username):
        return "Goodbye."


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--http-port", type=int, default=80)
    parser.add_argument("--ftp-port", type=int, default=21)
    args = parser.parse_args()

    httpd = http.server.ThreadingHTTPServer((args.host, args.http_port), Handler)
    threading.Thread(target=httpd.serve_forever, daemon=True).start()

    handler = FTPHandler
    handler.authorizer = AnyUser()
    handler.passive_ports = range(50000, 50100)
    ftpd = FTPServer((args.host, args.ftp_port), handler)
    print("server: HTTP %s:%d, FTP %s:%d" % (args.host, args.http_port, args.host, args.ftp_port), flush=True)
    ftpd.serve_forever()


if __name__ == "__main__":
    main()
