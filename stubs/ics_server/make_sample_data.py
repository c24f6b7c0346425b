#!/usr/bin/env python3
"""Makes the sample data that the ICS server stand-in (ics_server.py) serves: a manifest and short
recordings written at run time (WAV by Python, .spx by speexenc with the comment fields Firecracker
reads, .mp3 by lame), plus records that end in each skipped reason and one whose download fails.

Usage: make_sample_data.py DIR [seconds per recording]
"""
import math
import os
import struct
import subprocess
import sys
import wave

CALLS = [  # csn, inmate id, inmate name, date, time, called number, station
    ('100001', 'A1234', 'John Doe', '20260105', '101500', '5551234567', 'ST01'),
    ('100002', 'B2345', 'Jim Roe', '20260106', '111600', '5552345678', 'ST02'),
    ('100003', 'C3456', 'Joe Poe', '20260107', '121700', '5553456789', 'ST03'),
]


def dest(call):
    return '_'.join((call[0], call[1], call[3], call[4], call[5], call[6]))


def write_wav(path, seconds, pitch):
    with wave.open(path, 'wb') as w:
        w.setnchannels(1)
        w.setsampwidth(2)
        w.setframerate(8000)
        w.writeframes(b''.join(struct.pack('<h', int(8000 * math.sin(2 * math.pi * pitch * i / 8000)))
                               for i in range(int(8000 * seconds))))


def cdr(csn, dest_name, url, formats, reason='', annotations=''):
    parts = ['    <cdr>', '      <csn>%s</csn>' % csn, '      <dest>%s</dest>' % dest_name, '      <url>%s</url>' % url]
    parts += ['      <format>%s</format>' % f for f in formats]
    if reason:
        parts.append('      <reason>%s</reason>' % reason)
    if annotations:
        parts.append('      <annotations>%s</annotations>' % annotations)
    parts.append('    </cdr>')
    return '\n'.join(parts)


def main():
    folder = sys.argv[1]
    seconds = float(sys.argv[2]) if len(sys.argv) > 2 else 2
    recordings = os.path.join(folder, 'recordings')
    annotations = os.path.join(folder, 'annotations')
    os.makedirs(recordings, exist_ok=True)
    os.makedirs(annotations, exist_ok=True)
    records = []
    for n, call in enumerate(CALLS):
        base = os.path.join(recordings, dest(call))
        write_wav(base + '.wav', seconds, 300 + 100 * n)
        offhook = '%s-%s-%s %s:%s:%s' % (call[3][:4], call[3][4:6], call[3][6:], call[4][:2], call[4][2:4], call[4][4:])
        comments = ['csn=' + call[0], 'offhook=' + offhook, 'inmate_id=' + call[1], 'inmate_name=' + call[2],
                    'dialed_number=' + call[5], 'station_id=' + call[6], 'speex_params=8000']
        subprocess.run(['speexenc', '--quiet'] + sum((['--comment', c] for c in comments), []) + [base + '.wav', base + '.spx'], check=True)
        subprocess.run(['lame', '--quiet', base + '.wav', base + '.mp3'], check=True)
        # the last call is offered as mp3 only, so its annotation (preamble) is fetched too
        records.append(cdr(call[0], dest(call), '{base}/recording?dest=' + dest(call), ['mp3'] if n == len(CALLS) - 1 else ['spx', 'wav', 'mp3'],
                           annotations='{base}/annotation?id=' + call[0]))
    write_wav(os.path.join(annotations, 'preamble.wav'), 0.5, 800)
    subprocess.run(['lame', '--quiet', os.path.join(annotations, 'preamble.wav'), os.path.join(annotations, CALLS[-1][0] + '.mp3')], check=True)
    os.remove(os.path.join(annotations, 'preamble.wav'))

    records.append(cdr('100004', '../100004_D4567_20260108_131800_5554567890_ST04', '{base}/recording?dest=100004', ['spx']))
    records.append(cdr('100005', dest(CALLS[0]), '{base}/recording?dest=' + dest(CALLS[0]), ['spx']))
    records.append(cdr('100006', '100006_E5678_20260109_141900_5555678901_ST06', 'not a url', ['spx']))
    records.append(cdr('100007', '100007_F6789_20260110_152000_5556789012_ST07', '{base}/recording?dest=100007', [], 'Recording not available'))
    records.append(cdr('100008', '100008_G7890_20260111_162100_5557890123_ST08', '{base}/recording?dest=100008_G7890_20260111_162100_5557890123_ST08', ['spx', 'wav', 'mp3']))
    manifest = '\n'.join(['<?xml version="1.0" encoding="utf-8"?>', '<manifest>', '  <name>ICS_Calls</name>', '  <agency id="1">Sample Agency</agency>',
                          '  <csv_url>{base}/calls.csv?burn=1</csv_url>',
                          '  <feature><annotations id="1" description="Call annotation" category="annotation">1</annotations></feature>',
                          '  <cdrs>'] + records + ['  </cdrs>', '</manifest>', ''])
    with open(os.path.join(folder, 'manifest.xml'), 'w', encoding='utf-8') as f:
        f.write(manifest)


if __name__ == '__main__':
    main()
