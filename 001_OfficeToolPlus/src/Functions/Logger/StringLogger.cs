using System.Collections.Generic;

namespace OfficeToolPlus.Functions.Logger
{
    public class StringLogger : ILogger
    {
        /// <summary>
        /// Static, so every StringLogger instance shares the same list for the whole process;
        /// entries are never removed.
        /// </summary>
        private static readonly List<LogData> logDatas = new List<LogData>();

        public void LogMessage(LogLevel logLevel, string Action, string Message)
        {
            logDatas.Add(new LogData
            {
                DateTime = System.DateTime.Now,
                LogLvel = logLevel,
                Action = Action,
                LogMessage = Message
            });
        }

        public string GetLogs()
        {
            // Tab-separated with a header row; with no entries only the header is returned.
            var logs = "Time\tLevel\tAction\tMessage\n";

            foreach (var data in logDatas)
            {
                // The "s" format writes sortable local time, for example 2020-05-01T13:45:00.
                logs += $"{data.DateTime:s}\t{data.LogLvel}\t{data.Action}\t{data.LogMessage}\n";
            }

            return logs;
        }
    }
}
