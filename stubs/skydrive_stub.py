"""Stand-in for the Live v5.0 REST API (with its Live sign-in and the v1.0 upload session) as the
SkyDrive class calls it: user, user picture (a plain PNG drawn here), quota, folder listing, search by name, multipart upload (POST new, PUT over the same
name), metadata, download, shared read link, PUT of name and description, folder creation, COPY,
MOVE and DELETE. Items are kept in memory; "me/skydrive" names the top folder. Not SkyDrive."""
import copy, itertools, json, os, re, struct, sys, time, urllib.parse, zlib
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from oauth_stub import ApiHandler, serve

API = "https://apis.live.net/v5.0"
DRIVE = "d1"
ROOT = "folder.d1.0"
ids = itertools.count(1)
items = {ROOT: {"id": ROOT, "name": "SkyDrive", "type": "folder", "parent_id": None}}
sessions = {}


def now():
    return time.strftime("%Y-%m-%dT%H:%M:%S+0000", time.gmtime())


def meta(item):
    md = {k: v for k, v in item.items() if k != "data"}
    md["size"] = len(item.get("data", b""))
    md["upload_location"] = API + "/" + (item["id"] if item["type"] == "folder" else item["parent_id"]) + "/files"
    return md


def store(parent, name, data):
    item = next((i for i in items.values() if i["parent_id"] == parent and i["name"] == name), None)
    if item is None:
        item = {"id": "file." + DRIVE + "." + str(next(ids)), "name": name, "type": "file", "parent_id": parent,
                "created_time": now()}
        items[item["id"]] = item
    item["data"] = data
    item["updated_time"] = now()
    return item


def png(side):
    """A square grey PNG of side pixels: the user's picture."""
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    rows = b"".join(b"\0" + b"\x80" * side for _ in range(side))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", side, side, 8, 0, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows)) + chunk(b"IEND", b""))


def upload_part(raw, content_type):
    boundary = b"--" + content_type.split("boundary=")[1].encode()
    head, data = raw.split(boundary)[1].split(b"\r\n\r\n", 1)
    return re.search(rb'filename="([^"]*)"', head).group(1).decode(), data[:-2]


class Handler(ApiHandler):
    authorize_path = "/oauth20_authorize.srf"
    token_path = "/oauth20_token.srf"

    def fail(self, code, message):
        self.send(code, {"error": {"code": code == 404 and "resource_not_found" or "request_invalid", "message": message}})

    def dispatch(self, method):
        raw = self.body()
        route = urllib.parse.unquote(urllib.parse.urlparse(self.path).path)
        if route.startswith("/upload/"):
            return self.chunk(route[8:], raw)
        if not self.authorized():
            return
        m = re.match(r"^/v1\.0/drive/root:/(.+):/upload\.createSession$", route)
        if m:
            key = str(next(ids))
            sessions[key] = (m.group(1), bytearray())
            return self.send(200, {"uploadUrl": API.replace("apis.live.net/v5.0", "api.onedrive.com/upload/") + key,
                                   "nextExpectedRanges": ["0-"]})
        route = route.replace("/v5.0/me/skydrive", "/v5.0/" + ROOT)
        if route == "/v5.0/me":
            return self.send(200, {"id": "user1", "name": "Stub User", "emails": {"preferred": "stub@example.com", "account": "stub@example.com"},
                                   "addresses": {"personal": {"city": "Springfield"}}})
        if route == "/v5.0/me/photos":
            side = {"small": 16, "medium": 48, "large": 96}[self.params()["size"]]
            return self.send(200, png(side), "image/png")
        if route == "/v5.0/" + ROOT + "/search":
            p = self.params()
            found = [meta(i) for i in items.values() if i["parent_id"] and p["q"].lower() in i["name"].lower()]
            start = int(p.get("offset", 0))
            return self.send(200, {"data": found[start:start + int(p.get("limit", len(found)))]})
        if route == "/v5.0/" + ROOT + "/quota":
            used = sum(len(i.get("data", b"")) for i in items.values())
            return self.send(200, {"quota": 10000000, "available": 10000000 - used})
        m = re.match(r"^/v5\.0/([^/]+)(?:/(files|content|shared_read_link))?$", route)
        if not m or m.group(1) not in items:
            return self.fail(404, "The resource could not be found.")
        iid, sub = m.groups()
        item = items[iid]
        if sub == "files" and method == "GET":
            return self.send(200, {"data": [meta(i) for i in items.values() if i["parent_id"] == iid]})
        if sub == "files" and method in ("POST", "PUT"):
            name, data = upload_part(raw, self.headers["Content-Type"])
            stored = store(iid, name, data)
            return self.send(201, {"id": stored["id"], "source": API + "/" + stored["id"] + "/content"})
        if sub == "content" and method == "GET":
            return self.send(200, bytes(item.get("data", b"")), "application/octet-stream")
        if sub == "shared_read_link" and method == "GET":
            return self.send(200, {"link": "https://stub.invalid/redir?resid=" + iid})
        if sub is None and method == "GET":
            return self.send(200, meta(item))
        if sub is None and method == "POST" and item["type"] == "folder":
            fields = json.loads(raw)
            folder = {"id": "folder." + DRIVE + "." + str(next(ids)), "name": fields["name"], "type": "folder",
                      "description": fields.get("description"), "parent_id": iid, "created_time": now(),
                      "updated_time": now()}
            items[folder["id"]] = folder
            return self.send(201, meta(folder))
        if sub is None and method == "PUT":
            fields = json.loads(raw)
            item.update({k: v for k, v in fields.items() if k in ("name", "description") and v is not None})
            return self.send(200, meta(item))
        if sub is None and method in ("COPY", "MOVE"):
            target = json.loads(raw).get("destination")
            if items.get(target, {}).get("type") != "folder":
                return self.fail(400, "The destination is not a folder.")
            if method == "COPY":
                item = dict(copy.deepcopy(item), id="file." + DRIVE + "." + str(next(ids)), created_time=now())
                items[item["id"]] = item
            item["parent_id"] = target
            return self.send(201, meta(item))
        if sub is None and method == "DELETE":
            for key in [k for k, i in items.items() if i["parent_id"] == iid]:
                del items[key]
            del items[iid]
            return self.send(204)
        self.fail(400, "Unsupported request")

    def chunk(self, key, raw):
        if self.headers.get("Authorization") or key not in sessions:
            return self.fail(404, "Upload session not found")
        name, data = sessions[key]
        if self.take_chunk(data, raw):
            del sessions[key]
            stored = store(ROOT, name, bytes(data))
            self.send(201, {"id": stored["id"].split(".")[-1], "parentReference": {"driveId": DRIVE}})


if __name__ == "__main__":
    serve(Handler)
