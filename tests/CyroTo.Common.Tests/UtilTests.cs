/*
 * Checks TextUtil's escaping and MAC formatting, and the byte-to-hex extensions. Escapes are
 * tested in both directions, and MAC washing strips separators while keeping letter case. The Try
 * forms return false with a null result in the same cases where the throwing forms raise
 * ArgumentException.
 */
using System;
using CyroTo.Utils;
using Xunit;

namespace CyroTo.Common.Tests
{
    public class UtilTests
    {
        // Job 22
        [Fact]
        public void TextUtil_EscapesBothWays_WashesAndFriendsAMac()
        {
            Assert.Equal(@"a\r\n\tb", TextUtil.ReplaceToEscapes("a\r\n\tb"));
            Assert.Equal("a\r\n\tb", TextUtil.ReplaceEscapes(@"a\r\n\tb"));
            // a backslash of the text stays a backslash both ways
            Assert.Equal(@"C:\\new\\\tb", TextUtil.ReplaceToEscapes("C:\\new\\\tb"));
            Assert.Equal("C:\\new\\\tb", TextUtil.ReplaceEscapes(@"C:\\new\\\tb"));

            // Colons, dashes, spaces, dots and underscores are all dropped, and each digit keeps
            // its case rather than being normalised.
            string washed = TextUtil.WashingMacString("a4:5e-60 C1.d2_0F");
            Assert.Equal("a45e60C1d20F", washed);
            Assert.Equal("a4:5e:60:C1:d2:0F", TextUtil.FriendlyMacAddress(washed));
        }

        [Theory]
        [InlineData("09:af:AF:0a:9F:fa", "09afAF0a9Ffa")]
        [InlineData("00:11:22:33:44:5g", null)]
        [InlineData("00:11:22:33:44:5G", null)]
        [InlineData("00:11:22:33:44:5", null)]
        [InlineData("00:11:22:33:44:55:66", null)]
        public void TryWashingMacString_KeepsTwelveHexDigitsOfEitherCase(string mac, string expected)
        {
            // Only exactly twelve hex digits pass; eleven or thirteen digits, or a g or G, give
            // false and a null result.
            Assert.Equal(expected != null, TextUtil.TryWashingMacString(mac, out string washed));
            Assert.Equal(expected, washed);
            if (expected is null)
            {
                Assert.Throws<ArgumentException>(() => TextUtil.WashingMacString(mac));
            }
        }

        [Theory]
        [InlineData("a45e60c1d20f", "--", "a4--5e--60--c1--d2--0f")]
        [InlineData("A45E60C1D20F", "", null)]
        [InlineData("a45e60c1d20", ":", null)]
        [InlineData("a4:5e:60:c1:d2:0f", ":", null)]
        [InlineData("a45e60c1d20g", ":", null)]
        public void FriendlyMacAddress_SeparatesTheSixBytes_OrRefuses(string mac, string separator, string expected)
        {
            // The input must already be twelve hex digits with no separators in it, and an empty
            // separator is refused as well.
            Assert.Equal(expected != null, TextUtil.TryFriendlyMacAddress(mac, out string friendly, separator));
            Assert.Equal(expected, friendly);
            if (expected is null)
            {
                // ThrowsAny lets the refusal be ArgumentException or any of its subtypes.
                Assert.ThrowsAny<ArgumentException>(() => TextUtil.FriendlyMacAddress(mac, separator));
            }
            else
            {
                Assert.Equal(expected, TextUtil.FriendlyMacAddress(mac, separator));
            }
        }

        // Job 23
        [Fact]
        public void ToHexString_WritesEachByte_AndOpenFileIsWindowsOnly()
        {
            var bytes = new byte[] { 0xFF, 0x24, 0x01 };

            // Each byte becomes two uppercase digits followed by a space, trailing space included;
            // the optional arguments are a start index and a count.
            Assert.Equal("FF 24 01 ", bytes.ToHexString());
            Assert.Equal("24 01 ", bytes.ToHexString(1));
            Assert.Equal("24 ", bytes.ToHexString(1, 1));
            Assert.Equal("01 ", new ReadOnlySpan<byte>(bytes, 2, 1).ToHexString());
            // On the platform these tests run on, OpenFile throws rather than opening anything.
            Assert.Throws<PlatformNotSupportedException>(() => FileExtension.OpenFile("readme.txt", false));
        }
    }
}
