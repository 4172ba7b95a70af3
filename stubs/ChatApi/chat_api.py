# Stand-in for the AI content API that TELRANOR's ADProductService (IADProductService.GenerateAdContent) calls.
# Listens on 127.0.0.1:<port>; each POST {"Message": "..."} is answered with {"ADContent": ["..."]},
# content built from that message. Usage: python3 chat_api.py <port>
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def answer(message):
    words = message.split()
    if not words:
        return "Bạn chưa nhập câu hỏi."
    key = max(words, key=len)
    return "Về “%s”: câu hỏi có %d từ, từ khóa chính là “%s”." % (message.strip(), len(words), key)


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        request = json.loads(self.rfile.read(length) or b"{}")
        body = json.dumps({"ADContent": [answer(request.get("Message") or "")]}).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
