/*
 * Renders bytes as uppercase two-digit hex, each followed by a space. So {0x0A, 0xFF} gives 0A FF
 * with a trailing space, and no bytes give an empty string.
 */
using System;
using System.Text;

namespace CyroTo.Utils
{
    public static class ByteArrayUtil
    {
        public static string ToHexString(this byte[] bytes, int index = 0, int? length = null)
        {
            ReadOnlySpan<byte> span;
            // Without a length, the slice runs from index to the end. An index or length outside
            // the array throws ArgumentOutOfRangeException.
            if (length is null)
                span = new ReadOnlySpan<byte>(bytes).Slice(index);
            else
                span = new ReadOnlySpan<byte>(bytes).Slice(index, length.Value);

            StringBuilder builder = new StringBuilder(bytes.Length * 3);
            for (int i = 0; i < span.Length; i++)
            {
                builder.Append(span[i].ToString("X2"));
                builder.Append(' ');
            }

            return builder.ToString();
        }

        public static string ToHexString(this ReadOnlySpan<byte> bytes)
        {
            StringBuilder builder = new StringBuilder(bytes.Length * 3);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("X2"));
                builder.Append(' ');
            }

            return builder.ToString();
        }
    }
}
