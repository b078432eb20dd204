#!/usr/bin/env python3
"""Stand-in for the outside services the back end calls that can't run here. Python 3
standard library only.

    python3 stubs/server.py [--port 8090] [--state stubs/state]

Listens on 127.0.0.1. Each part sits under its own path prefix (PARTS below) and keeps
its state as JSON files in the state dir, so it survives restarts:
  /iam   cloud IAM: sign-in tokens, users (users.json + registered ones), PIN, password
  /file  cloud file service: upload tokens, uploads (bytes in state/files), previews
  /igcp  IGCP/GBase platform: site users in IGCP's own format; site roles, reminders and the
         GBase sync records it is given (igcp.json: kind -> id -> record)
  /alfresco  Alfresco document library: folders (alfresco.json) with their node ids
  /gtrial  gtrial recruit service: subjects synced to it (gtrial.json, by original_patient_id)
"""
import argparse, json, os, secrets, threading, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl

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


# ---- /iam: cloud IAM (users.json + registered.json; tokens, passwords, pins it keeps) ----

def iam_users():
    with open(os.path.join(HERE, 'users.json'), encoding='utf-8') as f:
        return json.load(f) + load('registered.json', [])


def iam_public(user):
    return {k: v for k, v in user.items() if k != 'Password'}


def iam_password(user):
    return load('passwords.json', {}).get(user['UserId'], user['Password'])


def token_user(req):
    user_id = load('tokens.json', {}).get(req.headers.get('AccessToken', ''))
    user = next((u for u in iam_users() if user_id and u['UserId'] == user_id), None)
    if not user:
        raise Reply(401, 'access token is unknown')
    return user


def iam_token(req):
    body = req.json()
    user = next((u for u in iam_users() if u['UserName'] == body.get('UserName')
                 and iam_password(u) == body.get('Password')), None)
    if not user:
        raise Reply(401, 'user name or password is wrong')
    token = secrets.token_hex(16)
    with LOCK:
        tokens = load('tokens.json', {})
        tokens[token] = user['UserId']
        save('tokens.json', tokens)
    return {'AccessToken': token, 'UserId': user['UserId']}


def iam_user(req):
    user, tenant = token_user(req), req.query().get('tenantId')
    if tenant and tenant != user['TenantId']:
        raise Reply(403, 'user is not in tenant ' + tenant)
    return iam_public(user)


def iam_list(req):
    q, users = req.query(), iam_users()
    if 'ids' in q:
        by_id = {u['UserId']: u for u in users}
        found = [by_id[i] for i in q['ids'].split(',') if i in by_id]
        keep = q.get('includeDisabled') == 'true'
        return [iam_public(u) for u in found if keep or u.get('Enabled') is not False]
    tenant, study, site = token_user(req)['TenantId'], q.get('studyId'), q.get('siteId')
    return [iam_public(u) for u in users if u.get('TenantId') == tenant
            and (not study or study in u.get('Studies', {}))
            and (not study or not site or site in u.get('Studies', {}).get(study, []))]


def iam_pin(req):
    user, _ = token_user(req), req.json()
    with LOCK:
        pins = load('pins.json', {})
        pins[user['UserId']] = '%06d' % secrets.randbelow(10 ** 6)
        save('pins.json', pins)
    return {'Message': 'PIN sent'}


def iam_pin_verify(req):
    user, pin = token_user(req), str(req.json().get('Pin', ''))
    with LOCK:
        pins = load('pins.json', {})
        if not pin or pins.get(user['UserId']) != pin:
            raise Reply(400, 'PIN is wrong')
        del pins[user['UserId']]
        save('pins.json', pins)
    return {'Message': 'PIN verified'}


def iam_change_password(req):
    user, body = token_user(req), req.json()
    if body.get('OldPassword') != iam_password(user):
        raise Reply(400, 'old password is wrong')
    if not body.get('NewPassword'):
        raise Reply(400, 'new password is empty')
    with LOCK:
        passwords = load('passwords.json', {})
        passwords[user['UserId']] = body['NewPassword']
        save('passwords.json', passwords)
    return {'Message': 'password changed'}


