#!/usr/bin/env python3
"""Stand-in for the NorvaRia service (a server these machines don't have).

Answers the client's SOAP calls (rpc/encoded, urn:ActionWebService) at /client/v2/api from its
data files (data/users.tsv, data/spots.tsv) and from what clients send, and serves the pages,
spot audio and feedback address the client opens. Only 127.0.0.1 is served.

    python3 server.py --port 8765 [--latest-version 1.0] [--session-seconds 3600] [--state DIR]

Feedback reports are appended to DIR/feedback.txt, and what clients gave (login tokens, anonymous
accounts, uploaded spots, play counts) is kept in DIR/state.json and read back at start. DIR
defaults to a new temporary folder, printed at start.
"""
import argparse
import base64
import html
import json
import http.server
import math
import os
import secrets
import struct
import sys
import tempfile
import threading
import time
import urllib.parse
import xml.etree.ElementTree as ET

SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
ENC = "http://schemas.xmlsoap.org/soap/encoding/"
XSI = "http://www.w3.org/2001/XMLSchema-instance"
NS = "urn:ActionWebService"

# The client's SOAP types, with their fields in order ("T[]" is an array of T).
TYPES = {
    "Result": [("reason", "string"), ("result_code", "int"), ("url", "string")],
    "CheckVersionResponse": [("result", "Result"), ("update_url", "string"), ("changelog_url", "string"),
                             ("update_available", "boolean")],
    "LoginResponse": [("start_url", "string"), ("token", "UserToken")],
    "UserToken": [("id", "int"), ("session", "string"), ("token", "string")],
    "StringResponse": [("val", "string")],
    "DJInfo": [("id", "int"), ("link", "string"), ("name", "string")],
    "SpotInfo": [("spot_title", "string"), ("spot_page", "string"), ("spot_audio", "string"), ("spot_id", "int"),
                 ("dj", "DJInfo"), ("spot_link", "string"), ("spot_flags", "string[]")],
    "GetSpotResponse": [("result", "Result"), ("spot_info", "SpotInfo")],
    "NowPlayingResponse": [("result", "Result"), ("song_link", "string"), ("artist_link", "string"),
                           ("spot_id", "int")],
    "GetFeedbackURLResponse": [("url", "string")],
    "SpotPlaylistResponse": [("result", "Result"), ("spot_ids", "int[]"), ("songs", "SongInfo[]")],
    "SongInfo": [("artist", "string"), ("genre", "string"), ("play_count", "int"), ("album", "string"),
                 ("rating", "int"), ("title", "string"), ("length_in_sec", "int")],
}


class Fault(Exception):
    pass


def read_table(path):
    rows = []
    with open(path, encoding="utf-8") as f:
        for line in f:
            if line.strip() and not line.startswith("#"):
                rows.append(line.rstrip("\n").split("\t"))
    return rows


def tone(seconds, rate=8000):
    """A WAV file of a soft tone: the spot audio the stand-in makes itself."""
    n = int(seconds * rate)
    samples = b"".join(struct.pack("<h", int(8000 * math.sin(2 * math.pi * 440 * i / rate))) for i in range(n))
    return (b"RIFF" + struct.pack("<I", 36 + len(samples)) + b"WAVEfmt " +
            struct.pack("<IHHIIHH", 16, 1, 1, rate, rate * 2, 2, 16) + b"data" + struct.pack("<I", len(samples)) + samples)


