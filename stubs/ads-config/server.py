# Stand-in for the ads-config server: on 127.0.0.1, answers GET .../NAME with the file NAME beside
# it. The game reaches it through http_proxy, so the request keeps the address written in the code.
import http.server, os, sys

HERE = os.path.dirname(os.path.abspath(__file__))


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = os.path.join(HERE, os.path.basename(self.path.split("?")[0]))
        if not path.endswith(".php") or not os.path.isfile(path):
            self.send_error(404)
            return
        body = open(path, "rb").read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


server = http.server.HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8080), Handler)
print("listening", server.server_port, flush=True)
server.serve_forever()
