# fs_gzip.py: gzip every file of a folder tree into another folder.
# Usage: fs_gzip.py <source folder> <target folder>
# <source>/<name> becomes <target>/<name>.gz; subfolders are kept.
import os
import sys
import gzip


def gzip_tree(src, dst):
    """Gzip the files under src into dst, subfolder by subfolder."""
    if not os.path.isdir(dst):
        os.mkdir(dst)
    for name in os.listdir(src):
        path = os.path.join(src, name)
        if os.path.isdir(path):
            gzip_tree(path, os.path.join(dst, name))
        else:
            with open(path, 'rb') as f:
                data = f.read()
            with open(os.path.join(dst, name + '.gz'), 'wb') as f:
                f.write(gzip.compress(data))


if __name__ == '__main__':
    if len(sys.argv) != 3:
        sys.exit('usage: fs_gzip.py <source folder> <target folder>')
    gzip_tree(sys.argv[1], sys.argv[2])
