"""Stand-in for the HiDrive 2.1 REST API (and its OAuth 2 endpoints, with the out-of-band
callback) as the HiDrive class calls it: dir listing, create and delete, file upload (PUT),
download and delete, file and dir rename, and meta PATCH of mtime. Items are kept in memory with
"/" as the root; a path or a pid names an item, and a path is resolved relative to a pid when
both are given. Not HiDrive."""
import itertools, os, sys, time, urllib.parse
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from oauth_stub import ApiHandler, serve

ids = itertools.count(100)
items = {"root": {"id": "root", "name": "", "type": "dir", "parent": None, "ctime": 0, "mtime": 0}}


class Missing(Exception):
    pass


class Handler(ApiHandler):
    def child(self, parent, name):
        for i in items.values():
            if i["parent"] == parent["id"] and i["name"] == name:
                return i
        raise Missing(name)

    def find(self, path=None, pid=None):
        item = items[pid] if pid in items else None
        if pid is not None and item is None:
            raise Missing(pid)
        if path is not None:
            item = item if item and not path.startswith("/") else items["root"]
            for name in filter(None, path.split("/")):
                item = self.child(item, name)
        return item

    def meta(self, item):
        md = {k: v for k, v in item.items() if k not in ("data", "parent")}
        if item["type"] == "file":
            md["size"] = len(item["data"])
        return md

    def new(self, kind, name, parent, **fields):
        t = int(time.time())
        item = {"id": "b" + str(next(ids)), "name": name, "type": kind, "parent": parent["id"], "ctime": t, "mtime": t}
        item.update(fields)
        items[item["id"]] = item
        return item

    authorize_path = "/oauth2/authorize"
    token_path = "/oauth2/token"

    def dispatch(self, method):
        raw = self.body()
        if not self.authorized():
            return
        route = urllib.parse.urlparse(self.path).path
        p = self.params()
        try:
            self.route(method, route, p, raw)
        except Missing as e:
            self.send(404, {"code": "404", "msg": "Not Found: " + str(e)})

    def route(self, method, route, p, raw):
        if "//" in p.get("path", ""):
            return self.send(400, {"code": "400", "msg": "Invalid path"})
        if method == "GET" and route == "/2.1/dir":
            folder = self.find(p.get("path"), p.get("pid"))
            members = [self.meta(i) for i in items.values() if i["parent"] == folder["id"]]
            return self.send(200, dict(self.meta(folder), members=members, nmembers=len(members)))
        if method == "POST" and route == "/2.1/dir":
            parent_path, _, name = p["path"].rstrip("/").rpartition("/")
            parent = self.find(parent_path, p.get("pid"))
            if any(i["parent"] == parent["id"] and i["name"] == name for i in items.values()):
                return self.send(409, {"code": "409", "msg": "Conflict"})
            return self.send(201, self.meta(self.new("dir", name, parent)))
        if method == "PUT" and route == "/2.1/file":
            parent = self.find(p.get("dir"), p.get("dir_id"))
            try:
                item = self.child(parent, p["name"])
                item.update(data=raw, mtime=int(time.time()))
            except Missing:
                item = self.new("file", p["name"], parent, data=raw)
            return self.send(200, self.meta(item))
        item = self.find(p.get("path"), p.get("pid"))
        kind = "dir" if route.startswith("/2.1/dir") else "file"
        if route != "/2.1/meta" and item["type"] != kind:
            raise Missing(kind)
        if method == "GET" and route == "/2.1/file":
            return self.send(200, item["data"], "application/octet-stream")
        if method == "POST" and route.endswith("/rename"):
            item["name"] = p["name"]
            return self.send(200, self.meta(item))
        if method == "PATCH" and route == "/2.1/meta":
            item["mtime"] = int(p["mtime"])
            return self.send(200, self.meta(item))
        if method == "DELETE":
            if any(i["parent"] == item["id"] for i in items.values()):
                return self.send(409, {"code": "409", "msg": "Directory not empty"})
            del items[item["id"]]
            return self.send(204, b"")
        self.send(404, {"code": "404", "msg": "Unknown route"})


if __name__ == "__main__":
    serve(Handler)
