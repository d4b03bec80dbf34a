/*
 * Declares leveled logging from Verbose to Fatal, where each level has its own default group.
 */
using System;

namespace CyroTo.Abstractions
{
    public interface ISimpleLogger
    {
        void Verbose(string message, string group = "DefaultVerbose");
        void Debug(string message, string group = "DefaultDebug");
        void Information(string message, string group = "DefaultInformation");
        /// <summary>
        /// Warning's exception is optional, while Error and Fatal require one, so there it comes
        /// before group.
        /// </summary>
        void Warning(string message, string group = "DefaultWarning", Exception exception = null);
        void Error(string message, Exception exception, string group = "DefaultError");
        void Fatal(string message, Exception exception, string group = "DefaultFatal");
    }
}
