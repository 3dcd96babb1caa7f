#!/usr/bin/env python3
"""Stand-in for the portal server that issues euz:// start links and answers the client.

Binds 127.0.0.1 only. Start links are signed with the development key (euz_dev_server.pfx);
JSON follows the client's DTOs as Newtonsoft writes and reads them (PascalCase names, enums as
numbers, byte[] as base64). Every request after the link needs the session's cookies and the
X-XSRF-TOKEN header.

    python3 server.py --port 8089 [--documents a.pdf b.pdf ...] [--copies 3]
        [--nexus-min-version 6.0 --nexus-setup FILE] [--client-latest 1.1.0 --client-notes TEXT]
        [--client-downgrade 0.9.0] [--client-required 2.0.0]

GET /link?m=Sig|PaidPrint|DocumentPrint|AllDocumentPrint|SystemCheck&p=EINREICHEN&d=1&show=0
answers a fresh link (fail=init makes the initialization fail; u=URL signs another address).
"""
import argparse
import base64
import datetime
import hashlib
import json
import os
import secrets
import threading
import urllib.parse
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

from cryptography import x509
from cryptography.exceptions import InvalidSignature
from cryptography.hazmat.primitives import hashes
from cryptography.hazmat.primitives.asymmetric import padding
from cryptography.hazmat.primitives.serialization import pkcs12

HERE = os.path.dirname(os.path.abspath(__file__))
PENDING, ERROR, INVALID, VALID = 0, 1, 2, 3
MODES = ["Sig", "PaidPrint", "DocumentPrint", "AllDocumentPrint", "SystemCheck"]


def b64(data):
    return base64.b64encode(data).decode()


def version(text):
    return tuple(int(p) for p in text.split(".") if p.isdigit()) if text else ()


class Session:
    def __init__(self, mode, process, demo, show, fail):
        self.mode, self.process, self.demo, self.show, self.fail = mode, process, demo, show, fail
        self.xsrf = secrets.token_hex(16)
        self.closed = False
        self.checks = {}
        self.remaining = {}
        self.downloads = 0


class Server(ThreadingHTTPServer):
    def __init__(self, args):
        super().__init__(("127.0.0.1", args.port), Handler)
        self.args = args
        self.base = "http://127.0.0.1:%d" % args.port
        with open(os.path.join(HERE, "euz_dev_server.pfx"), "rb") as f:
            self.key = pkcs12.load_key_and_certificates(f.read(), b"")[0]
        self.documents = [(os.path.basename(p), open(p, "rb").read()) for p in args.documents]
        self.sessions = {}
        self.lock = threading.Lock()

    def make_link(self, mode, process="EINREICHEN", demo=False, show=True, fail=None, url=None):
        sid = secrets.token_hex(12)
        session = Session(mode, process, demo, show, fail)
        self.sessions[sid] = session
        expiry = (datetime.datetime.now() + datetime.timedelta(hours=1)).strftime("%Y-%m-%dT%H:%M:%S")
        query = urllib.parse.urlencode([("u", url or self.base + "/init"), ("m", mode), ("x", expiry),
                                        ("d", "1" if demo else "0"), ("t", sid + ":" + session.xsrf), ("p", process)])
        data = query.encode()
        signature = self.key.sign(data, padding.PKCS1v15(), hashes.SHA256())
        mixed = bytes(b ^ signature[i % len(signature)] for i, b in enumerate(data))
        return "euz://" + base64.urlsafe_b64encode(signature + mixed).decode().rstrip("=")

    def print_documents(self, mode):
        """Documents of a print mode as (id, file name, bytes, suggested copies, all copies)."""
        docs, copies = self.documents, self.args.copies
        if mode == "PaidPrint":
            copy = docs[1] if len(docs) > 1 else docs[0]
            return [("original", docs[0][0], docs[0][1], 1, 1), ("kopie", copy[0], copy[1], copies, copies)]
        if mode == "DocumentPrint":
            return [("doc1", docs[0][0], docs[0][1], copies, copies)]
        return [("doc%d" % (i + 1), name, data, min(i + 1, copies), copies) for i, (name, data) in enumerate(docs)]


