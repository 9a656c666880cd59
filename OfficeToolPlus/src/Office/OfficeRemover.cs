/*
 * Uninstalls the installed suite in a fixed sequence driven by RemoveAllOffice. It stops and
 * deletes its services and scheduled tasks, kills its running programs and runs an MSI uninstall
 * for matching packages. It then deletes registry keys, then program folders and Start menu
 * entries. RemoveStoreOffice separately removes the Store package through PowerShell. Progress
 * text, many caught errors and the standard output of child processes all go out through
 * OnProgress and the ProgressChanged event, so one failing item does not stop the items after it.
 */
using Microsoft.Win32;
using OfficeToolPlus.Export;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Threading;

namespace OfficeToolPlus.Office
{
    public class OfficeRemover
    {
        /// <summary>
        /// Plays two roles: the instance used as a holder collects entries through AddInfo, while
        /// each entry carries a hive, a parent path and a key name or name fragment. The inner
        /// lists of the entries themselves stay empty.
        /// </summary>
        private class RegInfo
        {
            private readonly List<RegInfo> regInfos = new List<RegInfo>();

            public RegistryHive RegistryHive { get; set; }
            public string RegPath { get; set; } = string.Empty;
            public string RegValue { get; set; } = string.Empty;

            public RegInfo()
            {
            }

            public RegInfo(RegistryHive RegistryHive, string RegPath, string RegValue)
            {
                this.RegistryHive = RegistryHive;
                this.RegPath = RegPath;
                this.RegValue = RegValue;
            }

            public void AddInfo(RegistryHive registryHive, string regPath, string regValue)
            {
                RegInfo info = new RegInfo(registryHive, regPath, regValue);
                regInfos.Add(info);
            }

            /// <summary>
            /// Returns the live list rather than a copy, so entries added after the call also
            /// appear in it.
            /// </summary>
            public List<RegInfo> GetList()
            {
                return regInfos;
            }
        }

        /// <summary>
        /// Runs PowerShell synchronously: output lines are forwarded as they arrive, and the method
        /// returns after the command exits. Only standard output is redirected and the exit code is
        /// not read, so the result shows only in the forwarded lines.
        /// </summary>
        public void RemoveStoreOffice()
        {
            using Process process = new Process { EnableRaisingEvents = true };
            process.StartInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                FileName = "powershell",
                Arguments = "Get-AppxPackage -name \"Microsoft.Office.Desktop\" | Remove-AppxPackage"
            };
            process.OutputDataReceived += Process_OutputDataReceived;
            process.Start();
            // BeginOutputReadLine has to follow Start. The output is then read asynchronously
            // while WaitForExit blocks.
            process.BeginOutputReadLine();
            process.WaitForExit();
            process.Close();
        }

