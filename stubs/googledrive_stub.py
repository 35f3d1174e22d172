"""Stand-in for the Drive v2 REST API (and its OAuth 2 endpoints) as the GoogleDrive class calls
it: about, file listing by parent, metadata get and PATCH (title, modifiedDate), multipart upload
(POST new, PUT new revision), download, folder creation, delete through the parent's children and
permission insert. Items are kept in memory with "root" as the top folder. Not Google Drive."""
import itertools, json, os, re, sys, time, urllib.parse
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from oauth_stub import ApiHandler, serve

ids = itertools.count(100)
FOLDER = "application/vnd.google-apps.folder"
items = {"root": {"id": "root", "title": "", "mimeType": FOLDER, "parents": []}}


def now():
    return time.strftime("%Y-%m-%dT%H:%M:%S.000Z", time.gmtime())


def meta(item):
    md = {k: v for k, v in item.items() if k != "data"}
    md["parents"] = [{"id": p} for p in item["parents"]]
    md["alternateLink"] = "https://drive.example/open?id=" + item["id"] if item.get("shared") else None
    if "data" in item:
        md["fileSize"] = str(len(item["data"]))
        md["downloadUrl"] = "https://www.googleapis.com/drive/v2/files/" + item["id"] + "?alt=media"
    return md


class Handler(ApiHandler):
    authorize_path = "/o/oauth2/auth"
    token_path = "/o/oauth2/token"

    def parts(self, raw):
        boundary = self.headers["Content-Type"].split("boundary=")[1].encode()
        chunks = raw.split(b"--" + boundary)[1:-1]
        return [c.split(b"\r\n\r\n", 1)[1][:-2] for c in chunks]

    def dispatch(self, method):
        raw = self.body()
        if not self.authorized():
            return
        route = urllib.parse.urlparse(self.path).path
        p = self.params()
        m = re.match(r"^(/upload)?/drive/v2/(about|files)(?:/([^/]+))?(?:/(\w+))?(?:/([^/]+))?$", route)
        if not m or (m.group(3) and m.group(3) not in items):
            return self.send(404, {"error": {"code": "404", "message": "File not found"}})
        upload, what, fid, sub, sub_id = m.groups()
        if what == "about":
            used = sum(len(i.get("data", b"")) for i in items.values())
            return self.send(200, {"name": "Stub User", "quotaBytesTotal": "1000000", "quotaBytesUsed": str(used)})
        if upload:
            body, data = self.parts(raw)
            fields = json.loads(body)
            item = items[fid] if fid else {"id": "f" + str(next(ids)), "createdDate": now(),
                                           "parents": [x["id"] for x in fields.get("parents", [])]}
            item.update(title=fields["title"], mimeType="text/plain", data=data, modifiedDate=fields.get("modifiedDate") or now())
            items[item["id"]] = item
            return self.send(200, meta(item))
        if method == "GET" and fid is None:
            q = re.match(r"'([^']+)' in parents", p.get("q", ""))
            found = [meta(i) for i in items.values() if not q or q.group(1) in i["parents"]]
            return self.send(200, {"items": found})
        if method == "POST" and fid is None:
            fields = json.loads(raw)
            item = {"id": "d" + str(next(ids)), "title": fields["title"], "mimeType": fields["mimeType"], "createdDate": now(),
                    "modifiedDate": now(), "parents": [x["id"] for x in fields.get("parents", [])] or ["root"]}
            items[item["id"]] = item
            return self.send(200, meta(item))
        item = items[fid]
        if method == "GET" and p.get("alt") == "media":
            return self.send(200, item["data"], "application/octet-stream")
        if method == "GET":
            return self.send(200, meta(item))
        if method == "PATCH":
            fields = json.loads(raw)
            item.update({k: v for k, v in fields.items() if k in ("title", "modifiedDate")})
            return self.send(200, meta(item))
        if method == "POST" and sub == "permissions":
            item["shared"] = True
            return self.send(200, dict(json.loads(raw), id="anyoneWithLink"))
        if method == "DELETE" and sub == "children" and sub_id in items:
            if any(sub_id in i["parents"] for i in items.values()):
                return self.send(409, {"error": {"code": "409", "message": "Folder not empty"}})
            del items[sub_id]
            return self.send(204, b"")
        self.send(404, {"error": {"code": "404", "message": "Unknown route"}})


if __name__ == "__main__":
    serve(Handler)
