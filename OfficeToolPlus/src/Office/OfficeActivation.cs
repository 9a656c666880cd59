/*
 * Drives Office licensing by running the ospp.vbs script under cscript, or a bundled cleanospp
 * tool, and reports back through two events: ProgressChanged carries collected output or error
 * text, and ProgressFinished marks the end of an operation. The script path is resolved once in
 * the constructor; when it stays empty, each script command reports "OSPP not found!" and finishes
 * at once. A single command goes through RunProgram, which returns right away and finishes from
 * the process's Exited handler. A list of commands runs one after another on a background task and
 * finishes once after the last. The history views read the Application event log on a background
 * task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OfficeToolPlus.Export;

namespace OfficeToolPlus.Office
{
    public class OfficeActivation
    {
        /// <summary>
        /// Stays empty when no Office install is found; both RunCommand overloads test this before
        /// starting cscript.
        /// </summary>
        private readonly string OSPP_Path = string.Empty;

        public OfficeActivation()
        {
            var configuration = new OfficeConfiguration();
            // The path is built from OfficeConfiguration's install path plus Office16\ospp.vbs,
            // without checking that the file exists.
            if (configuration.HasOffice) OSPP_Path = configuration.InstallPath + @"\Office16\ospp.vbs";
        }
        public OfficeActivation(string osppPath)
        {
            // A given path is used only if that file exists; otherwise the same lookup as the
            // parameterless constructor applies.
            if (File.Exists(osppPath))
            {
                OSPP_Path = osppPath;
            }
            else
            {
                var configuration = new OfficeConfiguration();
                if (configuration.HasOffice) OSPP_Path = configuration.InstallPath + @"\Office16\ospp.vbs";
            }
        }

        private static string SanitizeArgument(string value)
        {
            // Removes double quotes and all whitespace so the value stays one token after its
            // switch; for example "ab cd" becomes abcd. Null passes through, and the switch is
            // then sent with nothing after it.
            return value == null ? null : new string(value.Where(c => c != '"' && !char.IsWhiteSpace(c)).ToArray());
        }

        private void RunProgram(string fileName, string argument)
        {
            var outputData = string.Empty;
            var process = new Process();
            // Redirecting output requires UseShellExecute to be false, and EnableRaisingEvents
            // must be set for Exited to fire.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = fileName;
            process.StartInfo.Arguments = argument;
            process.EnableRaisingEvents = true;
            process.OutputDataReceived += (_, args) =>
            {
                if (!string.IsNullOrEmpty(args.Data))
                {
                    // Literal backslash-n pairs in a line become real line breaks, and empty lines
                    // are dropped.
                    outputData += args.Data.Replace(@"\n", "\n") + "\n";
                }
            };
            // All collected output is reported in one piece after the process exits, and Finished
            // follows it. Exited can come before the last output lines; the parameterless
            // WaitForExit waits for them.
            process.Exited += (_, _) =>
            {
                process.WaitForExit();
                OnProgress(outputData);
                process.Close();
                Finished();
            };
            // If Start throws, Exited never fires, so the message is reported, the process closed
            // and Finished raised here.
            try
            {
                process.Start();
                // Output is read asynchronously, so RunProgram returns before the process ends,
                // and callers learn of completion only through ProgressFinished.
                process.BeginOutputReadLine();
            }
            catch (Exception e)
            {
                OnProgress(e.Message);
                process.Close();
                Finished();
            }
        }

        public void InstallLicenses(FileInfo[] fileInfos, string key = null)
        {
            var argument = new List<string>();
            // Only existing files whose extension is exactly .xrm-ms, compared case-sensitively,
            // are used; each path is quoted inside its own /inslic switch.
            foreach (var fileInfo in fileInfos.Where(fileInfo => fileInfo.Exists && fileInfo.Extension == ".xrm-ms"))
            {
                argument.Add("/inslic:\"" + fileInfo.FullName + "\"");
            }

            // The key switch goes last, so the list overload installs it after every license. With
            // no valid files and no key, the list is empty and only Finished is raised.
            if (!string.IsNullOrEmpty(key)) argument.Add("/inpkey:" + SanitizeArgument(key));

            RunCommand(argument);
        }

        public void ResetLicenseStatus(string skuID)
        {
            RunCommand("/rearm:" + SanitizeArgument(skuID));
        }

        public void InstallKey(string fullKey)
        {
            RunCommand("/inpkey:" + SanitizeArgument(fullKey));
        }

        public void UninstallKey(string key)
        {
            RunCommand($"/unpkey:{SanitizeArgument(key)}");
        }

        public void InstallConfirmationID(string id)
        {
            RunCommand("/actcid:" + SanitizeArgument(id));
        }

        public void SetKMSHost(string address)
        {
            RunCommand("/sethst:" + SanitizeArgument(address));
        }

        public void SetKMSPort(int port)
        {
            // The port is an int formatted directly, so it goes in without sanitizing.
            RunCommand($"/setprt:{port}");
        }

        public void SetHostCaching(string isEnable)
        {
            RunCommand("/cachst:" + SanitizeArgument(isEnable));
        }

        public void ViewActivationFailureHistory()
        {
            Task.Run(() =>
            {
                using EventLog eventLog = new("Application");
                try
                {
                    var output = $"#### {AppData.GetResource("ActivationTitle")}\n---\n";

                    // Picks entries whose InstanceId equals this exact value, then reverses the
                    // log's order so the last-written entries come first.
                    var events = eventLog.Entries.Cast<EventLogEntry>()
                                    .Where(x => x.InstanceId.CompareTo(3221233672) == 0)
                                    .Select(x => new
                                    {
                                        x.TimeGenerated,
                                        x.Message
                                    }).ToList();
                    events.Reverse();

                    foreach (var licenseEvent in events)
                    {
                        output += $"\nTime: {licenseEvent.TimeGenerated}\n{licenseEvent.Message}\n---\n";
                    }

                    if (events.Count == 0)
                    {
                        // With no matching entry, the text ends with the machine name from
                        // Environment.MachineName.
                        output += $"\n{AppData.GetResource("NoIAEvent")}{Environment.MachineName}";
                    }

                    OnProgress(output);
                }
                catch (Exception e)
                {
                    // A failure while reading the log is reported as its message; the finally
                    // block raises Finished whether or not the read succeeded.
                    OnProgress(e.Message);
                }
                finally
                {
                    eventLog.Close();
                    Finished();
                }
            });
        }

        public void ViewKMSActivationHistory()
        {
            Task.Run(() =>
                {
                    using EventLog eventLog = new("Application");
                    try
                    {
                        var output = $"#### {AppData.GetResource("ActivationTitle")}\n---\n";

                        // Same flow as the failure history, but matching a different InstanceId
                        // and using a different empty-result resource.
                        var events = eventLog.Entries.Cast<EventLogEntry>()
                            .Where(x => x.InstanceId.CompareTo(1073754112) == 0)
                            .Select(x => new
                            {
                                x.TimeGenerated,
                                x.Message
                            }).ToList();
                        events.Reverse();

                        foreach (var licenseEvent in events)
                        {
                            output += $"\nTime: {licenseEvent.TimeGenerated}\n{licenseEvent.Message}\n---\n";
                        }

                        if (events.Count == 0)
                        {
                            output += $"\n{AppData.GetResource("NoKMSEvent")}{Environment.MachineName}";
                        }

                        OnProgress(output);
                    }
                    catch (Exception e)
                    {
                        OnProgress(e.Message);
                    }
                    finally
                    {
                        eventLog.Close();
                        Finished();
                    }
                });
        }

        public void CheckErrorCode(string errorCode)
        {
            try
            {
                // From a 32-bit process on 64-bit Windows, Sysnative reaches the 64-bit System32
                // folder. The code is stripped and passed after 0x2a. Only a failure to start is
                // reported, and no Finished event is raised here.
                Process.Start(new ProcessStartInfo(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Sysnative\slui.exe", " 0x2a " + SanitizeArgument(errorCode)));
            }
            catch (Exception e)
            {
                OnProgress(e.Message);
            }
        }

        public void RunCommand(string parameter)
        {
            if (!string.IsNullOrEmpty(OSPP_Path))
            {
                // //Nologo keeps cscript's banner out of the collected output, and the script path
                // is quoted because install paths may contain spaces.
                RunProgram("cscript", "//Nologo \"" + OSPP_Path + "\" " + parameter);
            }
            else
            {
                OnProgress("OSPP not found!");
                Finished();
            }
        }

        public void RunCommand(List<string> parameter)
        {
            if (!string.IsNullOrEmpty(OSPP_Path))
            {
                Task.Run(() =>
                {
                    // Arguments run strictly in list order: each process is waited for and its
                    // output reported before the next one starts, so a failing argument is
                    // reported and the rest still run.
                    parameter.ForEach(argument =>
                    {
                        var outputData = string.Empty;
                        var process = new Process();
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.FileName = "cscript";
                        process.StartInfo.Arguments = "//Nologo \"" + OSPP_Path + "\" " + argument;
                        process.OutputDataReceived += (_, args) =>
                        {
                            if (!string.IsNullOrEmpty(args.Data))
                            {
                                outputData += args.Data.Replace(@"\n", "\n") + "\n";
                            }
                        };
                        try
                        {
                            process.Start();
                            process.BeginOutputReadLine();
                            process.WaitForExit();
                            OnProgress(outputData);
                        }
                        catch (Exception e)
                        {
                            OnProgress(e.Message);
                        }
                        finally
                        {
                            process.Close();
                        }
                    });
                    // Finished is raised once, after the whole list, on the background task.
                    Finished();
                });
            }
            else
            {
                // With no script path, both overloads report and finish synchronously on the
                // caller's thread.
                OnProgress("OSPP not found!");
                Finished();
            }
        }

        public void CleanLicenses()
        {
            // The tool variant follows the operating system's bitness, not the bitness of this
            // process.
            if (Environment.Is64BitOperatingSystem)
                RunProgram(@"files\clean\x64\cleanospp.exe", "-Licenses");
            else
                RunProgram(@"files\clean\x86\cleanospp.exe", "-Licenses");
        }

        public void CleanKeys()
        {
            if (Environment.Is64BitOperatingSystem)
                RunProgram(@"files\clean\x64\cleanospp.exe", "-PKey");
            else
                RunProgram(@"files\clean\x86\cleanospp.exe", "-PKey");
        }

        public void CleanActivation()
        {
            // Runs cleanospp with an empty argument string, unlike the -Licenses and -PKey
            // variants.
            if (Environment.Is64BitOperatingSystem)
                RunProgram(@"files\clean\x64\cleanospp.exe", string.Empty);
            else
                RunProgram(@"files\clean\x86\cleanospp.exe", string.Empty);
        }

        public event ProgressChangedEventHandler ProgressChanged;
        public event FinishedEventHandler ProgressFinished;

        /// <summary>
        /// Handlers run on whichever thread raises the event: the caller's, a thread-pool task, or
        /// the process's Exited callback, so UI handlers must marshal themselves.
        /// </summary>
        private void OnProgress(string progressInfo)
        {
            ProgressChanged?.Invoke(this, new ProcessingEventArgs(progressInfo));
        }

        /// <summary>
        /// None of the callers here pass a message, so FinishedEventArgs always receives null.
        /// </summary>
        private void Finished(string message = null)
        {
            ProgressFinished?.Invoke(this, new FinishedEventArgs(message));
        }
    }
}