class Handler(BaseHTTPRequestHandler):
    server_version = "EuzStandIn/1.0"

    def log_message(self, fmt, *args):
        print("%s %s" % (self.address_string(), fmt % args), flush=True)

    def reply(self, status, body=None, content_type="application/json", headers=()):
        data = body if isinstance(body, bytes) else json.dumps(body).encode() if body is not None else b""
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(data)

    def error(self, status, message, errors=()):
        correlation = str(uuid.uuid4())
        print("FEHLER %d: %s (%s)" % (status, message, correlation), flush=True)
        self.reply(status, {"Message": message, "Errors": list(errors), "CorrelationId": correlation})

    def body(self):
        raw = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        return json.loads(raw) if raw else None

    def session(self):
        cookies = dict(c.strip().split("=", 1) for c in (self.headers.get("Cookie") or "").split(";") if "=" in c)
        s = self.server.sessions.get(cookies.get("JSESSIONID"))
        if s is None or cookies.get("XSRF-TOKEN") != s.xsrf or self.headers.get("X-XSRF-TOKEN") != s.xsrf:
            self.error(403, "Die Sitzung ist unbekannt oder das XSRF-Token fehlt.")
            return None
        required = self.server.args.client_required
        found = self.headers.get("X-Client-Version")
        if required and version(found) < version(required):
            self.reply(400, {"FoundVersion": found, "RequiredVersion": required,
                             "InstallLink": self.server.base + "/download/client"},
                       headers=[("X-Error-Type", "IncompatibleClientVersion")])
            return None
        if s.closed:
            self.error(409, "Der Vorgang ist bereits beendet.")
            return None
        return s

    def do_GET(self):
        self.handle_request("GET")

    def do_POST(self):
        self.handle_request("POST")

    def handle_request(self, method):
        url = urllib.parse.urlparse(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        parts = url.path.strip("/").split("/")
        if method == "GET" and parts == ["link"]:
            mode = query.get("m", "Sig")
            link = self.server.make_link(mode, query.get("p", "EINREICHEN"), query.get("d") == "1",
                                         query.get("show") != "0", query.get("fail"), query.get("u"))
            return self.reply(200, link.encode(), "text/plain")
        with self.server.lock:
            s = self.session()
            if s is None:
                return
            route = getattr(self, "%s_%s" % (method.lower(), parts[0].replace("-", "_")), None)
            if route is None:
                return self.error(404, "Unbekannte Adresse: " + url.path)
            return route(s, parts[1:], query)

    # --- common ---------------------------------------------------------------------------

    def update_dto(self):
        a = self.server.args
        if not (a.client_latest or a.client_downgrade):
            return None
        def version_dto(v, notes=None):
            return {"Link": self.server.base + "/download/client/" + v, "Notes": notes, "SemVersion": v, "VersionString": v}
        return {"AvailableUpdates": [version_dto(a.client_latest, a.client_notes)] if a.client_latest else None,
                "RecommendedDowngrade": version_dto(a.client_downgrade) if a.client_downgrade else None}

    def post_init(self, s, rest, query):
        if s.fail == "init":
            return self.error(500, "Der Vorgang konnte nicht initialisiert werden.", ["Der Antrag wurde nicht gefunden."])
        b = self.server.base
        if s.mode == "Sig":
            name, data = self.server.documents[0]
            self.reply(200, {
                "Update": self.update_dto(),
                "Endpoints": {"PostReportProgress": b + "/progress", "PostReportError": b + "/error",
                              "GetDocument": b + "/document/antrag", "PostSignature": b + "/signature",
                              "PostRequestSignatureCheck": b + "/signature-check", "PostNexusCheck": b + "/nexus-check",
                              "PostTelemetrics": b + "/telemetrics"},
                "ToSign": {"ProcessTitle": name, "SigDateTime": datetime.datetime.now().isoformat(),
                           "InputHash": {"Algorithm": "SHA-256", "Value": b64(hashlib.sha256(data).digest())},
                           "ValidUntil": (datetime.datetime.now() + datetime.timedelta(hours=1)).isoformat(),
                           "ShowDocument": s.show, "DocumentSize": len(data)}})
        else:
            docs = self.server.print_documents(s.mode)
            s.remaining = {d[0]: d[4] for d in docs}
            self.reply(200, {
                "Update": self.update_dto(),
                "Endpoints": {"PostReportProgress": b + "/progress", "PostReportError": b + "/error",
                              "GetDocument": b + "/document", "PostPrintComplete": b + "/print-complete",
                              "GetCheckPrint": b + "/check-print"},
                "DruckInfos": [{"Id": i, "Filename": n, "PaperKind": "A4", "MaxCopies": sug, "AllCopies": all_,
                                "FileSize": len(data), "DownloadLink": b + "/document/" + i}
                               for i, n, data, sug, all_ in docs]})

    def get_document(self, s, rest, query):
        if s.mode == "Sig":
            return self.reply(200, self.server.documents[0][1], "application/pdf")
        for i, name, data, sug, all_ in self.server.print_documents(s.mode):
            if [i] == rest:
                return self.reply(200, data, "application/pdf")
        self.error(404, "Dokument nicht gefunden.")

    def post_progress(self, s, rest, query):
        action = self.body()
        names = ["SIGNING", "CLOSING"] if s.mode == "Sig" else ["PRINTING", "CLOSING"]
        print("Fortschritt: %s" % names[action], flush=True)
        self.reply(200)

    def post_error(self, s, rest, query):
        e = self.body()
        print("Client-Fehler (fatal=%s): %s" % (e.get("Fatal"), e.get("Message")), flush=True)
        self.reply(200)

    def post_telemetrics(self, s, rest, query):
        t = self.body()
        print("Telemetrie [%s] %s" % (t.get("Code"), t.get("Message")), flush=True)
        self.reply(200)

    # --- signature ------------------------------------------------------------------------

    def check_signature(self, s, dto):
        data = self.server.documents[0][1]
        cert_der = base64.b64decode(dto.get("Zertifikat") or "")
        expected = hashlib.sha256(b"SHA-256" + hashlib.sha256(data).digest() + cert_der).digest()
        if base64.b64decode(dto["Eingabe"]["Value"]) != expected:
            return INVALID, "Die signierten Daten passen nicht zum Dokument und Zertifikat."
        result = dto["Ergebnis"]
        if result["Algorithm"] == "DEMO":
            return (VALID, None) if s.demo else (INVALID, "Eine Demo-Signatur ist nur im Demo-Modus zulässig.")
        if result["Algorithm"] != "RSASSA-PSS":
            return INVALID, "Nicht unterstütztes Signaturverfahren: %s" % result["Algorithm"]
        try:
            certificate = x509.load_der_x509_certificate(cert_der)
            certificate.public_key().verify(base64.b64decode(result["Value"]), expected,
                                            padding.PSS(padding.MGF1(hashes.SHA256()), 32), hashes.SHA256())
        except InvalidSignature:
            return INVALID, "Die Signatur ist ungültig."
        except ValueError as e:
            return INVALID, "Das Zertifikat konnte nicht gelesen werden: %s" % e
        return VALID, None

    def post_signature_check(self, s, rest, query):
        b = self.server.base
        if rest:
            s.closed = True
            print("Signaturvorgang abgeschlossen (%s)" % s.process, flush=True)
            return self.reply(200)
        check = str(len(s.checks) + 1)
        s.checks[check] = {"polls": 0, "result": self.check_signature(s, self.body())}
        print("Signaturprüfung %s: %s" % (check, s.checks[check]["result"]), flush=True)
        self.reply(200, {"GetCheckResultURL": "%s/signature-check/%s" % (b, check),
                         "PostFinishProcessURL": "%s/signature-check/%s/finish" % (b, check),
                         "ExpectResultWithinSeconds": 30})

    def get_signature_check(self, s, rest, query):
        check = s.checks.get(rest[0])
        if check is None:
            return self.error(404, "Unbekannte Signaturprüfung.")
        check["polls"] += 1
        status, message = (PENDING, None) if check["polls"] == 1 else check["result"]
        self.reply(200, {"Status": status, "FailMessage": message})

    def post_nexus_check(self, s, rest, query):
        dto = self.body()
        a, b = self.server.args, self.server.base
        installed = dto.get("Versionsnummer")
        print("Nexus-Prüfung: installiert %r, Karte %r" % (installed, dto.get("SmartCardCheck")), flush=True)
        if not a.nexus_min_version or (installed and version(installed) >= version(a.nexus_min_version)):
            return self.reply(200, {"UpdateMessage": None, "UpdateRequired": False, "NexusDownloadInfo": None})
        setup = open(a.nexus_setup, "rb").read()
        eula = open(os.path.join(HERE, "documents", "eula.pdf"), "rb").read()
        self.reply(200, {
            "UpdateMessage": {"Title": "Nexus Personal aktualisieren",
                              "Message": "Für die Signatur wird Nexus Personal %s oder neuer benötigt (installiert: %s). "
                                         "Möchten Sie die neue Version jetzt herunterladen?" % (a.nexus_min_version, installed or "keine"),
                              "OkButton": "Herunterladen", "CancelButton": "Beenden"},
            "UpdateRequired": True,
            "SmartCardSerialNumber": (dto.get("SmartCardCheck") or {}).get("Seriennummer"),
            "NexusDownloadInfo": {"DownloadAvailable": True,
                                  "Eula": {"Link": b + "/nexus/eula", "Size": len(eula)},
                                  "DownloadCountLink": b + "/nexus-download-count",
                                  "Setup": {"Link": b + "/nexus/setup", "Size": len(setup),
                                            "Hash": b64(hashlib.sha256(setup).digest()),
                                            "FileName": "NexusPersonal-%s.msi" % a.nexus_min_version}}})

    def get_nexus(self, s, rest, query):
        path = os.path.join(HERE, "documents", "eula.pdf") if rest == ["eula"] else self.server.args.nexus_setup
        self.reply(200, open(path, "rb").read(), "application/octet-stream")

    def post_nexus_download_count(self, s, rest, query):
        s.downloads += 1
        print("Nexus-Download gezählt (%d): %s" % (s.downloads, self.body()), flush=True)
        self.reply(200)

    # --- printing -------------------------------------------------------------------------

    def get_check_print(self, s, rest, query):
        doc, count = query.get("doc"), int(query.get("count", "0"))
        allowed = count > 0 and s.remaining.get(doc, 0) >= count
        print("Druckfreigabe %s x%d: %s (verbleibend %d)" % (doc, count, allowed, s.remaining.get(doc, 0)), flush=True)
        self.reply(200, {"PrintingAllowed": allowed})

    def post_print_complete(self, s, rest, query):
        dto = self.body()
        if dto["Success"]:
            s.remaining[dto["Id"]] = max(0, s.remaining.get(dto["Id"], 0) - dto["Count"])
        print("Druck abgeschlossen: %s x%d auf %r, Erfolg=%s (verbleibend %d)" % (
            dto["Id"], dto["Count"], dto["Printer"], dto["Success"], s.remaining.get(dto["Id"], 0)), flush=True)
        self.reply(200)


def main():
    p = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    p.add_argument("--port", type=int, default=8089)
    p.add_argument("--documents", nargs="+", default=[os.path.join(HERE, "documents", n) for n in
                                                      ("antrag.pdf", "ursprungszeugnis.pdf", "rechnung.pdf")])
    p.add_argument("--copies", type=int, default=3, help="copies the server allows per document")
    p.add_argument("--nexus-min-version")
    p.add_argument("--nexus-setup", default=os.path.join(HERE, "documents", "eula.pdf"))
    p.add_argument("--client-latest")
    p.add_argument("--client-notes")
    p.add_argument("--client-downgrade")
    p.add_argument("--client-required")
    server = Server(p.parse_args())
    print("Portal-Stand-in auf %s" % server.base, flush=True)
    for mode in MODES:
        print("%s: %s" % (mode, server.make_link(mode)), flush=True)
    print("Sig (Demo): %s" % server.make_link("Sig", demo=True), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
