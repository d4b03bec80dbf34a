/*
 * The exception ParseATResult throws when a query reply's command word differs from the command
 * that was sent. RawResult keeps the full reply text.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTo.Models.ATCommands
{
    [Serializable]
    public class AtResultNotMatchedException : Exception
    {
        /// <summary>
        /// Supplies a fixed default message and keeps the given reply.
        /// </summary>
        public AtResultNotMatchedException(string rawResult)
            : this("The AT command result can not match to the command whitch had sent.", rawResult)
        {
        }

        public AtResultNotMatchedException(string message, string rawResult) : base(message)
        {
            RawResult = rawResult;
        }

        public AtResultNotMatchedException(string message, string rawResult, Exception inner) : base(message, inner)
        {
            RawResult = rawResult;
        }

        protected AtResultNotMatchedException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }

        public string RawResult { get; }
    }
}
