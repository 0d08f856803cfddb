#!/usr/bin/env python3
# Stand-in for the vendor's download servers (www.vendor.example, downloads.vendor.example) that the
# setup program (006) downloads prerequisites from. Started as a proxy on 127.0.0.1 and named in the
# http_proxy setting, it receives each request with the full address the code names and answers it
# from a folder: http://<host>/<path> is served from <folder>/<path>. HEAD and GET only.
# Usage: python3 serve.py FOLDER [PORT]   (default port 8765)
import http.server
import sys
import urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        return super().translate_path(urllib.parse.urlsplit(path).path)


folder = sys.argv[1]
port = int(sys.argv[2]) if len(sys.argv) > 2 else 8765
handler = lambda *args, **kwargs: Handler(*args, directory=folder, **kwargs)
http.server.ThreadingHTTPServer(("127.0.0.1", port), handler).serve_forever()
