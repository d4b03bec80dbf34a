# mkromfs_web.py: pack the files of a folder tree into one image file.
# Usage: mkromfs_web.py <folder> <image file>
# Image: uint32 LE entry count, then for each file, sorted by relative path:
# uint16 LE name length, the name in UTF-8 (relative path, '/' separators),
# uint32 LE data length, the data.
import os
import sys


def list_files(top, prefix=''):
    """Relative paths ('/' separators) of all files under top."""
    names = []
    for name in os.listdir(top):
        path = os.path.join(top, name)
        if os.path.isdir(path):
            names.extend(list_files(path, prefix + name + '/'))
        else:
            names.append(prefix + name)
    return names


def pack(top, image):
    """Write the files under top into image."""
    names = sorted(list_files(top))
    parts = [len(names).to_bytes(4, 'little')]
    for name in names:
        raw = name.encode('utf-8')
        with open(os.path.join(top, *name.split('/')), 'rb') as f:
            data = f.read()
        parts += [len(raw).to_bytes(2, 'little'), raw, len(data).to_bytes(4, 'little'), data]
    with open(image, 'wb') as f:
        f.write(b''.join(parts))


if __name__ == '__main__':
    if len(sys.argv) != 3:
        sys.exit('usage: mkromfs_web.py <folder> <image file>')
    pack(sys.argv[1], sys.argv[2])
