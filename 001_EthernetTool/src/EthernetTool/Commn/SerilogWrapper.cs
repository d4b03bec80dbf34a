/*
 * Forwards every ISimpleLogger call to one Serilog logger that writes all levels, from Verbose up,
 * to a daily rolling text file in a logs folder under CommanMethod.EXE_BASE_PATH. Each call
 * attaches its group name as a Group property, which the output template prints in brackets after
 * the level. The message is passed as a property value, not as a message template.
 */
using System;
using System.IO;
using CyroTo.Abstractions;
using Serilog;
using Serilog.Events;

namespace EthernetTool.Commn
{
    /// <summary>
    /// Serilog日志
    /// </summary>
    public class SerilogWrapper : ISimpleLogger
    {
        private readonly ILogger logger;

        public SerilogWrapper()
        {
            // With RollingInterval.Day, Serilog inserts the day as yyyyMMdd before the extension
            // of "log-.txt", so each day gets its own file. shared: true lets several processes
            // append to the same file.
            logger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .WriteTo.File(Path.Combine(CommanMethod.EXE_BASE_PATH, "logs", "log-.txt"),
                    rollingInterval: RollingInterval.Day,
                    shared: true,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] [{Group}] {Message:l}{NewLine}{Exception}")
                .CreateLogger();
        }

        private void Write(LogEventLevel level, string message, string group, Exception exception = null)
        {
            // The fixed template "{Text:l}" keeps braces in the message from being parsed as
            // placeholders, so "a {0} b" is written as is. The :l format writes the string without
            // quotes.
            logger.ForContext("Group", group).Write(level, exception, "{Text:l}", message);
        }

        public void Verbose(string message, string group = "DefaultVerbose")
        {
            Write(LogEventLevel.Verbose, message, group);
        }

        public void Debug(string message, string group = "DefaultDebug")
        {
            Write(LogEventLevel.Debug, message, group);
        }

        public void Information(string message, string group = "DefaultInformation")
        {
            Write(LogEventLevel.Information, message, group);
        }

        public void Warning(string message, string group = "DefaultWarning", Exception exception = null)
        {
            Write(LogEventLevel.Warning, message, group, exception);
        }

        public void Error(string message, Exception exception, string group = "DefaultError")
        {
            Write(LogEventLevel.Error, message, group, exception);
        }

        public void Fatal(string message, Exception exception, string group = "DefaultFatal")
        {
            Write(LogEventLevel.Fatal, message, group, exception);
        }
    }
}
