"""Shared part of the stand-in cloud servers in stubs/: a plain OAuth 2 stand-in (authorize
redirects to the callback with a fresh code, or for the out-of-band callback back to itself with
#code=; token swaps a code or refresh token for a fresh access token after checking the client id
and secret), bearer checks, and the start-up that binds 127.0.0.1 on a free port, prints the port
and serves until killed. Not a real provider."""
import http.server, json, secrets, sys, tempfile, threading, urllib.parse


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


def serve(handler):
    handler.root = tempfile.mkdtemp(prefix="stub-")
    server = http.server.ThreadingHTTPServer(("127.0.0.1", 0), handler)
    print(server.server_address[1], flush=True)
    server.serve_forever()
