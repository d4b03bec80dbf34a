/*
 * Tests the AT command layer: ATCmdIndex finding a command class by name and target, ToCmd
 * building the command text, and ATCommandResult.ParseATResult reading a module's answer. The two
 * ATCommandInfo subclasses share one name, so only the target can tell them apart. The parsing
 * cases feed raw answers framed by CR LF. Each case checks either the type, name and arguments
 * read, or the exception thrown when the answer is malformed, names another command or has a type
 * the caller did not accept.
 */
using System;
using CyroTo.Models.ATCommands;
using Xunit;

namespace CyroTo.Common.Tests
{
    // Found by ATCmdIndex, which builds every ATCommandInfo subclass of the loaded assemblies.
    public class VerCommand : ATCommandInfo
    {
        /// <summary>
        /// These let each instance choose ToCmd's line ending; the parameterless constructor asks
        /// for both, which the formatting test expects as a trailing CR LF.
        /// </summary>
        private readonly bool cr;
        private readonly bool lf;

        public VerCommand() : this(true, true)
        {
        }

        public VerCommand(bool cr, bool lf)
        {
            this.cr = cr;
            this.lf = lf;
        }

        public override string Name => "VER";

        public override string CmdText => "AT+VER";

        public override string Target => "Module";

        public override bool NeedCR => cr;

        public override bool NeedLF => lf;
    }

    /// <summary>
    /// Same Name and CmdText as VerCommand but another Target, so a lookup by name alone could not
    /// choose between them; NeedCR and NeedLF are left to the base class.
    /// </summary>
    public class OtherVerCommand : ATCommandInfo
    {
        public override string Name => "VER";

        public override string CmdText => "AT+VER";

        public override string Target => "Other";
    }

    public class AtCommandTests
    {
        /// <summary>
        /// Shorthand for the accepted-type argument; the cases below show Success letting OK and
        /// Query answers through but not ERR.
        /// </summary>
        const ATCommandResultType Success = ATCommandResultType.Success;

        // Job 20
        [Fact]
        public void ToCmd_FormatsParameters_AndIndexFindsTheClassByNameAndTarget()
        {
            ATCommandInfo cmd = ATCmdIndex.Get("VER", "Module");

            Assert.IsType<VerCommand>(cmd);
            // Parameters follow '=' joined by commas, with null written as NULL.
            Assert.Equal("AT+VER=1,a,NULL\r\n", cmd.ToCmd(1, "a", null));
            Assert.IsType<OtherVerCommand>(ATCmdIndex.Get("VER", "Other"));
            // A target that no subclass declares throws rather than giving null.
            Assert.Throws<InvalidOperationException>(() => ATCmdIndex.Get("VER", "Nowhere"));
        }

        [Theory]
        [InlineData(true, false, "AT+VER\r")]
        [InlineData(false, true, "AT+VER\n")]
        [InlineData(false, false, "AT+VER")]
        public void ToCmd_EndsWithOnlyTheLineEndsAsked(bool cr, bool lf, string expected)
        {
            // Each flag adds only its own character after the command text, and nothing else is
            // appended.
            Assert.Equal(expected, new VerCommand(cr, lf).ToCmd());
        }