def iam_verify_password(req):
    if req.json().get('Password') != iam_password(token_user(req)):
        raise Reply(400, 'password is wrong')
    return {'Message': 'password verified'}


def iam_register(req):
    body = req.json()
    if not body.get('UserName') or not body.get('Password'):
        raise Reply(400, 'UserName and Password are required')
    user = {'UserId': str(uuid.uuid4())}
    user.update((k, body.get(k, '')) for k in ('UserName', 'Name', 'Password', 'Email',
                                               'Phone', 'TenantId', 'TenantName'))
    user.update(Image='', Enabled=body.get('Enabled', True), Studies=body.get('Studies') or {})
    with LOCK:
        if any(u['UserName'] == user['UserName'] for u in iam_users()):
            raise Reply(409, 'user name exists: ' + user['UserName'])
        save('registered.json', load('registered.json', []) + [user])
    return {'UserId': user['UserId']}


# ---- /file: cloud file service (file_tokens.json, files.json, bytes in state/files) ----

def file_info(req, info):
    return dict(info, PreviewUrl='%s/file/preview?id=%s' % (req.base(), info['Id']))


def file_token(req):
    user, control = token_user(req), req.json().get('ControlId')
    token = secrets.token_hex(16)
    with LOCK:
        tokens = load('file_tokens.json', {})
        tokens[token] = {'ControlId': control, 'UserId': user['UserId']}
        save('file_tokens.json', tokens)
    return {'Token': token, 'UploadUrl': '%s/file/upload?token=%s' % (req.base(), token)}


def file_upload(req):
    q = req.query()
    grant = load('file_tokens.json', {}).get(q.get('token', ''))
    if not grant:
        raise Reply(401, 'upload token is unknown')
    data, file_id = req.raw(), str(uuid.uuid4())
    os.makedirs(os.path.join(STATE, 'files'), exist_ok=True)
    with open(os.path.join(STATE, 'files', file_id), 'wb') as f:
        f.write(data)
    info = {'Id': file_id, 'Name': q.get('name', ''), 'Size': len(data), **grant}
    with LOCK:
        files = load('files.json', {})
        files[file_id] = info
        save('files.json', files)
    return file_info(req, info)


def file_list(req):
    files = load('files.json', {})
    ids = [i for i in req.query().get('ids', '').split(',') if i in files]
    return [file_info(req, files[i]) for i in ids]


def file_preview(req):
    file_id = req.query().get('id', '')
    if file_id not in load('files.json', {}):
        raise Reply(404, 'no such file: ' + file_id)
    with open(os.path.join(STATE, 'files', file_id), 'rb') as f:
        return f.read()  # bytes: sent as application/octet-stream


# ---- /igcp: IGCP/GBase platform (site users from the IAM users, in IGCP's format) ----

def igcp_site_users(req):
    site = req.query().get('siteId')
    return [{'id': u['UserId'], 'account': u['UserName'], 'real_name': u.get('Name'),
             'email': u.get('Email'), 'mobile': u.get('Phone'), 'site_id': u['TenantId']}
            for u in iam_users() if site and u.get('TenantId') == site]


def igcp_store(kind, rec, key='Id'):
    with LOCK:
        data = load('igcp.json', {})
        records = data.setdefault(kind, {})
        rec_id = str(rec.get(key) or len(records) + 1)
        records[rec_id] = rec
        save('igcp.json', data)
    return {'code': 0, 'id': rec_id}


def igcp_sync_data(req):
    mjson = req.json().get('mjson') or {}
    if not mjson.get('stype') or not isinstance(mjson.get('sdata'), dict):
        raise Reply(400, 'mjson needs stype and sdata')
    return igcp_store(mjson['stype'], mjson['sdata'])


def igcp_add(kind):
    def add(req):
        rec = req.json()
        if not rec.get('Name'):
            raise Reply(400, 'Name is required')
        return igcp_store(kind, dict(rec, Id=rec.get('Id') or str(uuid.uuid4())))
    return add


def igcp_list(kind):
    return list(load('igcp.json', {}).get(kind, {}).values())


