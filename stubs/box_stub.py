"""Stand-in for the Box Content API 2.0 (and its OAuth 2 endpoints) as the BoxDrive class calls
it: users/me, file and folder information, folder items, search by name, multipart upload and new version (with If-Match), content download,
create/copy/update/delete (recursive on request) of files and folders, and shared links. Items are kept in memory with
"0" as the root folder. Not Box."""
import copy, datetime, email, email.policy, itertools, json, os, sys
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from oauth_stub import ApiHandler, serve

QUOTA = 10 * 1024 ** 3
ids = itertools.count(100)
items = {"0": {"type": "folder", "id": "0", "name": "All Files", "parent": None, "etag": "0"}}


def now():
    return datetime.datetime.utcnow().strftime("%Y-%m-%dT%H:%M:%S-00:00")


class Missing(Exception):
    pass


class Handler(ApiHandler):
    def meta(self, item):
        md = {k: v for k, v in item.items() if k not in ("data", "parent")}
        if item["parent"] is not None:
            parent = items[item["parent"]]
            md["parent"] = {"type": "folder", "id": parent["id"], "name": parent["name"]}
        if item["type"] == "file":
            md["size"] = len(item["data"])
        return md

    def item(self, kind, item_id):
        if item_id not in items or items[item_id]["type"] != kind:
            raise Missing(kind)
        return items[item_id]

    def error(self, status, code, message):
        self.send(status, {"type": "error", "status": status, "code": code, "message": message})

    def new(self, kind, name, parent_id, **fields):
        self.item("folder", parent_id)
        if any(i["parent"] == parent_id and i["name"] == name for i in items.values()):
            return None
        item = {"type": kind, "id": str(next(ids)), "name": name, "parent": parent_id, "etag": "0",
                "created_at": now(), "modified_at": now()}
        item.update(fields)
        items[item["id"]] = item
        return item

    def parts(self, raw):
        msg = email.message_from_bytes(b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + raw,
                                       policy=email.policy.HTTP)
        parts = {p.get_param("name", header="content-disposition"): p for p in msg.iter_parts()}
        return {k: v.get_filename() if k == "filename" else v.get_payload(decode=True).decode() for k, v in parts.items()}, \
            parts["filename"].get_payload(decode=True)

    authorize_path = "/api/oauth2/authorize"
    token_path = "/oauth2/token"

    def dispatch(self, method):
        raw = self.body()
        if not self.authorized():
            return
        route = self.path.split("?")[0].replace("/api/2.0/", "/2.0/").split("/")[2:]
        try:
            self.route(method, route, raw)
        except Missing as e:
            self.error(404, "not_found", "Not Found: " + str(e))

    def route(self, method, route, raw):
        arg = json.loads(raw) if raw[:1] == b"{" else {}
        if route == ["users", "me"]:
            used = sum(len(i.get("data", b"")) for i in items.values())
            return self.send(200, {"type": "user", "id": "42", "name": "Stub User", "space_amount": QUOTA, "space_used": used})
        if method == "GET" and route[0] == "folders" and route[2:] == ["items"]:
            self.item("folder", route[1])
            entries = [self.meta(i) for i in items.values() if i["parent"] == route[1]]
            return self.send(200, {"total_count": len(entries), "entries": entries, "offset": 0, "limit": 1000})
        if method == "GET" and route[0] in ("files", "folders") and len(route) == 2:
            return self.send(200, self.meta(self.item(route[0][:-1], route[1])))
        if method == "GET" and route == ["search"]:
            p = self.params()
            found = [self.meta(i) for i in items.values() if i["parent"] and p["query"].lower() in i["name"].lower()]
            start = int(p.get("offset", 0))
            page = found[start:start + int(p.get("limit", 200))]
            return self.send(200, {"total_count": len(found), "entries": page, "offset": start, "limit": len(page)})
        if method == "GET" and route[0] == "files" and route[2:] == ["content"]:
            return self.send(200, self.item("file", route[1])["data"], "application/octet-stream")
        if method == "POST" and route == ["files", "content"]:
            p, data = self.parts(raw)
            fields = {k: p[k] for k in ("content_created_at", "content_modified_at") if k in p}
            item = self.new("file", p["filename"], p["parent_id"], data=data, **fields)
            if item is None:
                return self.error(409, "item_name_in_use", "Item with the same name already exists")
            return self.send(201, {"total_count": 1, "entries": [self.meta(item)]})
        if method == "POST" and route[0] == "files" and route[2:] == ["content"]:
            item = self.item("file", route[1])
            if self.headers.get("If-Match") not in (None, item["etag"]):
                return self.error(412, "precondition_failed", "The resource has been modified")
            p, data = self.parts(raw)
            item.update(data=data, etag=str(int(item["etag"]) + 1), modified_at=now())
            if "content_modified_at" in p:
                item["content_modified_at"] = p["content_modified_at"]
            return self.send(201, {"total_count": 1, "entries": [self.meta(item)]})
        if method == "POST" and route == ["folders"]:
            item = self.new("folder", arg["name"], arg["parent"]["id"])
            if item is None:
                return self.error(409, "item_name_in_use", "Item with the same name already exists")
            return self.send(201, self.meta(item))
        if method == "POST" and route[2:] == ["copy"]:
            return self.send(201, self.meta(self.copy(self.item(route[0][:-1], route[1]), arg)))
        if method == "PUT":
            item = self.item(route[0][:-1], route[1])
            if arg.get("parent") and arg["parent"].get("id"):
                item["parent"] = self.item("folder", arg["parent"]["id"])["id"]
            if arg.get("name"):
                item["name"] = arg["name"]
            if arg.get("description") is not None:
                item["description"] = arg["description"]
            if arg.get("shared_link"):
                link = arg["shared_link"]
                item["shared_link"] = {"url": "https://app.box.com/s/" + item["id"], "access": link.get("access"),
                                       "unshared_at": link.get("unshared_at"), "permissions": link.get("permissions")}
            item["etag"] = str(int(item["etag"]) + 1)
            return self.send(200, self.meta(item))
        if method == "DELETE":
            item = self.item(route[0][:-1], route[1])
            if self.headers.get("If-Match") not in (None, item["etag"]):
                return self.error(412, "precondition_failed", "The resource has been modified")
            inside = self.descendants(item["id"])
            if inside and self.params().get("recursive") != "true":
                return self.error(400, "folder_not_empty", "Folder is not empty")
            for gone in [item] + inside:
                del items[gone["id"]]
            return self.send(204, b"")
        self.error(404, "not_found", "Unknown route")

    def descendants(self, item_id):
        kids = [i for i in items.values() if i["parent"] == item_id]
        return kids + [d for k in kids for d in self.descendants(k["id"])]

    def copy(self, source, arg):
        parent = arg["parent"]
        name = arg.get("name") or source["name"]
        fields = {k: copy.deepcopy(v) for k, v in source.items() if k in ("data", "description")}
        item = self.new(source["type"], name, parent["id"], **fields)
        for child in [i for i in items.values() if i["parent"] == source["id"]]:
            self.copy(child, {"parent": {"id": item["id"]}})
        return item


if __name__ == "__main__":
    serve(Handler)
