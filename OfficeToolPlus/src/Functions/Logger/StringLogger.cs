/*
 * Logger that keeps entries in memory and renders them as tab-separated text under a header row.
 */
using System.Collections.Generic;

namespace OfficeToolPlus.Functions.Logger
{
    public class StringLogger : ILogger
    {
        /// <summary>
        /// Static, so every StringLogger instance writes to and reads from the same list, including
        /// the one ServerRequest creates.
        /// </summary>
        private static readonly List<LogData> logDatas = new List<LogData>();

        /// <summary>
        /// While a command-line mode runs, each entry is also written to standard output, one line
        /// in the format of GetLogs.
        /// </summary>
        public static bool WriteToConsole { get; set; }

        public void LogMessage(LogLevel logLevel, string Action, string Message)
        {
            var data = new LogData
            {
                DateTime = System.DateTime.Now,
                LogLevel = logLevel,
                Action = Action,
                LogMessage = Message
            };
            logDatas.Add(data);
            if (WriteToConsole) System.Console.WriteLine(Format(data));
        }

        public string GetLogs()
        {
            var logs = "Time\tLevel\tAction\tMessage\n";

            foreach (var data in logDatas)
            {
                logs += Format(data) + "\n";
            }

            return logs;
        }

        private static string Format(LogData data)
        {
            // The s format gives a sortable local time as yyyy-MM-ddTHH:mm:ss, with no fractions
            // or time zone.
            return $"{data.DateTime:s}\t{data.LogLevel}\t{data.Action}\t{data.LogMessage}";
        }
    }
}
