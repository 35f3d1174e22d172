"""Shared part of the stand-in cloud servers in stubs/: a plain OAuth 2 stand-in (authorize
redirects to the callback with a fresh code, or for the out-of-band callback back to itself with
#code=; token swaps a code or refresh token for a fresh access token after checking the client id
and secret), bearer checks, the routing of sign-in and API requests, the chunks of an upload
session, and the start-up that binds 127.0.0.1 on a free port, prints the port
and serves until killed. Not a real provider."""
import http.server, json, re, secrets, sys, tempfile, threading, urllib.parse


class OAuthHandler(http.server.BaseHTTPRequestHandler):
    client_id = "client-id"
    client_secret = "client-secret"
    codes, refresh, tokens = set(), set(), set()
    root = None

    def log_message(self, *args):
        pass

    def body(self):
        n = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(n) if n else b""

    def send(self, code, data=b"", ctype="application/json", headers=None):
        if isinstance(data, (dict, list)):
            data = json.dumps(data).encode()
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        for k, v in (headers or {}).items():
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(data)

    def params(self, raw=b""):
        q = urllib.parse.urlparse(self.path).query
        p = dict(urllib.parse.parse_qsl(q))
        if raw and "json" not in (self.headers.get("Content-Type") or ""):
            p.update(urllib.parse.parse_qsl(raw.decode()))
        return p

    def authorize(self):
        p = self.params()
        code = secrets.token_hex(8)
        self.codes.add(code)
        sep = "&" if "?" in p["redirect_uri"] else "?"
        loc = p["redirect_uri"] + sep + urllib.parse.urlencode({"code": code, "state": p.get("state", "")})
        if p["redirect_uri"] == "urn:ietf:wg:oauth:2.0:oob":
            loc = urllib.parse.urlparse(self.path).path + "#code=" + code
        self.send(302, b"", headers={"Location": loc})

    def token(self, raw):
        p = self.params(raw)
        if p.get("client_id") != self.client_id or p.get("client_secret") != self.client_secret:
            return self.send(401, {"error": "invalid_client"})
        grant = p.get("grant_type")
        if grant == "authorization_code" and p.get("code") in self.codes:
            self.codes.discard(p["code"])
        elif grant == "refresh_token" and p.get("refresh_token") in self.refresh:
            pass
        else:
            return self.send(400, {"error": "invalid_grant"})
        access, refresh = secrets.token_hex(16), secrets.token_hex(16)
        self.tokens.add(access)
        self.refresh.add(refresh)
        self.send(200, {"access_token": access, "refresh_token": refresh, "token_type": "bearer", "expires_in": 3600})

    def authorized(self):
        auth = self.headers.get("Authorization") or ""
        q = dict(urllib.parse.parse_qsl(urllib.parse.urlparse(self.path).query))
        token = auth[7:] if auth.startswith("Bearer ") else q.get("access_token")
        if token in self.tokens:
            return True
        self.send(401, {"error": "invalid_token"})
        return False


class ApiHandler(OAuthHandler):
    """Routes GET of authorize_path and POST of token_path to the sign-in stand-in, and every
    other request to the stub's dispatch(method)."""
    authorize_path = token_path = None

    def do_GET(self):
        if self.path.startswith(self.authorize_path):
            return self.authorize()
        self.dispatch("GET")

    def do_POST(self):
        if self.path.startswith(self.token_path):
            return self.token(self.body())
        self.dispatch("POST")

    def do_PUT(self):
        self.dispatch("PUT")

    def do_PATCH(self):
        self.dispatch("PATCH")

    def do_DELETE(self):
        self.dispatch("DELETE")

    def do_COPY(self):
        self.dispatch("COPY")

    def do_MOVE(self):
        self.dispatch("MOVE")

    def take_chunk(self, data, raw, more=None):
        """Adds one Content-Range chunk to the bytes of an upload session. True once all of them
        are there; otherwise it answers with more(), by default 202 with the next expected range,
        or 416 for a chunk out of order."""
        first, last, total = map(int, re.match(r"bytes (\d+)-(\d+)/(\d+)", self.headers["Content-Range"]).groups())
        if first != len(data):
            self.send(416, {"error": {"code": "invalidRange", "message": "Expected " + str(len(data))}})
            return False
        data.extend(raw)
        if len(data) < total:
            (more or (lambda: self.send(202, {"nextExpectedRanges": [str(len(data)) + "-"]})))()
            return False
        return True


def serve(handler):
    handler.root = tempfile.mkdtemp(prefix="stub-")
    server = http.server.ThreadingHTTPServer(("127.0.0.1", 0), handler)
    print(server.server_address[1], flush=True)
    server.serve_forever()