class Service:
    def __init__(self, data_dir, state_dir, latest_version, session_seconds):
        self.lock = threading.Lock()
        self.state_dir = state_dir
        self.latest_version = latest_version
        self.session_seconds = session_seconds
        self.users = {int(r[0]): {"email": r[1], "password": r[2], "dj": r[3], "anonymous": False}
                      for r in read_table(os.path.join(data_dir, "users.tsv"))}
        self.spots = {}
        for r in read_table(os.path.join(data_dir, "spots.tsv")):
            self.spots[int(r[0])] = {"title": r[1], "dj": int(r[2]), "artist": r[3], "song": r[4],
                                     "flags": [f for f in r[5].split(",") if f], "audio": tone(float(r[6])),
                                     "plays": 0}
        self.tokens = {}    # token text -> user id
        self.sessions = {}  # session -> (user id, expiry)
        self.state_file = os.path.join(state_dir, "state.json")
        if os.path.exists(self.state_file):
            with open(self.state_file, encoding="utf-8") as f:
                saved = json.load(f)
            self.tokens = saved["tokens"]
            self.users.update({int(i): u for i, u in saved["users"].items()})
            self.spots.update({int(i): dict(s, audio=base64.b64decode(s["audio"])) for i, s in saved["spots"].items()})
            for i, plays in saved["plays"].items():
                self.spots[int(i)]["plays"] = plays

    def save(self):
        """Keeps what clients gave in state.json: tokens, anonymous accounts, uploaded spots, play counts."""
        saved = {"tokens": self.tokens, "users": {i: u for i, u in self.users.items() if u["anonymous"]},
                 "spots": {i: dict(s, audio=base64.b64encode(s["audio"]).decode("ascii"))
                           for i, s in self.spots.items() if s.get("uploaded")},
                 "plays": {i: s["plays"] for i, s in self.spots.items()}}
        with open(self.state_file + ".new", "w", encoding="utf-8") as f:
            json.dump(saved, f)
        os.replace(self.state_file + ".new", self.state_file)

    # -- sessions ---------------------------------------------------------------------------
    def new_session(self, user_id):
        session = secrets.token_hex(16)
        self.sessions[session] = (user_id, time.time() + self.session_seconds)
        return session

    def session_user(self, session):
        entry = self.sessions.get(session or "")
        if entry is None or entry[1] < time.time():
            return None
        return entry[0]

    def user_of(self, token):
        user = self.session_user((token or {}).get("session"))
        if user is None:
            raise Fault("Login required")
        return user

    def login_response(self, base, user_id, token_text):
        return {"start_url": base + "/start?client=1",
                "token": {"id": user_id, "session": self.new_session(user_id), "token": token_text}}

    # -- lookups ----------------------------------------------------------------------------
    def spot_for(self, title, artist):
        """The newest spot for this song, else the newest for every song of its artist; -1 when none."""
        artist = (artist or "").lower()
        title = (title or "").lower()
        for scope in ("song", "artist"):
            for spot_id in sorted(self.spots, reverse=True):
                s = self.spots[spot_id]
                if s["artist"].lower() != artist:
                    continue
                if (scope == "song" and s["song"] and s["song"].lower() == title) or (scope == "artist" and not s["song"]):
                    return spot_id
        return -1

    # -- SOAP calls -------------------------------------------------------------------------
    def call(self, method, a, base):
        with self.lock:
            answer = getattr(self, "do_" + method)(a, base)
            if method in ("Login", "PlayedSpot", "UploadSpot"):
                self.save()
            return answer

    def do_CheckVersion(self, a, base):
        def key(v):
            return [int(p) for p in (v or "0").split(".") if p.isdigit()]
        newer = key(self.latest_version) > key(a.get("version"))
        return "CheckVersionResponse", {"result": {"result_code": 200}, "update_available": newer,
                                        "update_url": base + "/download", "changelog_url": base + "/changelog"}

    def do_Login(self, a, base):
        email, password = a.get("username") or "", a.get("password") or ""
        if email == "" and password == "":
            user_id = max(self.users) + 1
            self.users[user_id] = {"email": "", "password": "", "dj": "Listener %d" % user_id, "anonymous": True}
        else:
            found = [i for i, u in self.users.items() if u["email"].lower() == email.lower() and not u["anonymous"]]
            if not found or self.users[found[0]]["password"] != password:
                raise Fault("Login failed: unknown email address or wrong password")
            user_id = found[0]
        token_text = secrets.token_hex(16)
        self.tokens[token_text] = user_id
        return "LoginResponse", self.login_response(base, user_id, token_text)

    def do_LoginViaToken(self, a, base):
        token = a.get("token") or {}
        if self.tokens.get(token.get("token")) != token.get("id"):
            raise Fault("Invalid token")
        return "LoginResponse", self.login_response(base, token["id"], token["token"])

    def do_Logout(self, a, base):
        self.sessions.pop((a.get("token") or {}).get("session"), None)
        return "boolean", True

    def do_NowPlaying(self, a, base):
        self.user_of(a.get("token"))
        song = a.get("song") or {}
        q = urllib.parse.urlencode({"title": song.get("title") or "", "artist": song.get("artist") or ""})
        return "NowPlayingResponse", {
            "result": {"result_code": 200, "url": base + "/song?" + q + "&client=1"},
            "song_link": base + "/song?" + q,
            "artist_link": base + "/artist?" + urllib.parse.urlencode({"name": song.get("artist") or ""}),
            "spot_id": self.spot_for(song.get("title"), song.get("artist"))}

    def do_GetSpot(self, a, base):
        self.user_of(a.get("token"))
        spot_id = a.get("spot")
        s = self.spots.get(spot_id)
        if s is None:
            return "GetSpotResponse", {"result": {"result_code": 404, "reason": "No such spot"}}
        dj = self.users[s["dj"]]
        return "GetSpotResponse", {"result": {"result_code": 200}, "spot_info": {
            "spot_title": s["title"], "spot_id": spot_id, "spot_flags": s["flags"],
            "spot_page": "%s/spot/%d?client=1" % (base, spot_id), "spot_link": "%s/spot/%d" % (base, spot_id),
            "spot_audio": "%s/audio/%d.wav" % (base, spot_id),
            "dj": {"id": s["dj"], "name": dj["dj"], "link": "%s/dj/%d" % (base, s["dj"])}}}

    def do_PlayedSpot(self, a, base):
        self.user_of(a.get("token"))
        s = self.spots.get(a.get("spot"))
        if s is None:
            return "Result", {"result_code": 404, "reason": "No such spot"}
        s["plays"] += 1
        return "Result", {"result_code": 200}

    def do_SpotPlaylist(self, a, base):
        self.user_of(a.get("token"))
        songs = (a.get("playlist") or {}).get("songs") or []
        return "SpotPlaylistResponse", {"result": {"result_code": 200}, "songs": songs,
                                        "spot_ids": [self.spot_for(s.get("title"), s.get("artist")) for s in songs]}

    def do_UploadSpot(self, a, base):
        user_id = self.user_of(a.get("token"))
        new = a.get("new_spot") or {}
        if self.users[user_id]["anonymous"]:
            return "Result", {"result_code": 403, "reason": "Sign up to upload spots"}
        if not new.get("audio"):
            return "Result", {"result_code": 400, "reason": "The spot has no audio"}
        song = new.get("song_info") or {}
        whole_artist = "artist-contextual" in (new.get("tags") or [])
        spot_id = max(self.spots) + 1
        self.spots[spot_id] = {"title": new.get("spot_title") or "Spot", "dj": user_id, "artist": song.get("artist") or "",
                               "song": "" if whole_artist else (song.get("title") or ""), "flags": [],
                               "audio": new["audio"], "plays": 0, "uploaded": True}
        return "Result", {"result_code": 200, "url": "%s/spot/%d" % (base, spot_id)}

    def do_GetFeedbackUrl(self, a, base):
        return "GetFeedbackURLResponse", {"url": base + "/feedback"}

    def do_GetForgotPasswordUrl(self, a, base):
        return "StringResponse", {"val": base + "/forgot_password"}

    # -- pages ------------------------------------------------------------------------------
    def page(self, path, query, session):
        """(status, body or redirect address) for a page; pages for the client want its session."""
        q = {k: v[0] for k, v in urllib.parse.parse_qs(query, keep_blank_values=True).items()}
        with self.lock:
            user = self.session_user(session)
            if q.get("client") == "1" and user is None and path != "/restart_client":
                return 302, "/restart_client?client=1"
            parts = path.strip("/").split("/")
            if path == "/start":
                return 200, "Welcome to NorvaRia, %s! Play some music." % self.users[user]["dj"]
            if path == "/restart_client":
                return 200, "Your session has ended. NorvaRia is logging you in again."
            if path == "/song":
                spot_id = self.spot_for(q.get("title"), q.get("artist"))
                return 200, "Now playing: %s by %s. %s" % (q.get("title"), q.get("artist"), "Spot: " + self.spots[spot_id]["title"] if spot_id != -1 else "No spot yet.")
            if path == "/artist":
                count = sum(1 for s in self.spots.values() if s["artist"].lower() == (q.get("name") or "").lower())
                return 200, "Artist: %s. Spots: %d" % (q.get("name"), count)
            if len(parts) == 2 and parts[0] == "spot" and parts[1].isdigit() and int(parts[1]) in self.spots:
                s = self.spots[int(parts[1])]
                return 200, "Spot: %s by %s. Played %d times." % (s["title"], self.users[s["dj"]]["dj"], s["plays"])
            if len(parts) == 2 and parts[0] == "dj" and parts[1].isdigit() and int(parts[1]) in self.users:
                dj_id = int(parts[1])
                return 200, "DJ %s has %d spots." % (self.users[dj_id]["dj"], sum(1 for s in self.spots.values() if s["dj"] == dj_id))
            if path in ("/forgot_password", "/download", "/changelog", "/feedback"):
                return 200, {"/forgot_password": "Forgot your password? Enter your email address to get a new one.",
                             "/download": "Download the newest NorvaRia.", "/changelog": "What's new in NorvaRia.",
                             "/feedback": "Send us your feedback."}[path]
            return 404, "Not found"