def igcp_reminds(req):
    q = req.query()
    size, index = int(q.get('pageSize') or 20), max(int(q.get('pageIndex') or 1), 1)
    items = igcp_list('remind')
    return {'List': items[(index - 1) * size:index * size], 'TotalCount': len(items)}


# ---- /alfresco: Alfresco document library (folders in alfresco.json, node id -> folder) ----

def alf_entry(node):
    return {'entry': dict(node, isFolder=True)}


def alf_children(req):
    parent = req.query().get('parentId', '-root-')
    nodes = load('alfresco.json', {})
    if req.command == 'GET':
        return {'list': {'entries': [alf_entry(n) for n in nodes.values() if n['parentId'] == parent]}}
    name = str(req.json().get('name') or '').strip()
    if not name:
        raise Reply(400, 'name is required')
    if parent != '-root-' and parent not in nodes:
        raise Reply(404, 'no such node: ' + parent)
    with LOCK:
        nodes = load('alfresco.json', {})
        node = next((n for n in nodes.values() if n['parentId'] == parent and n['name'] == name), None)
        if not node:
            node = {'id': str(uuid.uuid4()), 'name': name, 'parentId': parent,
                    'nodeType': req.json().get('nodeType', 'cm:folder')}
            nodes[node['id']] = node
            save('alfresco.json', nodes)
    return alf_entry(node)


# ---- /gtrial: recruit service (subjects in gtrial.json by original_patient_id) ----

def gtrial_sync(req):
    datas = req.json().get('datas')
    if not isinstance(datas, list) or not all(isinstance(d, dict) and d.get('original_patient_id') for d in datas):
        raise Reply(400, 'datas must be a list of subjects with original_patient_id')
    with LOCK:
        subjects = load('gtrial.json', {})
        subjects.update({d['original_patient_id']: d for d in datas})
        save('gtrial.json', subjects)
    return {'code': 0, 'msg': 'ok', 'count': len(datas)}


# prefix -> {(method, rest of path): handler(req) -> JSON-able, or bytes for raw data}
PARTS = {
    '/iam': {('POST', '/token'): iam_token, ('GET', '/user'): iam_user,
             ('GET', '/users'): iam_list, ('POST', '/users'): iam_register,
             ('POST', '/pin'): iam_pin, ('POST', '/pin/verify'): iam_pin_verify,
             ('POST', '/password'): iam_change_password,
             ('POST', '/password/verify'): iam_verify_password},
    '/file': {('POST', '/token'): file_token, ('POST', '/upload'): file_upload,
              ('GET', '/files'): file_list, ('GET', '/preview'): file_preview},
    '/igcp': {('GET', '/site/users'): igcp_site_users,
              ('GET', '/site/roles'): lambda req: [r for r in igcp_list('role') if r.get('SiteId') == req.query().get('siteId')],
              ('POST', '/site/roles'): igcp_add('role'),
              ('GET', '/remind/list'): igcp_reminds, ('POST', '/remind'): igcp_add('remind'),
              ('POST', '/api/gbase/task/sync_ctms_task'): lambda req: igcp_store('task', req.json(), 'other_id'),
              ('POST', '/api/gbase/table/sync_ctms_data'): igcp_sync_data},
    '/alfresco': {('GET', '/nodes/children'): alf_children, ('POST', '/nodes/children'): alf_children},
    '/gtrial': {('POST', '/recruit/sync_subject'): gtrial_sync},
}


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def raw(self):
        return self.body

    def query(self):
        return dict(parse_qsl(self.path.partition('?')[2]))

    def base(self):
        return 'http://' + self.headers.get('Host', '')

    def json(self):
        try:
            data = json.loads(self.raw() or b'{}')
        except ValueError:
            raise Reply(400, 'body is not JSON')
        if not isinstance(data, dict):
            raise Reply(400, 'body must be a JSON object')
        return data

    def handle_any(self):
        self.body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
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
        raw = isinstance(body, bytes)
        data = body if raw else json.dumps(body, ensure_ascii=False).encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', 'application/octet-stream' if raw
                         else 'application/json; charset=utf-8')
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
