#!/usr/bin/env python3
"""Stand-in for the outside services the back end calls that can't run here (cloud IAM,
later the cloud file service, Alfresco, IGCP, gtrial). Python 3 standard library only.

    python3 stubs/server.py [--port 8090] [--state stubs/state]

Listens on 127.0.0.1. Each part sits under its own path prefix (PARTS below) and keeps
its state as JSON files in the state dir, so it survives restarts.
"""
import argparse, json, os, secrets, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
STATE = os.path.join(HERE, 'state')
LOCK = threading.Lock()


def load(name, default):
    try:
        with open(os.path.join(STATE, name), encoding='utf-8') as f:
            return json.load(f)
    except (FileNotFoundError, ValueError):
        return default


def save(name, data):
    path = os.path.join(STATE, name)
    with open(path + '.tmp', 'w', encoding='utf-8') as f:
        json.dump(data, f, ensure_ascii=False, indent=1)
    os.replace(path + '.tmp', path)


class Reply(Exception):
    """Raise to answer with a status other than 200."""
    def __init__(self, status, message):
        super().__init__(message)
        self.status, self.body = status, {'Message': message}


# ---- /iam: cloud IAM sign-in (users from users.json, tokens it issued in tokens.json) ----

def iam_users():
    with open(os.path.join(HERE, 'users.json'), encoding='utf-8') as f:
        return json.load(f)


def iam_public(user):
    return {k: v for k, v in user.items() if k != 'Password'}


def iam_token(req):
    body = req.json()
    user = next((u for u in iam_users() if u['UserName'] == body.get('UserName')
                 and u['Password'] == body.get('Password')), None)
    if not user:
        raise Reply(401, 'user name or password is wrong')
    token = secrets.token_hex(16)
    with LOCK:
        tokens = load('tokens.json', {})
        tokens[token] = user['UserId']
        save('tokens.json', tokens)
    return {'AccessToken': token, 'UserId': user['UserId']}


def iam_user(req):
    user_id = load('tokens.json', {}).get(req.headers.get('AccessToken', ''))
    user = next((u for u in iam_users() if user_id and u['UserId'] == user_id), None)
    if not user:
        raise Reply(401, 'access token is unknown')
    return iam_public(user)


# prefix -> {(method, rest of path): handler(req) -> JSON-able}
PARTS = {
    '/iam': {('POST', '/token'): iam_token, ('GET', '/user'): iam_user},
}


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def json(self):
        n = int(self.headers.get('Content-Length') or 0)
        try:
            data = json.loads(self.rfile.read(n) or b'{}')
        except ValueError:
            raise Reply(400, 'body is not JSON')
        if not isinstance(data, dict):
            raise Reply(400, 'body must be a JSON object')
        return data

    def handle_any(self):
        path = self.path.split('?', 1)[0].rstrip('/')
        status, body = 404, {'Message': 'no such endpoint: ' + path}
        for prefix, routes in PARTS.items():
            if path == prefix or path.startswith(prefix + '/'):
                func = routes.get((self.command, path[len(prefix):]))
                if func:
                    try:
                        status, body = 200, func(self)
                    except Reply as r:
                        status, body = r.status, r.body
                    except Exception as e:  # keep serving; tell the caller
                        status, body = 500, {'Message': '%s: %s' % (type(e).__name__, e)}
        data = json.dumps(body, ensure_ascii=False).encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'application/json; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    do_GET = do_POST = do_PUT = do_DELETE = handle_any


def main():
    global STATE
    ap = argparse.ArgumentParser(description='stand-in for outside services')
    ap.add_argument('--port', type=int, default=8090)
    ap.add_argument('--state', default=STATE)
    args = ap.parse_args()
    STATE = os.path.abspath(args.state)
    os.makedirs(STATE, exist_ok=True)
    srv = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    print('stubs on http://127.0.0.1:%d (state %s)' % (args.port, STATE), flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