        public void RemoveAllOffice()
        {
            OnProgress("Stop services.");
            // Stop is only requested, and the code does not wait for the Stopped state. Any
            // exception, including one for a service that does not exist, is swallowed, and the
            // controller is closed in finally.
            ServiceController service = new ServiceController("ose");
            try { if (service.CanStop && service.Status == ServiceControllerStatus.Running) { service.Stop(); } }
            catch { }
            finally { service.Close(); }

            OnProgress("Delete services and tasks.");
            // One Process object is reused for every sc and schtasks call. Each call reports its
            // output and waits for exit, and its read is cancelled so that the next command can
            // start one.
            using (Process process = new Process { StartInfo = new ProcessStartInfo { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true } })
            {
                process.OutputDataReceived += Process_OutputDataReceived;
                // Each entry is the argument string passed to sc; "delete <name>" removes that
                // service registration.
                List<string> services = new List<string>(15)
                {
                    "delete Clicktorunsvc",
                    "delete ose",
                };

                foreach (string serviceCommand in services)
                {
                    process.StartInfo.FileName = "sc";
                    process.StartInfo.Arguments = serviceCommand;
                    process.Start();
                    process.BeginOutputReadLine();
                    process.WaitForExit();
                    process.CancelOutputRead();
                }

                // Names are quoted because they contain spaces and are appended to a single
                // argument string after /TN; /F deletes without a prompt.
                List<string> tasks = new List<string>(15)
                {
                    "\"\\Microsoft\\Office\\Office Automatic Updates\"",
                    "\"\\Microsoft\\Office\\Office Subscription Maintenance\"",
                    "\"\\Microsoft\\Office\\Office ClickToRun Service Monitor\"",
                    "\"\\Microsoft\\Office\\OfficeTelemetryAgentLogOn2016\"",
                    "\"\\Microsoft\\Office\\OfficeTelemetryAgentFallBack2016\"",
                    "\"\\Microsoft\\Office\\Office Automatic Update\"",
                    "\"\\Microsoft\\Office\\Office 15 Subscription Heartbeat\"",
                };

                foreach (string task in tasks)
                {
                    process.StartInfo.FileName = "schtasks.exe";
                    process.StartInfo.Arguments = "/delete /F /TN " + task;
                    process.Start();
                    process.BeginOutputReadLine();
                    process.WaitForExit();
                    process.CancelOutputRead();
                }
                process.Close();
            }

            OnProgress("Shutdown programs.");
            // Process names without ".exe", compared with the lowercased names of the running
            // processes.
            List<string> processes = new List<string>(15)
            {
                "msaccess",
                "excel",
                "onenote",
                "outlook",
                "powerpnt",
                "winproj",
                "mspub",
                "lync",
                "visio",
                "winword",
                "officec2rclient",
                "officeclicktorun",
                "appvshnotify",
                "ose00000",
                "firstrun"
            };
            Process[] processList = Process.GetProcesses();
            foreach (Process runningProcess in processList)
            {
                // Lowercasing with a fixed en-US culture keeps the match independent of the
                // current culture. A Kill that throws is reported, and the loop moves on to the
                // next process.
                if (processes.Contains(runningProcess.ProcessName.ToLower(new CultureInfo("en-US", false))))
                {
                    try
                    {
                        runningProcess.Kill();
                    }
                    catch (Exception ex)
                    {
                        OnProgress(ex.Message);
                    }
                }
            }

            OnProgress("Uninstall all components.");
            // Each name is matched as a case-insensitive substring of an MSI product's
            // DisplayName. The matches can overlap: a DisplayName that contains "Microsoft Office"
            // and also "Microsoft Word" is returned for both names.
            foreach (string productName in new List<string>
            {
                "Microsoft Office",
                "Microsoft Access",
                "Microsoft DCF MUI",
                "Microsoft Excel",
                "Microsoft Groove",
                "Microsoft InfoPath",
                "Microsoft OneNote",
                "Microsoft Outlook",
                "Microsoft Skype for Business",
                "Microsoft PowerPoint",
                "Microsoft Publisher",
                "Microsoft Word",
                "Office 16",
            })
            {
                foreach (string packageCache in GetMSIPackages(productName))
                {
                    // /x uninstalls by the cached package path, /passive shows progress only and
                    // /norestart suppresses a reboot. The wait plus a one-second pause comes
                    // before the leftover package file is deleted.
                    Process.Start("MsiExec.exe", "/norestart /passive /x \"" + packageCache + "\"").WaitForExit();
                    Thread.Sleep(1000);
                    if (File.Exists(packageCache))
                    {
                        try
                        {
                            // Attributes are reset to Normal first because File.Delete fails on
                            // read-only files.
                            File.SetAttributes(packageCache, FileAttributes.Normal);
                            File.Delete(packageCache);
                        }
                        catch (Exception ex)
                        {
                            OnProgress(ex.Message);
                        }
                    }
                }
            }

            OnProgress("Clean registry.");
            try
            {
                // A failure here is reported and does not stop the registry cleanup that follows.
                OfficeRepair.RepairIcon();
            }
            catch (Exception ex)
            {
                OnProgress(ex.Message);
            }

            // namedKeys lists exact subkeys that are removed by name (mode 0). matchingKeys lists
            // parent keys whose subkeys are removed when their names contain the fragment,
            // ignoring case (mode 1).
            RegInfo namedKeys = new RegInfo();
            namedKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft", "Office\\");
            namedKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft", "AppVISV\\");
            namedKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft", "Office\\");
            namedKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft", "AppVISV\\");
            namedKeys.AddInfo(RegistryHive.LocalMachine, "SYSTEM\\CurrentControlSet\\Services", "ose\\");
            namedKeys.AddInfo(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft", "Office\\");

            RegInfo matchingKeys = new RegInfo();
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "Microsoft Office");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "Microsoft Office");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "Microsoft Visio");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "Microsoft Visio");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "Microsoft Project");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "Microsoft Project");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Office\\Delivery\\SourceEngine\\Downloads", "0FF1CE}-");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "0FF1CE");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Installer\\Upgrade Codes", "F01FEC");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products", "F01FEC");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Office\\Delivery\\SourceEngine\\Downloads", "0FF1CE}-");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "0FF1CE");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\Upgrade Codes", "F01FEC");
            matchingKeys.AddInfo(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products", "F01FEC");
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\Features", "F01FEC");
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\Products", "F01FEC");
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\UpgradeCodes", "F01FEC");

            // These two run at once rather than being queued. They remove any Uninstall entry
            // whose UninstallString contains the setup controller path, and they sit outside any
            // try, so an exception here ends RemoveAllOffice.
            DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "UninstallString", "Office Setup Controller\\Setup.exe");
            DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", "UninstallString", "Office Setup Controller\\Setup.exe");

            // Added to matchingKeys before the lists are processed, so they are handled together
            // with the other fragment matches.
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\Win32Assemblies", "Office16");
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\Win32Assemblies", "Office15");
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\Win32Assemblies", "Office14");
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\Win32Assemblies", "Office12");
            matchingKeys.AddInfo(RegistryHive.ClassesRoot, "Installer\\Win32Assemblies", "Office11");

            // Uses mode 1, a substring match: a ProductID "X" removes both an "X" and an "XY"
            // Uninstall subkey.
            foreach (ProductInfo product in ProductsList.Products)
            {
                try { DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\", product.ProductID, 1); }
                catch (Exception ex) { OnProgress(ex.Message); }
            }

            // Each item is attempted on its own, so one access failure does not stop the rest; the
            // reported error names the path and key.
            foreach (RegInfo item in namedKeys.GetList())
            {
                try
                {
                    DeleteRegistryKey(item.RegistryHive, item.RegPath, item.RegValue, 0);
                }
                catch (Exception ex)
                {
                    OnProgress("Error (" + item.RegPath + "\\" + item.RegValue + "): " + ex.Message);
                }
            }

            foreach (RegInfo item in matchingKeys.GetList())
            {
                try
                {
                    DeleteRegistryKey(item.RegistryHive, item.RegPath, item.RegValue, 1);
                }
                catch (Exception ex)
                {
                    OnProgress("Error (" + item.RegPath + "\\" + item.RegValue + "): " + ex.Message);
                }
            }

            OnProgress("Delete files and shortcuts.");
            DirectoryInfo programData = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            DirectoryInfo applicationData = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            DirectoryInfo commonPrograms = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms));
            DirectoryInfo programFiles = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            DirectoryInfo commonFiles = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
            // These variables exist only on 64-bit Windows. On 32-bit the native folders are the
            // plain ones, which stand in for them (the x64 folders are read on 64-bit only).
            DirectoryInfo programFilesX64 = new DirectoryInfo(Environment.GetEnvironmentVariable("ProgramW6432") ?? programFiles.FullName);
            DirectoryInfo commonFilesX64 = new DirectoryInfo(Environment.GetEnvironmentVariable("CommonProgramW6432") ?? commonFiles.FullName);

            if (programData == null) throw new ArgumentNullException(nameof(programData), "Value is null, please check your system variables.");
            if (applicationData == null) throw new ArgumentNullException(nameof(applicationData), "Value is null, please check your system variables.");
            if (commonPrograms == null) throw new ArgumentNullException(nameof(commonPrograms), "Value is null, please check your system variables.");
            if (programFiles == null) throw new ArgumentNullException(nameof(programFiles), "Value is null, please check your system variables.");
            if (commonFiles == null) throw new ArgumentNullException(nameof(commonFiles), "Value is null, please check your system variables.");
            if (programFilesX64 == null) throw new ArgumentNullException(nameof(programFilesX64), "Value is null, please check your system variables.");
            if (commonFilesX64 == null) throw new ArgumentNullException(nameof(commonFilesX64), "Value is null, please check your system variables.");

            // Explorer processes are killed before folders are deleted, followed by a one-second
            // pause. Nothing in this method starts Explorer again.
            foreach (Process explorer in Process.GetProcessesByName("explorer"))
            {
                explorer.Kill();
            }

            Thread.Sleep(1000);

            // The SpecialFolder paths follow the bitness of the current process, so a 32-bit
            // process on 64-bit Windows gets the x86 folders here, and the list below adds the
            // native ones.
            List<string> path = new List<string>(5) { programFiles.FullName + "\\Microsoft Office", programFiles.FullName + "\\Microsoft Office 16", programFiles.FullName + "\\Microsoft Office 15", commonFiles.FullName + "\\microsoft shared\\ClickToRun", programData.FullName + "\\Microsoft\\ClickToRun", programData.FullName + "\\Microsoft\\Office", commonFiles.FullName + "\\Microsoft Shared\\Office16", commonFiles.FullName + "\\Microsoft Shared\\Source Engine", commonFiles.FullName + "\\Microsoft Shared\\Office15", commonFiles.FullName + "\\Microsoft Shared\\Office14", commonFiles.FullName + "\\Microsoft Shared\\Office12", commonFiles.FullName + "\\Microsoft Shared\\Office11" };
            // In a 64-bit process programFilesX64 and programFiles name the same folder, so these
            // entries repeat earlier ones. The Directory.Exists check below skips a folder that
            // has already been deleted.
            if (Environment.Is64BitOperatingSystem)
            {
                path.Add(programFilesX64.FullName + "\\Microsoft Office");
                path.Add(programFilesX64.FullName + "\\Microsoft Office 16");
                path.Add(programFilesX64.FullName + "\\Microsoft Office 15");
                path.Add(commonFilesX64.FullName + "\\microsoft shared\\ClickToRun");
                path.Add(commonFilesX64.FullName + "\\Microsoft Shared\\Office16");
                path.Add(commonFilesX64.FullName + "\\Microsoft Shared\\Office15");
                path.Add(commonFilesX64.FullName + "\\Microsoft Shared\\Office14");
                path.Add(commonFilesX64.FullName + "\\Microsoft Shared\\Office12");
                path.Add(commonFilesX64.FullName + "\\Microsoft Shared\\Office11");
                path.Add(commonFilesX64.FullName + "\\Microsoft Shared\\Source Engine");
            }

            // Prefixes of file names in the root of the common Start menu Programs folder. Any
            // file that starts with one is deleted, so "Excelsior.lnk" would match "Excel".
            List<string> namelist = new List<string>()
            {
                "Access",
                "Excel",
                "Skype for Business",
                "OneDrive for Business",
                "SharePoint",
                "OneNote 20",
                "Outlook",
                "PowerPoint",
                "Project",
                "Publisher",
                "Visio",
                "Word"
            };

            foreach (string temppath in path)
            {
                if (Directory.Exists(temppath)) { DeleteFilesByPath(new DirectoryInfo(temppath)); }
            }

            // Only the top-level folders of the common Programs menu whose names start with one of
            // these prefixes, ignoring case, are deleted.
            foreach (string dir in Directory.GetDirectories(commonPrograms.FullName))
            {
                if (Path.GetFileName(dir).StartsWith("Microsoft Office", StringComparison.OrdinalIgnoreCase)
                    || Path.GetFileName(dir).StartsWith("Office 2013", StringComparison.OrdinalIgnoreCase)
                    || Path.GetFileName(dir).StartsWith("SharePoint", StringComparison.OrdinalIgnoreCase))
                {
                    DeleteFilesByPath(new DirectoryInfo(dir));
                }
            }

            foreach (string filedir in Directory.GetFiles(commonPrograms.FullName))
            {
                FileInfo singlefile = new FileInfo(filedir);
                foreach (string name in namelist)
                {
                    // If two prefixes match the same file, the second Delete finds nothing;
                    // FileInfo.Delete does not throw for a missing file.
                    if (singlefile.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase)) singlefile.Delete();
                }
            }
        }

        /// <summary>
        /// Forwards each non-empty output line as "Info: &lt;line&gt;". The null Data that signals
        /// the end of the stream is dropped.
        /// </summary>
        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                OnProgress("Info: " + e.Data);
            }
        }

        /// <summary>
        /// Scans the Installer UserData products for S-1-5-18 and returns the LocalPackage path of
        /// each product whose DisplayName contains productName, ignoring case. Entries that lack
        /// either value are skipped. On an exception the error is reported, and the paths found so
        /// far are still returned.
        /// </summary>
        private List<string> GetMSIPackages(string productName)
        {
            List<string> packages = new List<string>(2);
            try
            {
                using RegistryKey lmbase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using RegistryKey userDataKeyBase = lmbase.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products");
                if (userDataKeyBase != null)
                {
                    foreach (string subKeyName in userDataKeyBase.GetSubKeyNames())
                    {
                        using RegistryKey userDataKey = userDataKeyBase.OpenSubKey($@"{subKeyName}\InstallProperties");
                        if (userDataKey != null)
                        {
                            if (!(userDataKey.GetValue("DisplayName") is null) && !(userDataKey.GetValue("LocalPackage") is null) && userDataKey.GetValue("DisplayName").ToString().Contains(productName, StringComparison.OrdinalIgnoreCase))
                            {
                                packages.Add(userDataKey.GetValue("LocalPackage").ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnProgress(AppData.GetResource("Error") + ": " + ex.Message);
            }
            return packages;
        }

        /// <summary>
        /// Works depth-first. The files here are deleted one by one after their attributes are
        /// cleared, then each subfolder is handled recursively, and finally the folder itself is
        /// removed. Failures are reported and the walk continues, so everything that can be deleted
        /// is.
        /// </summary>
        private void DeleteFilesByPath(DirectoryInfo targetPath)
        {
            FileInfo[] files = targetPath.GetFiles();
            foreach (FileInfo file in files)
            {
                try { File.SetAttributes(file.FullName, FileAttributes.Normal); file.Delete(); }
                catch (Exception ex) { OnProgress(AppData.GetResource("Error") + ": " + ex.Message); }
            }

            DirectoryInfo[] childrenPaths = targetPath.GetDirectories();
            foreach (DirectoryInfo childrenPath in childrenPaths)
            {
                try
                {
                    // A subfolder whose full path is 200 characters or more is first moved to
                    // "<parent>\a". MoveTo updates childrenPath, so the recursion uses the shorter
                    // path.
                    if (childrenPath.FullName.Length >= 200) childrenPath.MoveTo(targetPath.FullName + "\\a");
                    DeleteFilesByPath(childrenPath);
                    childrenPath.Refresh();
                }
                catch (Exception ex)
                {
                    OnProgress(ex.Message);
                }
            }

            // The recursive delete removes whatever the passes above left behind, together with
            // the folder itself.
            try { Directory.Delete(targetPath.FullName, true); }
            catch (Exception ex) { OnProgress(ex.Message); }
        }

        /// <summary>
        /// Mode 0 deletes each subkey tree under regPath\regValue one at a time, and removes
        /// regValue itself only if all of those succeed. Any other mode deletes every subkey of
        /// regPath whose name contains regValue, ignoring case. A missing regPath does nothing.
        /// Exceptions from opening or deleting reach the caller, which reports them.
        /// </summary>
        private static void DeleteRegistryKey(RegistryHive registryHive, string regPath, string regValue, int mode)
        {
            using RegistryKey regEntity = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            using RegistryKey regKey = regEntity.OpenSubKey(regPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
            if (regKey != null)
            {
                if (mode == 0)
                {
                    bool editError = false;
                    using RegistryKey guidKey = regKey.OpenSubKey(regValue, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                    if (guidKey != null)
                    {
                        foreach (string subKey in guidKey.GetSubKeyNames())
                        {
                            // A failed child only sets editError, so the remaining children are
                            // still tried and the parent key is kept.
                            try { guidKey.DeleteSubKeyTree(subKey, false); }
                            catch { editError = true; }
                        }
                    }
                    // When guidKey is missing editError stays false; DeleteSubKeyTree with
                    // throwOnMissingSubKey false then does nothing.
                    if (!editError)
                    {
                        regKey.DeleteSubKeyTree(regValue, false);
                    }
                }
                else
                {
                    foreach (string subKey in regKey.GetSubKeyNames())
                    {
                        if (subKey.Contains(regValue, StringComparison.OrdinalIgnoreCase))
                        {
                            regKey.DeleteSubKeyTree(subKey, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes each subkey of regPath whose keyName value contains regValue, ignoring case. The
        /// key opened for each subkey is closed at the end of its turn.
        /// </summary>
        private static void DeleteRegistryKey(RegistryHive registryHive, string regPath, string keyName, string regValue)
        {
            using RegistryKey regEntity = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
            using RegistryKey regKey = regEntity.OpenSubKey(regPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
            if (regKey != null)
            {
                foreach (string subKey in regKey.GetSubKeyNames())
                {
                    using RegistryKey subRegKey = regKey.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                    object value = subRegKey.GetValue(keyName);
                    // The call without a flag throws if the subkey is already gone, and nothing
                    // here catches it.
                    if (value != null && (value.ToString()?.Contains(regValue, StringComparison.OrdinalIgnoreCase)) == true)
                        regKey.DeleteSubKeyTree(subKey);
                }
            }
        }

        /// <summary>
        /// 当发生进度变化时触发的回调事件。
        /// </summary>
        public event ProgressChangedEventHandler? ProgressChanged;

        /// <summary>
        /// Raises ProgressChanged with the text; when nothing is subscribed, the message is
        /// dropped.
        /// </summary>
        private void OnProgress(string progressInfo)
        {
            ProgressChanged?.Invoke(this, new ProcessingEventArgs(progressInfo));
        }
    }
}
