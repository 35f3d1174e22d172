"""Stand-in for the Drive v2 REST API (and its OAuth 2 endpoints) as the GoogleDrive class calls
it: about, file listing by parent and trashed state, metadata get and PATCH (title, modifiedDate,
parents), multipart and resumable upload (POST new, PUT new revision), download, folder creation, copy, touch,
trash and untrash, delete (of the file itself, or of its link from a parent through the parent's children), the permissions of each file
with the IDs it gives to addresses, the change list that each insert, update and delete adds to,
and watch channels. Items are kept in memory with "root" as the top folder. Not Google Drive."""
import itertools, json, os, re, sys, time, urllib.parse
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from oauth_stub import ApiHandler, serve

ids = itertools.count(100)
FOLDER = "application/vnd.google-apps.folder"
items = {"root": {"id": "root", "title": "", "mimeType": FOLDER, "parents": []}}
changes, emails, sessions = [], {}, {}


def now():
    return time.strftime("%Y-%m-%dT%H:%M:%S.000Z", time.gmtime())


def meta(item):
    md = {k: v for k, v in item.items() if k not in ("data", "permissions")}
    md["parents"] = [{"id": p} for p in item["parents"]]
    md["alternateLink"] = "https://drive.example/open?id=" + item["id"] if item.get("permissions") else None
    if "data" in item:
        md["fileSize"] = str(len(item["data"]))
        md["downloadUrl"] = "https://www.googleapis.com/drive/v2/files/" + item["id"] + "?alt=media"
    return md


def changed(item, deleted=False):
    change = {"id": str(len(changes) + 1), "fileId": item["id"], "deleted": deleted}
    if not deleted:
        change["file"] = meta(item)
    changes.append(change)
    return item


def permission_id(perm):
    if perm.get("type") == "anyone":
        return "anyoneWithLink"
    return emails.setdefault(perm["value"].lower(), str(next(ids)))


