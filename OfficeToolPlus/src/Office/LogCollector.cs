/*
 * Gathers Office installation logs for diagnosis. Windows Installer messages from the Application
 * event log are written into one text file. Log files whose names start with the machine name are
 * either read whole or copied, from the user's local application data Temp folder or from the
 * Windows Temp folder. The Get methods return text, the Collect methods write into a folder the
 * caller gives, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace OfficeToolPlus.Office
{
    public class LogCollector
    {
        public void CollectEventLog(string savePath)
        {
            using EventLog eventLog = new("Application");
            // Keeps only entries whose source is MsiInstaller and whose message mentions Office,
            // both compared ignoring case; an entry from any other source is dropped even if its
            // text names Office.
            var msiLogs = eventLog.Entries.Cast<EventLogEntry>()
                .Where(x => x.Source.Equals("MsiInstaller", StringComparison.OrdinalIgnoreCase)
                            && x.Message.Contains("Office", StringComparison.OrdinalIgnoreCase))
                .Select(x => new
                {
                    x.MachineName,
                    x.Source,
                    x.Message
                })
                .ToList();

            var logInfo = string.Empty;
            foreach (var logInfoItem in msiLogs)
            {
                logInfo += logInfoItem.Message + "\n";
            }

            // Messages are joined with a newline after each one. The file is overwritten on every
            // call, and with no matching entries an empty MsiLog.txt is still written.
            File.WriteAllText(savePath + "\\MsiLog.txt", logInfo, Encoding.UTF8);
        }

        public string GetODTLog()
        {
            var logFile = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp").GetFiles(Environment.MachineName + "*.log");
            // Reads the last file GetFiles returned in full; with no matching file the array is
            // empty and this index throws.
            using var reader = logFile[^1].OpenText();
            return reader.ReadToEnd();
        }

        public void CollectODTLog(string savePath)
        {
            var odtLogFiles = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp").GetFiles(Environment.MachineName + "*.log");
            foreach (var odtLogFile in odtLogFiles)
            {
                // Each copy keeps the source file name and overwrites any file of that name
                // already in the target folder.
                odtLogFile.CopyTo(savePath + "\\" + odtLogFile.Name, true);
            }
        }

        public string GetC2RLog()
        {
            // Same lookup as GetODTLog, but in the Temp folder under the Windows folder.
            var logFile = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Temp").GetFiles(Environment.MachineName + "*.log");
            using var reader = logFile[^1].OpenText();
            return reader.ReadToEnd();
        }

        public void CollectC2RLog(string savePath)
        {
            var c2RLogFiles = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Temp").GetFiles(Environment.MachineName + "*.log");
            foreach (var c2RLogFile in c2RLogFiles)
            {
                c2RLogFile.CopyTo(savePath + "\\" + c2RLogFile.Name, true);
            }
        }
    }
}
