/*
 * Parses the first line of a device's AT reply into one of three kinds: an OK acknowledgement, an
 * error with a numeric code, or a query answer whose comma-separated values become QueryResults.
 * ParseATResult also checks that a query answer names the command that was sent and that the kind
 * is allowed by expectType, and throws if either check fails. TryParseATResult turns any of these
 * exceptions into false.
 */
using System;
using System.Collections.Generic;
using CyroTo.Utils;

namespace CyroTo.Models.ATCommands
{
    public class ATCommandResult
    {
        /// <summary>
        /// Marks the end of the reply line, while STARTS is the marker every reply must open with.
        /// Only the text between the two is parsed; anything after it survives only in Raw.
        /// </summary>
        const string SPLITER = "\r\n";

        const string STARTS = "\r\n";

        public ATCommandResult(
            ATCommandResultType type,
            short errorCode,
            string cmdName,
            string[] queryResults,
            string raw)
        {
            Type = type;
            ErrorCode = errorCode;
            CmdName = cmdName;
            QueryResults = queryResults;
            Raw = raw;
        }

        public ATCommandResultType Type { get; }

        public short ErrorCode { get; }

        public string CmdName { get; }

        public string[] QueryResults { get; }

        public string Raw { get; }

        public static ATCommandResult ParseATResult(string cmd, string result, ATCommandResultType expectType)
        {
            if (string.IsNullOrEmpty(cmd))
            {
                throw new ArgumentNullException(nameof(cmd));
            }
            if (string.IsNullOrEmpty(result))
            {
                throw new ArgumentNullException(nameof(result), "Invalid AT cmd result！No result.");
            }

            ReadOnlySpan<char> span = result.AsSpan();

            // 先判断开头：如果开头都不对，有问题
            if (span.Length <= SPLITER.Length
                || !span.StartsWith(STARTS.AsSpan())
                || span.Slice(3).IndexOf(SPLITER.AsSpan()) < 0)
            {
                // Thrown unless the reply opens with CR LF and has a second CR LF found from index
                // 3 on, which leaves at least one character between the two.
                throw new InvalidOperationException($"Invalid AT cmd result！Cannot find 0x0D 0x0A");
            }

            // 砍掉s之前的字符
            span = span.Slice(STARTS.Length);

            // Example: the reply CR LF +VER:1.0,2 CR LF OK CR LF leaves the span +VER:1.0,2.
            span = span.Slice(0, span.IndexOf(SPLITER.AsSpan()));

            ATCommandResult commandResult;
            // Any line starting with ok in any case, such as OK, counts as success, with error
            // code 0 and no query values.
            if (span.StartsWith("ok".AsSpan(), StringComparison.OrdinalIgnoreCase))
            {
                commandResult = new ATCommandResult(ATCommandResultType.OK, 0, "OK", null, result);
            }
            else
            {
                if (span[0] != '+')
                {
                    throw new InvalidOperationException($"Invalid AT cmd result！Cannot find '+'.");
                }

                span = span.Slice(1);
                int spliterIndex = span.IndexOf(':');
                // A missing colon, or a colon right after '+', leaves no command word, so the
                // reply is rejected.
                if (spliterIndex <= 0)
                {
                    throw new InvalidOperationException($"Invalid AT cmd result！");
                }
                var rWord = span.Slice(0, spliterIndex);
                var rArgs = span.Slice(spliterIndex + 1);

                // Error replies are accepted before the command-name check, so +ERR:5 yields
                // ErrorCode 5 whatever cmd was. A code that is not a short makes short.Parse
                // throw.
                if (rWord.StartsWith("ERR".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    commandResult = new ATCommandResult(
                        ATCommandResultType.ERR,
                        short.Parse(rArgs.ToString()),
                        "ERR",
                        null,
                        result);
                }
                else
                {
                    // Check if the cmd name is matched.
                    bool matches = false;
                    ReadOnlySpan<char> readOnlySpan = cmd.AsSpan();
                    // For a cmd starting with at+ in any case, the name is the text after those
                    // three characters up to the first '=' or ':', or else up to CR or LF, or else
                    // to the end. It is compared case-insensitively, so AT+VER followed by CR LF
                    // matches the word VER.
                    if (readOnlySpan.StartsWith("at+".AsSpan(), StringComparison.OrdinalIgnoreCase))
                    {
                        var offset = readOnlySpan.Slice(3).IndexOfAny('=', ':');
                        if (offset == -1)
                        {
                            offset = readOnlySpan.Slice(3).IndexOfAny('\r', '\n');
                            if (offset == -1)
                            {
                                offset = readOnlySpan.Slice(3).Length;
                            }
                        }

                        matches = readOnlySpan.Slice(3, offset).CompareTo(rWord, StringComparison.OrdinalIgnoreCase) == 0;
                    }
                    else
                    {
                        // Any other command must equal the reply word exactly and
                        // case-sensitively, up to its first CR or LF.
                        var offset = readOnlySpan.IndexOfAny('\r', '\n');
                        if (offset == -1)
                        {
                            offset = readOnlySpan.Length;
                        }

                        matches = readOnlySpan.Slice(0, offset).SequenceEqual(rWord);

                    }

                    if (!matches)
                    {
                        throw new AtResultNotMatchedException(result);
                    }

                    // Query result
                    List<string> queryResults = new List<string>();

                    // Splits on every comma with no quoting: 1.0,2 gives 1.0 and 2, and an empty
                    // argument part still gives one empty string.
                    while (true)
                    {
                        int tmpIndex = rArgs.IndexOf(',');
                        if (tmpIndex < 0)
                        {
                            break;
                        }

                        string qr = rArgs.Slice(0, tmpIndex).ToString();
                        queryResults.Add(qr);

                        rArgs = rArgs.Slice(tmpIndex + 1);
                    }

                    queryResults.Add(rArgs.ToString());

                    commandResult = new ATCommandResult(
                        ATCommandResultType.Query,
                        0,
                        rWord.ToString(),
                        queryResults.ToArray(),
                        result);
                }
            }

            // expectType may combine several kinds. HasFlag passes when every bit of the parsed
            // kind is set in it; otherwise AtResultTypeMatchException carries the raw reply.
            if (expectType.HasFlag(commandResult.Type))
            {
                return commandResult;
            }

            throw new AtResultTypeMatchException(result);
        }

        /// <summary>
        /// The catch takes every exception, null-argument and number-parse errors included, so
        /// false covers malformed replies as well as mismatches.
        /// </summary>
        public static bool TryParseATResult(
            string cmd,
            string result,
            ATCommandResultType expectType,
            out ATCommandResult commandResult)
        {
            try
            {
                commandResult = ParseATResult(cmd, result, expectType);
                return true;
            }
            catch
            {
                commandResult = null;
                return false;
            }
        }
    }
}
