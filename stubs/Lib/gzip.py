# A small stand-in for part of the Python standard library (gzip), not the real one:
# only compress(), on IronPython's built-in zlib module.
import zlib


def compress(data, compresslevel=9):
    """Return data as one gzip member (RFC 1952) without file name or time."""
    deflater = zlib.compressobj(compresslevel, zlib.DEFLATED, -zlib.MAX_WBITS)
    body = deflater.compress(data) + deflater.flush()
    crc = zlib.crc32(data) & 0xffffffff
    size = len(data) & 0xffffffff
    return (b'\x1f\x8b\x08\x00\x00\x00\x00\x00\x00\xff' + body
            + crc.to_bytes(4, 'little') + size.to_bytes(4, 'little'))