class Handler(ApiHandler):
    authorize_path = "/o/oauth2/auth"
    token_path = "/o/oauth2/token"

    def parts(self, raw):
        boundary = self.headers["Content-Type"].split("boundary=")[1].encode()
        chunks = raw.split(b"--" + boundary)[1:-1]
        return [c.split(b"\r\n\r\n", 1)[1][:-2] for c in chunks]

    def missing(self, what="File"):
        self.send(404, {"error": {"code": "404", "message": what + " not found"}})

    def store(self, fid, fields, data):
        item = items[fid] if fid else {"id": "f" + str(next(ids)), "createdDate": now(),
                                       "parents": [x["id"] for x in fields.get("parents", [])]}
        item.update(title=fields["title"], mimeType="text/plain", data=data, modifiedDate=fields.get("modifiedDate") or now())
        items[item["id"]] = item
        return self.send(200, meta(changed(item)))

    def resume(self, session, raw):
        """One Content-Range chunk of a resumable session, which needs no bearer token: 308
        with the Range held so far until all bytes are there, then the stored file."""
        data = session["data"]
        if self.take_chunk(data, raw, lambda: self.send(308, b"", headers={"Range": "bytes=0-" + str(len(data) - 1)})):
            self.store(session["fid"], session["fields"], bytes(data))

    def dispatch(self, method):
        raw = self.body()
        p = self.params()
        if method == "PUT" and p.get("upload_id") in sessions:
            return self.resume(sessions[p["upload_id"]], raw)
        if not self.authorized():
            return
        route = urllib.parse.urlparse(self.path).path
        m = re.match(r"^/drive/v2/changes/?([^/]*)$", route)
        if m and method == "GET":
            if not m.group(1):
                return self.send(200, {"items": changes})
            found = [c for c in changes if c["id"] == m.group(1)]
            return self.send(200, found[0]) if found else self.missing("Change")
        m = re.match(r"^/drive/v2/permissionIds/([^/]+)$", route)
        if m and method == "GET":
            return self.send(200, {"kind": "drive#permissionId", "id": permission_id({"value": m.group(1)})})
        m = re.match(r"^(/upload)?/drive/v2/(about|files)(?:/([^/]+))?(?:/(\w+))?(?:/([^/]+))?$", route)
        if not m or (m.group(3) and m.group(3) not in items):
            return self.missing()
        upload, what, fid, sub, sub_id = m.groups()
        if what == "about":
            used = sum(len(i.get("data", b"")) for i in items.values())
            return self.send(200, {"name": "Stub User", "quotaBytesTotal": "1000000", "quotaBytesUsed": str(used)})
        if upload and method != ("PUT" if fid else "POST"):
            return self.send(404, {"error": {"code": "404", "message": "Unknown route"}})
        if upload and p.get("uploadType") == "resumable":
            sid = str(next(ids))
            sessions[sid] = {"fid": fid, "fields": json.loads(raw), "data": bytearray()}
            return self.send(200, b"", headers={"Location": "https://www.googleapis.com/upload/drive/v2/files?uploadType=resumable&upload_id=" + sid})
        if upload:
            body, data = self.parts(raw)
            return self.store(fid, json.loads(body), data)
        if method == "GET" and fid is None:
            q = p.get("q", "")
            parent = re.match(r"'([^']+)' in parents", q)
            trashed = re.search(r"trashed=(true|false)", q)
            found = [meta(i) for i in items.values() if (not parent or parent.group(1) in i["parents"])
                     and (not trashed or i.get("labels", {}).get("trashed", False) == (trashed.group(1) == "true"))]
            return self.send(200, {"items": found})
        if method == "POST" and fid is None:
            fields = json.loads(raw)
            item = {"id": "d" + str(next(ids)), "title": fields["title"], "mimeType": fields["mimeType"], "createdDate": now(),
                    "modifiedDate": now(), "parents": [x["id"] for x in fields.get("parents", [])] or ["root"]}
            items[item["id"]] = item
            return self.send(200, meta(changed(item)))
        item = items[fid]
        if sub == "permissions":
            return self.permissions(method, item, sub_id, raw)
        if method == "GET" and p.get("alt") == "media":
            return self.send(200, item["data"], "application/octet-stream")
        if method == "GET":
            return self.send(200, meta(item))
        if method == "PATCH":
            fields = json.loads(raw)
            item.update({k: v for k, v in fields.items() if k in ("title", "modifiedDate")})
            if fields.get("parents"):
                item["parents"] = [x["id"] for x in fields["parents"]]
            return self.send(200, meta(changed(item)))
        if method == "POST" and sub in ("touch", "trash", "untrash"):
            if sub == "touch":
                item["modifiedDate"] = now()
            else:
                item["labels"] = {"trashed": sub == "trash"}
            return self.send(200, meta(changed(item)))
        if method == "POST" and sub == "copy":
            fields = json.loads(raw)
            new = dict(item, id="f" + str(next(ids)), createdDate=now(), modifiedDate=now(), permissions={},
                       title=fields.get("title") or "Copy of " + item["title"],
                       parents=[x["id"] for x in fields.get("parents") or []] or item["parents"])
            items[new["id"]] = new
            return self.send(200, meta(changed(new)))
        if method == "POST" and sub == "watch":
            fields = json.loads(raw)
            ttl = int(fields.get("params", {}).get("ttl") or 3600)
            return self.send(200, dict(fields, kind="api#channel", resourceId=fid, expiration=str(int((time.time() + ttl) * 1000))))
        if method == "DELETE" and sub == "children" and fid in items.get(sub_id, {}).get("parents", []):
            items[sub_id]["parents"].remove(fid)
            changed(items[sub_id])
            return self.send(204, b"")
        if method == "DELETE" and sub is None:
            gone = items[fid]
            if any(gone["id"] in i["parents"] for i in items.values()):
                return self.send(409, {"error": {"code": "409", "message": "Folder not empty"}})
            del items[gone["id"]]
            changed(gone, True)
            return self.send(204, b"")
        self.send(404, {"error": {"code": "404", "message": "Unknown route"}})

    def permissions(self, method, item, perm_id, raw):
        perms = item.setdefault("permissions", {})
        if perm_id and perm_id not in perms:
            return self.missing("Permission")
        if method == "GET":
            return self.send(200, perms[perm_id] if perm_id else {"items": list(perms.values())})
        if method == "DELETE":
            del perms[perm_id]
            return self.send(204, b"")
        fields = {k: v for k, v in json.loads(raw).items() if k != "id"}
        if method == "POST":
            perm_id = permission_id(fields)
        if method in ("POST", "PUT"):
            perms[perm_id] = {"id": perm_id}
        perms[perm_id].update(fields)
        changed(item)
        self.send(200, perms[perm_id])


if __name__ == "__main__":
    serve(Handler)
