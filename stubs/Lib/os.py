# A small stand-in for part of the Python standard library (os), not the real one:
# only what fs_gzip.py and mkromfs_web.py call, on IronPython's built-in posix / nt module.
try:
    from posix import listdir, mkdir, stat
    sep = '/'
except ImportError:
    from nt import listdir, mkdir, stat
    sep = '\\'


class path:
    """os.path: join and isdir only."""

    @staticmethod
    def join(first, *rest):
        result = first
        for part in rest:
            if result and not result.endswith(('/', sep)):
                result += sep
            result += part
        return result

    @staticmethod
    def isdir(name):
        try:
            return stat(name).st_mode & 0o170000 == 0o040000
        except OSError:
            return False
