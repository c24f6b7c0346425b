#!/usr/bin/env python3
"""Stand-in for the ICS web server that Firecracker talks to (a small working replacement).

Serves, from a data folder made by make_sample_data.py:
  /manifest?...                      the manifest (its URLs point back at this server)
  /recording?dest=D&username&auth_key&audiotype=T   recordings/D.T (gzip when asked), 404 if missing
  /calls.csv?...&username&auth_key   a CSV of the manifest's calls
  /call_records.php?buildIndex=1&operation=search&csn_list=A,B&username&auth_key   an index page of those calls
  /annotation?id=CSN&username&auth_key&csn=CSN      (HEAD and GET) annotations/CSN.mp3
A user or auth key other than the pair given on the command line gets 403.

Usage: ics_server.py --port 8088 --data DIR --user bob --key key
"""
import argparse
import gzip
import html
import os
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit


class Handler(BaseHTTPRequestHandler):
    def do_HEAD(self):
        self.handle_request(head=True)

    def do_GET(self):
        self.handle_request(head=False)

    def handle_request(self, head):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        routes = {'/manifest': self.manifest, '/recording': self.recording, '/calls.csv': self.csv,
                  '/call_records.php': self.index, '/annotation': self.annotation}
        route = routes.get(url.path)
        if route is None:
            return self.send(404, b'not found', 'text/plain', head)
        if url.path != '/manifest' and (query.get('username') != self.server.user or query.get('auth_key') != self.server.key):
            return self.send(403, b'forbidden', 'text/plain', head)
        route(query, head)

    def send(self, status, body, content_type, head, gzipped=False):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        if gzipped:
            self.send_header('Content-Encoding', 'gzip')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        if not head:
            self.wfile.write(body)

    def manifest_text(self):
        with open(os.path.join(self.server.data, 'manifest.xml'), encoding='utf-8') as f:
            return f.read().replace('{base}', 'http://127.0.0.1:%d' % self.server.server_port)

    def records(self):
        root = ET.fromstring(self.manifest_text())
        return [dict({child.tag: (child.text or '') for child in cdr}, format='/'.join(f.text for f in cdr.iter('format')))
                for cdr in root.iter('cdr')]

    def manifest(self, query, head):
        self.send(200, self.manifest_text().encode('utf-8'), 'text/xml', head)

    def file(self, path, content_type, head):
        if not os.path.isfile(path):
            return self.send(404, b'no such recording', 'text/plain', head)
        with open(path, 'rb') as f:
            body = f.read()
        wants_gzip = 'gzip' in self.headers.get('Accept-Encoding', '')
        self.send(200, gzip.compress(body) if wants_gzip else body, content_type, head, wants_gzip)

    def recording(self, query, head):
        name = os.path.basename(query.get('dest', '')) + '.' + query.get('audiotype', '')
        self.file(os.path.join(self.server.data, 'recordings', name), 'application/octet-stream', head)

    def annotation(self, query, head):
        name = os.path.basename(query.get('csn', '')) + '.mp3'
        self.file(os.path.join(self.server.data, 'annotations', name), 'audio/mpeg', head)

    def csv(self, query, head):
        lines = ['CSN,Recording,Formats']
        lines += ['%s,%s,%s' % (r.get('csn', ''), r.get('dest', ''), r.get('format', '')) for r in self.records()]
        self.send(200, ('\r\n'.join(lines) + '\r\n').encode('utf-8'), 'text/csv', head)

    def index(self, query, head):
        wanted = query.get('csn_list', '').split(',')
        rows = ''.join('<tr><td>%s</td><td>%s</td></tr>' % (html.escape(r['csn']), html.escape(r.get('dest', '')))
                       for r in self.records() if r.get('csn') in wanted)
        page = '<html><head><title>Call Records</title></head><body><table><tr><th>CSN</th><th>Recording</th></tr>%s</table></body></html>' % rows
        self.send(200, page.encode('utf-8'), 'text/html', head)


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument('--port', type=int, required=True)
    parser.add_argument('--data', required=True)
    parser.add_argument('--user', required=True)
    parser.add_argument('--key', required=True)
    args = parser.parse_args()
    server = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    server.data, server.user, server.key = args.data, args.user, args.key
    server.serve_forever()


if __name__ == '__main__':
    main()
