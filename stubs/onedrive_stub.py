"""Stand-in for the OneDrive v1.0 REST API (and its Live sign-in endpoints) as the OneDrive class
calls it: drive quota, children listing (paged by @odata.nextLink), simple PUT upload by parent and
name, upload sessions with Content-Range chunks, download (by ID, or by path under root:), folder creation, PATCH of name,
fileSystemInfo and parentReference (move), action.copy, action.createLink and delete. Items are kept in memory with "root" as the top folder. Not OneDrive."""
import itertools, json, os, re, sys, time, urllib.parse
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from oauth_stub import ApiHandler, serve

API = "https://api.onedrive.com/v1.0"
PAGE = 2
ids = itertools.count(100)
items = {"root": {"id": "root", "name": "root", "folder": {}, "parent": None}}
sessions = {}


def now():
    return time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime())


def meta(item):
    md = {k: v for k, v in item.items() if k not in ("data", "parent")}
    md["size"] = len(item.get("data", b""))
    return md


def store(parent, name, data):
    item = next((i for i in items.values() if i["parent"] == parent and i["name"] == name), None)
    if item is None:
        item = {"id": "f" + str(next(ids)), "name": name, "file": {}, "parent": parent,
                "fileSystemInfo": {"createdDateTime": now()}}
        items[item["id"]] = item
    item["data"] = data
    item["fileSystemInfo"]["lastModifiedDateTime"] = now()
    return item


def copy(item, parent):
    new = dict(item, id=("d" if "folder" in item else "f") + str(next(ids)), parent=parent,
               fileSystemInfo=dict(item.get("fileSystemInfo", {})))
    items[new["id"]] = new
    for child in [i for i in list(items.values()) if i["parent"] == item["id"]]:
        copy(child, new["id"])
    return new


class Handler(ApiHandler):
    authorize_path = "/oauth20_authorize.srf"
    token_path = "/oauth20_token.srf"

    def dispatch(self, method):
        raw = self.body()
        route = urllib.parse.unquote(urllib.parse.urlparse(self.path).path)
        if route.startswith("/upload/"):
            return self.chunk(route[8:], raw)
        if not self.authorized():
            return
        if route == "/v1.0/drive":
            used = sum(len(i.get("data", b"")) for i in items.values())
            return self.send(200, {"id": "stub", "quota": {"total": 10000000, "used": used, "remaining": 10000000 - used}})
        m = re.match(r"^/v1\.0/drive/root:/(.+):/content$", route)
        if m and method == "GET":
            item = items["root"]
            for name in m.group(1).split("/"):
                item = next((i for i in items.values() if i["parent"] == item["id"] and i["name"] == name), {"id": None})
            if "data" not in item:
                return self.send(404, {"error": {"code": "itemNotFound", "message": "Item does not exist"}})
            return self.send(200, bytes(item["data"]), "application/octet-stream")
        m = re.match(r"^/v1\.0/drive/items/([^/:]+)(?::/(.+):/upload\.createSession|/(children|content|action\.copy|action\.createLink))?(?:/(.+)/content)?$", route)
        if not m or m.group(1) not in items:
            return self.send(404, {"error": {"code": "itemNotFound", "message": "Item does not exist"}})
        fid, session_name, sub, child = m.groups()
        item = items[fid]
        if session_name:
            key = str(next(ids))
            sessions[key] = (fid, session_name, bytearray())
            return self.send(200, {"uploadUrl": API.replace("/v1.0", "/upload/") + key, "nextExpectedRanges": ["0-"]})
        if sub == "children" and method == "PUT" and child:
            return self.send(201, meta(store(fid, child, raw)))
        if sub == "children" and method == "GET":
            found = [meta(i) for i in items.values() if i["parent"] == fid]
            start = int(self.params().get("start", 0))
            page = {"value": found[start:start + PAGE]}
            if start + PAGE < len(found):
                page["@odata.nextLink"] = API + "/drive/items/" + fid + "/children?start=" + str(start + PAGE)
            return self.send(200, page)
        if sub == "children" and method == "POST":
            fields = json.loads(raw)
            folder = {"id": "d" + str(next(ids)), "name": fields["name"], "folder": fields["folder"], "parent": fid,
                      "fileSystemInfo": {"createdDateTime": now(), "lastModifiedDateTime": now()}}
            items[folder["id"]] = folder
            return self.send(201, meta(folder))
        if sub == "content" and method == "GET":
            return self.send(200, bytes(item.get("data", b"")), "application/octet-stream")
        if sub == "action.createLink":
            link = dict(json.loads(raw), webUrl="https://1drv.ms/" + fid + "/" + urllib.parse.quote(item["name"]))
            return self.send(201, {"id": "link-" + str(next(ids)), "link": link})
        if sub == "action.copy" or (sub is None and method == "PATCH"):
            fields = json.loads(raw)
            target = fields.get("parentReference", {}).get("id", item["parent"])
            if "parentReference" in fields and "folder" not in items.get(target, {}):
                return self.send(404, {"error": {"code": "itemNotFound", "message": "Target does not exist"}})
            if sub:
                return self.send(202, meta(copy(item, target)))
            item["parent"] = target
            item["name"] = fields.get("name") or item["name"]
            item["fileSystemInfo"].update({k: v for k, v in fields.get("fileSystemInfo", {}).items() if v})
            return self.send(200, meta(item))
        if sub is None and method == "DELETE":
            for key in [k for k, i in items.items() if i["parent"] == fid]:
                del items[key]
            del items[fid]
            return self.send(204)
        self.send(400, {"error": {"code": "invalidRequest", "message": "Unsupported request"}})

    def chunk(self, key, raw):
        if self.headers.get("Authorization") or key not in sessions:
            return self.send(404, {"error": {"code": "itemNotFound", "message": "Upload session not found"}})
        parent, name, data = sessions[key]
        if self.take_chunk(data, raw):
            del sessions[key]
            self.send(201, meta(store(parent, name, bytes(data))))


if __name__ == "__main__":
    serve(Handler)
