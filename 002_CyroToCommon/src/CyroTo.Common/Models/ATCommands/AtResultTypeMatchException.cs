/*
 * The exception ParseATResult throws when the parsed reply's kind is not among those set in
 * expectType. RawResult holds the full reply.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTo.Models.ATCommands
{
    [Serializable]
    public class AtResultTypeMatchException : Exception
    {
        /// <summary>
        /// Uses a fixed default message and stores the reply.
        /// </summary>
        public AtResultTypeMatchException(string rawResult)
            : this("The AT command result invalid.", rawResult)
        {
        }

        public AtResultTypeMatchException(string message, string rawResult) : base(message)
        {
            RawResult = rawResult;
        }

        public AtResultTypeMatchException(string message, string rawResult, Exception inner) : base(message, inner)
        {
            RawResult = rawResult;
        }

        protected AtResultTypeMatchException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }

        public string RawResult { get; }
    }
}
