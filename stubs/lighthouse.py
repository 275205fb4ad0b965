#!/usr/bin/env python3
"""Stand-in for the product's update-notice server (the "lighthouse" of App.config).

Serves GET /light_6.php on 127.0.0.1 with the body "<stamp>#<text>": the notice's stamp in
milliseconds since 1970 UTC, then the text brariNo shows as the update light's tooltip.
Each request is printed.

    python3 stubs/lighthouse.py [--port 8514] [--stamp MS] [--text TEXT]

The stamp defaults to one day after this server starts.
"""
import argparse
import time
from http.server import BaseHTTPRequestHandler, HTTPServer

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=8514)
parser.add_argument("--stamp", type=int, default=int(time.time() * 1000) + 24 * 3600 * 1000)
parser.add_argument("--text", default="A new version is available.")
args = parser.parse_args()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        print("GET %s from %s" % (self.path, self.client_address[0]), flush=True)
        if self.path.split("?")[0] != "/light_6.php":
            self.send_error(404)
            return
        body = ("%d#%s" % (args.stamp, args.text)).encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


HTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