# -- SOAP encoding ----------------------------------------------------------------------------
def decode(el, ids):
    """The value of an encoded element: follows href, reads arrays, structs and typed text."""
    href = el.get("href")
    if href:
        el = ids[href.lstrip("#")]
    if el.get("{%s}nil" % XSI) in ("true", "1"):
        return None
    children = list(el)
    xtype = (el.get("{%s}type" % XSI) or "").split(":")[-1]
    if el.get("{%s}arrayType" % ENC) is not None or xtype == "Array":
        return [decode(c, ids) for c in children]
    if children:
        return {c.tag.split("}")[-1]: decode(c, ids) for c in children}
    text = el.text or ""
    if xtype in ("int", "long", "short"):
        return int(text)
    if xtype == "boolean":
        return text in ("true", "1")
    if xtype == "base64Binary":
        return base64.b64decode(text)
    return text


def encode(name, typ, value):
    if value is None:
        return ""
    if typ.endswith("[]"):
        item = typ[:-2]
        prefix = "n" if item in TYPES else "xsd"
        return '<%s xsi:type="soapenc:Array" soapenc:arrayType="%s:%s[%d]">%s</%s>' % (
            name, prefix, item, len(value), "".join(encode("item", item, v) for v in value), name)
    if typ in TYPES:
        inner = "".join(encode(f, t, value.get(f)) for f, t in TYPES[typ])
        return '<%s xsi:type="n:%s">%s</%s>' % (name, typ, inner, name)
    if typ == "boolean":
        value = "true" if value else "false"
    return '<%s xsi:type="xsd:%s">%s</%s>' % (name, typ, html.escape(str(value), quote=False), name)


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s" xmlns:soapenc="%s" '
            'xmlns:xsi="%s" xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:n="%s"><soap:Body '
            'soap:encodingStyle="%s">%s</soap:Body></soap:Envelope>' % (SOAP, ENC, XSI, NS, ENC, body)).encode("utf-8")


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.0"
    service = None

    def log_message(self, fmt, *args):
        sys.stderr.write("server: " + fmt % args + "\n")

    def base(self):
        return "http://" + (self.headers.get("Host") or "127.0.0.1:%d" % self.server.server_port)

    def send(self, status, body, content_type="text/html; charset=utf-8", headers=()):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for k, v in headers:
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        path = urllib.parse.urlsplit(self.path).path
        if path == "/feedback":
            fields = {k: v[0] for k, v in urllib.parse.parse_qs(data.decode("utf-8", "replace")).items()}
            with self.service.lock, open(os.path.join(self.service.state_dir, "feedback.txt"), "a", encoding="utf-8") as f:
                f.write("=== feedback %s\n" % time.strftime("%Y-%m-%d %H:%M:%S"))
                for k in ("feedback", "client_version", "itunes_version", "log"):
                    f.write("%s: %s\n" % (k, fields.get(k, "")))
            return self.send(200, b"Thanks for your feedback.")
        if path != "/client/v2/api":
            return self.send(404, b"Not found")
        try:
            body = ET.fromstring(data).find("{%s}Body" % SOAP)
            ids = {el.get("id"): el for el in body.iter() if el.get("id")}
            call = next(el for el in body if el.get("id") is None)
            method = call.tag.split("}")[-1]
            args = {c.tag.split("}")[-1]: decode(c, ids) for c in call}
            if not hasattr(self.service, "do_" + method):
                raise Fault("Unknown method " + method)
            typ, value = self.service.call(method, args, self.base())
            reply = '<n:%sResponse>%s</n:%sResponse>' % (method, encode("return", typ, value), method)
            self.send(200, envelope(reply), "text/xml; charset=utf-8")
        except Fault as e:
            fault = '<soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s</faultstring><detail/></soap:Fault>' % html.escape(str(e))
            self.send(500, envelope(fault), "text/xml; charset=utf-8")

    def do_GET(self):
        parts = urllib.parse.urlsplit(self.path)
        if parts.path.startswith("/audio/") and parts.path.endswith(".wav"):
            spot = self.service.spots.get(int(parts.path[7:-4])) if parts.path[7:-4].isdigit() else None
            if spot is None:
                return self.send(404, b"Not found")
            return self.send(200, spot["audio"], "audio/wav")
        cookies = dict(c.strip().split("=", 1) for c in (self.headers.get("Cookie") or "").split(";") if "=" in c)
        status, text = self.service.page(parts.path, parts.query, cookies.get("_norvaria_id"))
        if status == 302:
            return self.send(302, b"", headers=[("Location", self.base() + text)])
        self.send(status, ("<html><body><p>%s</p></body></html>" % html.escape(text)).encode("utf-8"))


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    p = argparse.ArgumentParser(description="NorvaRia service stand-in")
    p.add_argument("--port", type=int, default=8765)
    p.add_argument("--latest-version", default="1.0", help="the newest client version; a client below it is offered an update")
    p.add_argument("--session-seconds", type=float, default=3600, help="how long a session lasts")
    p.add_argument("--data", default=os.path.join(here, "data"), help="folder of users.tsv and spots.tsv")
    p.add_argument("--state", default=None, help="folder for feedback.txt and state.json (default: a new temporary folder)")
    o = p.parse_args()
    state = o.state or tempfile.mkdtemp(prefix="norvaria-server-")
    os.makedirs(state, exist_ok=True)
    Handler.service = Service(o.data, state, o.latest_version, o.session_seconds)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", o.port), Handler)
    print("NorvaRia service stand-in on http://127.0.0.1:%d/client/v2/api, state in %s" % (server.server_port, state), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