        // Job 21
        [Fact]
        public void ParseATResult_ReadsOkErrAndQuery_AndRejectsWhatWasNotAsked()
        {
            // The query line gives the name after '+' and the arguments after ':', and the OK line
            // after it does not turn the result into OK.
            var query = ATCommandResult.ParseATResult("AT+VER\r\n", "\r\n+VER:1,2,3\r\nOK\r\n", Success);
            Assert.Equal(ATCommandResultType.Query, query.Type);
            Assert.Equal("VER", query.CmdName);
            Assert.Equal(new[] { "1", "2", "3" }, query.QueryResults);

            Assert.Equal(ATCommandResultType.OK, ATCommandResult.ParseATResult("AT+VER=1\r\n", "\r\nOK\r\n", Success).Type);

            // All accepts an error answer, whose number after ':' becomes ErrorCode.
            var err = ATCommandResult.ParseATResult("AT+VER\r\n", "\r\n+ERR:5\r\n", ATCommandResultType.All);
            Assert.Equal((ATCommandResultType.ERR, (short)5), (err.Type, err.ErrorCode));

            // With Success the same error answer throws, and the exception keeps the raw answer.
            var typeEx = Assert.Throws<AtResultTypeMatchException>(
                () => ATCommandResult.ParseATResult("AT+VER\r\n", "\r\n+ERR:5\r\n", Success));
            Assert.Equal("\r\n+ERR:5\r\n", typeEx.RawResult);
            // An answer naming another command is refused even when every type is accepted.
            Assert.Throws<AtResultNotMatchedException>(
                () => ATCommandResult.ParseATResult("AT+VER\r\n", "\r\n+NAME:x\r\n", ATCommandResultType.All));

            // TryParseATResult reports a type mismatch as false with a null result instead of
            // throwing.
            Assert.False(ATCommandResult.TryParseATResult("AT+VER\r\n", "\r\n+ERR:5\r\n", Success, out var none));
            Assert.Null(none);
            Assert.True(ATCommandResult.TryParseATResult("AT+VER\r\n", "\r\nOK\r\n", Success, out var ok));
            Assert.Equal(ATCommandResultType.OK, ok.Type);
        }

        [Theory]
        [InlineData("\r\n+VER:1\r\n", "1")]
        [InlineData("\r\n+VER:a,,b\r\n", "a||b")]
        [InlineData("\r\n+VER:\r\n", "")]
        public void ParseATResult_SplitsQueryArgumentsAtEachComma(string answer, string joined)
        {
            // The command here has no line end and still parses; an empty field between commas
            // stays as an empty argument.
            var result = ATCommandResult.ParseATResult("AT+VER", answer, Success);

            Assert.Equal(joined, string.Join("|", result.QueryResults));
        }

        /// <summary>
        /// The name is read from the command up to '=', ':' or the end, with or without the AT+
        /// prefix, and must equal the answer's name in full: a longer or shorter name fails. Lower
        /// case passes with the prefix but not without it.
        /// </summary>
        [Theory]
        [InlineData("at+ver=1,2\r\n", true)]
        [InlineData("AT+VER:1", true)]
        [InlineData("AT+VER", true)]
        [InlineData("VER\r\n", true)]
        [InlineData("ver", false)]
        [InlineData("AT+VERS\r\n", false)]
        [InlineData("AT+VE", false)]
        public void ParseATResult_MatchesTheAnswerToTheCommandName(string cmd, bool matches)
        {
            if (matches)
            {
                Assert.Equal("VER", ATCommandResult.ParseATResult(cmd, "\r\n+VER:1\r\n", Success).CmdName);
            }
            else
            {
                Assert.Throws<AtResultNotMatchedException>(() => ATCommandResult.ParseATResult(cmd, "\r\n+VER:1\r\n", Success));
            }
        }

        /// <summary>
        /// Empty text on either side is reported as a null argument. The answer must begin and end
        /// with CR LF, and its line must start with '+' and hold a non-empty name followed by ':'.
        /// An error code that is not a number fails with a format error.
        /// </summary>
        [Theory]
        [InlineData("AT+VER", "", typeof(ArgumentNullException))]
        [InlineData("", "\r\nOK\r\n", typeof(ArgumentNullException))]
        [InlineData("AT+VER", "\r\n", typeof(InvalidOperationException))]
        [InlineData("AT+VER", "\n\rOK\r\n", typeof(InvalidOperationException))]
        [InlineData("AT+VER", "\r\nOK", typeof(InvalidOperationException))]
        [InlineData("AT+VER", "\r\nVER:1\r\n", typeof(InvalidOperationException))]
        [InlineData("AT+VER", "\r\n+VER\r\n", typeof(InvalidOperationException))]
        [InlineData("AT+VER", "\r\n+:1\r\n", typeof(InvalidOperationException))]
        [InlineData("AT+VER", "\r\n+ERR:x\r\n", typeof(FormatException))]
        public void ParseATResult_RefusesMalformedInput(string cmd, string answer, Type expected)
        {
            Assert.Throws(expected, () => ATCommandResult.ParseATResult(cmd, answer, ATCommandResultType.All));
        }
    }
}
