/*
 * Downloads an installer into the temp folder as appName.exe, runs it with the given arguments,
 * waits for it to exit, deletes it and returns its exit code.
 */
using OfficeToolPlus.Functions.Server;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace OfficeToolPlus.Functions
{
    public static class InstallSoftware
    {
        public static int Install(string downloadLink, string appName, string argument)
        {
            using (var fs = File.Create(AppData.TempInfo.FullName + "\\" + appName + ".exe"))
            {
                // Wait blocks until the download is finished, and the using closes the file before
                // it is started.
                ServerRequest.DownloadFileAsync(new(downloadLink), fs, null, default(CancellationToken)).Wait();
            }
            using var process = new Process
            {
                StartInfo = new ProcessStartInfo(AppData.TempInfo.FullName + "\\" + appName + ".exe", argument)
            };
            try
            {
                process.Start();
                process.WaitForExit();
            }
            finally
            {
                // Runs even if Start throws, so the downloaded file is removed either way.
                File.Delete(AppData.TempInfo.FullName + "\\" + appName + ".exe");
            }
            return process.ExitCode;
        }
    }
}
