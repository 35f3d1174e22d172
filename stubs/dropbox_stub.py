"""Stand-in for the Dropbox API v2 (and its OAuth 2 endpoints) as the Dropbox class calls it:
list_folder, upload (single and session), download, create_folder, delete, move, copy,
create_shared_link_with_settings, get_current_account and get_space_usage. Files live in a
temporary folder. Not Dropbox."""
import datetime, hashlib, json, os, shutil, sys
sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from oauth_stub import OAuthHandler, serve

QUOTA = 2 * 1024 ** 3
sessions = {}


class Handler(OAuthHandler):
    def local(self, path):
        return os.path.join(self.root, path.strip("/"))

    def meta(self, path):
        full = self.local(path)
        st = os.stat(full)
        when = datetime.datetime.utcfromtimestamp(st.st_mtime).strftime("%Y-%m-%dT%H:%M:%SZ")
        md = {"name": os.path.basename(path.rstrip("/")), "path_display": "/" + path.strip("/"),
              "path_lower": "/" + path.strip("/").lower(), "id": "id:" + hashlib.md5(path.encode()).hexdigest()}
        if os.path.isdir(full):
            md[".tag"] = "folder"
        else:
            md.update({".tag": "file", "size": st.st_size, "server_modified": when, "client_modified": when,
                       "rev": hashlib.md5(open(full, "rb").read()).hexdigest()[:9]})
        return md

    def do_GET(self):
        if self.path.startswith("/1/oauth2/authorize"):
            return self.authorize()
        self.send(404, {"error": "not_found"})

    def do_POST(self):
        raw = self.body()
        route = self.path.split("?")[0]
        if route == "/1/oauth2/token":
            return self.token(raw)
        if not self.authorized():
            return
        arg = json.loads(self.headers.get("Dropbox-API-Arg") or (raw if raw[:1] == b"{" else b"{}"))
        try:
            self.route(route, raw, arg)
        except FileNotFoundError:
            self.send(409, {"error_summary": "path/not_found/", "error": {".tag": "path"}})

    def route(self, route, raw, arg):
        if route == "/2/users/get_current_account":
            return self.send(200, {"account_id": "dbid:1", "name": {"display_name": "Stub User"}, "email": "user@example.invalid"})
        if route == "/2/users/get_space_usage":
            used = sum(os.path.getsize(os.path.join(d, f)) for d, _, fs in os.walk(self.root) for f in fs)
            return self.send(200, {"used": used, "allocation": {".tag": "individual", "allocated": QUOTA}})
        if route in ("/2/files/list_folder", "/2/files/list_folder/continue"):
            path = arg.get("path", "")
            full = self.local(path)
            if not os.path.isdir(full):
                raise FileNotFoundError(path)
            entries = [self.meta(path.rstrip("/") + "/" + n) for n in sorted(os.listdir(full))]
            return self.send(200, {"entries": entries, "cursor": "", "has_more": False})
        if route == "/2/files/upload":
            with open(self.local(arg["path"]), "wb") as f:
                f.write(raw)
            return self.send(200, self.meta(arg["path"]))
        if route == "/2/files/upload_session/start":
            sid = os.urandom(6).hex()
            sessions[sid] = bytearray(raw)
            return self.send(200, {"session_id": sid})
        if route == "/2/files/upload_session/append_v2":
            sessions[arg["cursor"]["session_id"]] += raw
            return self.send(200, b"null")
        if route == "/2/files/upload_session/finish":
            data = sessions.pop(arg["cursor"]["session_id"]) + raw
            with open(self.local(arg["commit"]["path"]), "wb") as f:
                f.write(data)
            return self.send(200, self.meta(arg["commit"]["path"]))
        if route == "/2/files/download":
            with open(self.local(arg["path"]), "rb") as f:
                data = f.read()
            return self.send(200, data, "application/octet-stream", {"Dropbox-API-Result": json.dumps(self.meta(arg["path"]))})
        if route == "/2/files/create_folder":
            os.makedirs(self.local(arg["path"]))
            md = self.meta(arg["path"])
            del md[".tag"]
            return self.send(200, md)
        if route == "/2/files/delete":
            md = self.meta(arg["path"])
            full = self.local(arg["path"])
            shutil.rmtree(full) if os.path.isdir(full) else os.remove(full)
            return self.send(200, md)
        if route in ("/2/files/move", "/2/files/copy"):
            src, dst = self.local(arg["from_path"]), self.local(arg["to_path"])
            if not os.path.exists(src):
                raise FileNotFoundError(src)
            if route.endswith("move"):
                shutil.move(src, dst)
            elif os.path.isdir(src):
                shutil.copytree(src, dst)
            else:
                shutil.copy2(src, dst)
            return self.send(200, self.meta(arg["to_path"]))
        if route == "/2/sharing/create_shared_link_with_settings":
            self.meta(arg["path"])
            return self.send(200, {"url": "https://www.dropbox.com/s/" + hashlib.md5(arg["path"].encode()).hexdigest()})
        self.send(404, {"error": "unknown"})


if __name__ == "__main__":
    serve(Handler)
