/*
 * Text helpers in two pairs. The first pair escapes and unescapes backslash, CR, LF and tab. The
 * second handles MAC addresses: washing keeps only the hex digits and requires twelve of them, and
 * the friendly form puts a separator between the six two-digit groups. Washed output has no
 * separators, which is the input the friendly form accepts.
 */
using System;
using System.Buffers;

namespace CyroTo.Utils
{
    public static class TextUtil
    {
        /// <summary>
        /// Order matters here: the backslash entry comes first so that ReplaceToEscapes does not
        /// double the backslashes the later entries insert.
        /// </summary>
        static (string, string)[] Escapes = new(string, string)[]
        {
            ("\\", @"\\"),
            ("\r", @"\r"),
            ("\n", @"\n"),
            ("\t", @"\t"),
        };

        /// <summary>
        /// Example: a real tab between a and b becomes a, backslash, t, b, and a real backslash
        /// becomes two.
        /// </summary>
        public static string ReplaceToEscapes(string text)
        {
            string x = text;
            foreach (var kvp in Escapes)
            {
                x = x.Replace(kvp.Item1, kvp.Item2);
            }

            return x;
        }

        public static string ReplaceEscapes(string text)
        {
            // @"\\" stands for one backslash: the parts between them are read alone, so @"\\n" gives back @"\n"
            string[] parts = text.Split(new[] { @"\\" }, StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                string x = parts[i];
                foreach (var kvp in Escapes)
                {
                    // Within a part no double backslash is left, so only the CR, LF and tab
                    // sequences are turned back; for example, backslash t becomes a tab.
                    x = x.Replace(kvp.Item2, kvp.Item1);
                }

                parts[i] = x;
            }

            // Round trip: C:\new escapes to C:\\new, which splits into C: and new and joins back
            // to C:\new, rather than C: plus a newline plus ew.
            return string.Join(@"\", parts);
        }

        public static string WashingMacString(string mac)
        {
            string output;
            if (TryWashingMacString(mac, out output))
            {
                return output;
            }
            else
            {
                throw new ArgumentException("wash mac invalid!", nameof(mac));
            }
        }

        /// <summary>
        /// Returns false for null or empty input, or when the count of hex digits is not exactly
        /// twelve. Other characters are dropped, so AA-bb-CC-dd-EE-ff gives AAbbCCddEEff with the
        /// case kept.
        /// </summary>
        public static bool TryWashingMacString(string mac, out string output)
        {
            if (string.IsNullOrEmpty(mac))
            {
                output = null;
                return false;
            }

            ReadOnlySpan<char> hex = mac.AsSpan();
            // The pooled buffer may be larger than requested, which is why only the first count
            // characters are copied out.
            using (var memoryOwner = MemoryPool<char>.Shared.Rent(hex.Length))
            {
                int count = 0;
                for (int i = 0; i < hex.Length; i++)
                {
                    if ((hex[i] <= '9' && hex[i] >= '0')
                        || (hex[i] <= 'F' && hex[i] >= 'A')
                        || (hex[i] >= 'a' && hex[i] <= 'f'))
                    {
                        memoryOwner.Memory.Span[count++] = hex[i];
                    }
                }

                if (count == 6 * 2)
                {
                    var slice = memoryOwner.Memory.Slice(0, count);
                    output = new string(slice.ToArray());
                    return true;
                }
            }

            output = null;
            return false;
        }

        /// <summary>
        /// Unlike the Try form, a null or empty mac or separator throws ArgumentNullException, and
        /// an invalid mac throws ArgumentException.
        /// </summary>
        public static string FriendlyMacAddress(string mac, string separator = ":")
        {
            if (string.IsNullOrEmpty(mac))
            {
                throw new ArgumentNullException(nameof(mac));
            }

            if (string.IsNullOrEmpty(separator))
            {
                throw new ArgumentNullException(nameof(separator));
            }

            string output;
            if (TryFriendlyMacAddress(mac, out output, separator))
            {
                return output;
            }
            throw new System.ArgumentException("mac invalid!", nameof(mac));
        }

        public static bool TryFriendlyMacAddress(string mac, out string output, string separator = ":")
        {
            if (string.IsNullOrEmpty(mac))
            {
                output = null;
                return false;
            }

            if (string.IsNullOrEmpty(separator))
            {
                output = null;
                return false;
            }

            ReadOnlySpan<char> hex = mac.AsSpan();
            // The input must be exactly twelve hex digits with no separators already in it.
            if (hex.Length != 6 * 2)
            {
                output = null;
                return false;
            }

            for (int i = 0; i < hex.Length; i++)
            {
                if (!(hex[i] <= '9' && hex[i] >= '0')
                    && !(hex[i] <= 'F' && hex[i] >= 'A')
                    && !(hex[i] >= 'a' && hex[i] <= 'f'))
                {
                    output = null;
                    return false;
                }
            }

            ReadOnlySpan<char> span = separator.AsSpan();
            // The rented size holds the twelve digits plus the five separators.
            using (IMemoryOwner<char> memoryOwner
                = MemoryPool<char>.Shared.Rent(separator.Length * 5 + 6 * 3))
            {
                int cursor = 0;
                // Example: 001122AABBCC with separator - gives 00-11-22-AA-BB-CC, with no
                // separator after the last group.
                for (int i = 0; i < 6; i++)
                {
                    hex.Slice(i * 2, 2).CopyTo(memoryOwner.Memory.Span.Slice(cursor));

                    // one byte has two hex_characters
                    cursor += 2;

                    if (i + 1 < 6)
                    {
                        span.CopyTo(memoryOwner.Memory.Span.Slice(cursor));
                        cursor += span.Length;
                    }
                }

                var slice = memoryOwner.Memory.Slice(0, cursor);
                output = new string(slice.ToArray());
                return true;
            }
        }
    }
}
