/*
 * One log entry as kept by the string logger: time, level, action name and message.
 */
using System;

namespace OfficeToolPlus.Functions.Logger
{
    public class LogData
    {
        public DateTime DateTime { get; set; }

        public LogLevel LogLevel { get; set; }

        public string Action { get; set; }

        public string LogMessage { get; set; }
    }
}
