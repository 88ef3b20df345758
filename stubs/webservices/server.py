#!/usr/bin/env python3
"""Stand-in for the vendor's customer web services (bug report, ticket/FSO report, client
messages, customer data, current release), on http://127.0.0.1:8089/zennelia/.

Speaks the protocol of Zennelia.Webservice.Controller (016): XML bodies (.NET XmlSerializer),
plain-text answers. It stores every report it receives under received/ and answers from data/.
The SEMA licence question is always answered "not allowed".
Extra for the tests: GET last/<kind> returns the last stored body of that kind.
"""
import os, sys, time, xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

HERE = os.path.dirname(os.path.abspath(__file__))
RECEIVED = os.path.join(HERE, "received")
DATA = os.path.join(HERE, "data")
PREFIX = "/zennelia/"
STORED = ("bugreport", "fsoreport", "customerinfo")
last = {}


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, text, ctype="text/plain; charset=utf-8"):
        body = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def route(self):
        url = urlparse(self.path)
        if not url.path.startswith(PREFIX):
            return None, {}
        return url.path[len(PREFIX):], parse_qs(url.query)

    def do_GET(self):
        name, query = self.route()
        if name == "ping":
            self.answer(200, "ok")
        elif name == "clientmessages":
            english = query.get("english", ["false"])[0].lower() == "true"
            root = ET.parse(os.path.join(DATA, "messages.xml")).getroot()
            for m in list(root):
                if (m.get("english") == "true") != english:
                    root.remove(m)
                m.attrib.clear()
            self.answer(200, ET.tostring(root, encoding="unicode"), "text/xml; charset=utf-8")
        elif name == "currentrelease":
            with open(os.path.join(DATA, "currentrelease.txt"), encoding="utf-8") as f:
                self.answer(200, f.read().strip())
        elif name == "maysemalicence":
            self.answer(200, "<SemaLicenceAnswer><Allowed>false</Allowed><ZenneliaKnr>0</ZenneliaKnr></SemaLicenceAnswer>",
                        "text/xml; charset=utf-8")
        elif name and name.startswith("last/") and name[5:] in last:
            self.answer(200, last[name[5:]].decode("utf-8"), "text/xml; charset=utf-8")
        else:
            self.answer(404, "not found")

    def do_POST(self):
        name, _ = self.route()
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if name not in STORED:
            return self.answer(404, "not found")
        try:
            ET.fromstring(body)
        except ET.ParseError:
            return self.answer(400, "false")
        os.makedirs(RECEIVED, exist_ok=True)
        with open(os.path.join(RECEIVED, "%s-%d.xml" % (name, time.time_ns())), "wb") as f:
            f.write(body)
        last[name] = body
        self.answer(200, "true")

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.log_date_time_string(), fmt % args))


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", 8089), Handler).serve_forever()
