#!/usr/bin/env python3
"""Writes sample.bvp, a small project archive for Belvatia Viewer: three points, plain coloured views,
image, point and web hotspots, comments and a map background.

An archive is a header, then the entries' bytes one after another. The header starts with its own
length in bytes (this word included) and lists each entry as: name length, name (UTF-8), offset of its
bytes after the header, size; all numbers are 32-bit big-endian. The project document is the entry whose
name ends in ".flys"; each point's file is the entry named as the point's id; images are entries named
as the views and the background name them."""
import struct, zlib, os

NONE = '99999999N999999999W'
A, B, C = '37774000N122419000W', '37774500N122419000W', '37774500N122418500W'
SIDES = ['north', 'east', 'south', 'west']


def png(width, height, rgb):
    row = b'\0' + bytes(rgb) * width
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(row * height)) + chunk(b'IEND', b''))


def box(index, x1, y1, x2, y2, kind, link=None, text=None, comments=None):
    xml = '<box%d><x1>%s</x1><y1>%s</y1><x2>%s</x2><y2>%s</y2><dir>%d</dir>' % (index, x1, y1, x2, y2, kind)
    if link: xml += '<link>%s</link>' % link
    if text: xml += '<text>%s</text>' % text
    if comments: xml += '<comments>%s</comments>' % comments
    return xml + '</box%d>' % index


def point(name, views, boxes):
    xml = '<?xml version="1.0" encoding="utf-8"?><point><version>1.5</version><name>%s</name><filetype>flyfile</filetype>' % name
    for side in SIDES:
        image, viewname, comment = views[side]
        spots = boxes.get(side, [])
        xml += '<%s><img>%s</img><com>%s</com><viewname>%s</viewname><clr number="%d">%s</clr></%s>' % (
            side, image, comment, viewname, len(spots), ''.join(spots), side)
    return (xml + '</point>').encode('utf-8')


def views(prefix, comments):
    return dict((side, ('%s-%s.png' % (prefix, side), side.capitalize(), comments[i])) for i, side in enumerate(SIDES))


entries = []
entries.append(('sample.flys', ('''<?xml version="1.0" encoding="utf-8"?>
<project>
  <filetype>project</filetype>
  <version>1.0</version>
  <name>Sample Walk</name>
  <background>map.png</background>
  <backgroundbox><x1>122419500</x1><y1>37775000</y1><x2>122418000</x2><y2>37773500</y2></backgroundbox>
  <gps>1</gps>
  <number>3</number>
  <default><name>%(A)s</name><direction>1</direction></default>
  <mapsize>5280</mapsize>
  <imagesize>800</imagesize>
  <aspectratio>1</aspectratio>
  <records>
    <record name="%(A)s">%(A)s 0 %(B)s %(N)s %(N)s %(N)s fountain 1 - - 1 2 3 4</record>
    <record name="%(B)s">%(B)s 0 %(N)s %(C)s %(A)s %(N)s gate 1 - - 1 2 3 4</record>
    <record name="%(C)s">%(C)s 0 %(N)s %(N)s %(N)s %(B)s garden 1 - - 1 2 3 4</record>
  </records>
</project>''' % {'A': A, 'B': B, 'C': C, 'N': NONE}).encode('utf-8')))
entries.append((A, point('Fountain Square', views('a', ['The fountain, with the north gate behind it.', 'A bench.', 'The lawn.', 'A hedge.']), {
    'north': [box(0, -0.6, 0.6, -0.3, 0.3, 0, text='Fountain detail', comments='Carved in 1890.\nRestored in 1990.'),
              box(1, 0.3, 0.6, 0.6, 0.3, 1, link=C),
              box(2, -0.15, -0.3, 0.15, -0.6, 5, link='http://www.example.com/fountain.html')]})))
entries.append((B, point('North Gate', views('b', ['The gate is shut.', 'The path to the east garden.', 'Back to the fountain.', 'A wall.']), {})))
entries.append((C, point('East Garden', views('c', ['Roses.', 'Tulips.', 'Daisies.', 'The path back to the gate.']), {})))
colours = {'a': [(200, 60, 60), (60, 200, 60), (60, 60, 200), (200, 200, 60)],
           'b': [(200, 60, 200), (60, 200, 200), (120, 120, 120), (240, 160, 60)],
           'c': [(160, 60, 240), (60, 160, 60), (240, 120, 160), (100, 60, 30)]}
for prefix, rgbs in sorted(colours.items()):
    for side, rgb in zip(SIDES, rgbs):
        entries.append(('%s-%s.png' % (prefix, side), png(300, 200, rgb)))
entries.append(('map.png', png(200, 200, (210, 235, 200))))

header, offset = b'', 0
for name, data in entries:
    encoded = name.encode('utf-8')
    header += struct.pack('>I', len(encoded)) + encoded + struct.pack('>II', offset, len(data))
    offset += len(data)
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'sample.bvp'), 'wb') as archive:
    archive.write(struct.pack('>I', len(header) + 4) + header + b''.join(data for name, data in entries))
