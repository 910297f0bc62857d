#!/usr/bin/env python3
# Stand-in for the licence service: a small HTTP server on 127.0.0.1 that refuses every request
# with 404. Usage: licence_service.py [port]; with no port, or 0, a free one is taken. Prints the
# port it listens on, then serves until it is stopped.
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def refuse(self):
        self.send_response(404)
        self.send_header("Content-Length", "0")
        self.end_headers()

    do_GET = do_POST = do_PUT = do_DELETE = do_PATCH = do_HEAD = refuse


server = HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Refuse)
print(server.server_address[1], flush=True)
server.serve_forever()
