/*
 * Holds independent static routines that reset Windows and Office state. Two of them re-register
 * script components or rewrite the Program Files registry paths. The others delete Office
 * file-type class keys, clear activation-related registry values and store files while the
 * software protection service is stopped, delete Office 16.0 settings and profile folders, or
 * remove the Normal template. They write to HKEY_CLASSES_ROOT, HKEY_LOCAL_MACHINE and
 * HKEY_CURRENT_USER. Only the folder deletions in RestoreOfficeSettings swallow exceptions;
 * registry errors reach the caller.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace OfficeToolPlus.Office
{
    public static class OfficeRepair
    {
        /// <summary>
        /// Deletes each listed class key with everything beneath it, so any icon and handler
        /// settings stored there go too. Passing false means absent keys are ignored.
        /// </summary>
        public static void RepairIcon()
        {
            var BaseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Default);
            // Covers the new and old Word, PowerPoint and Excel extensions together with the
            // ProgIDs numbered 12 and 8.
            var SubKeyList = new List<string> {".docx", ".doc", ".pptx", ".ppt", ".xlsx", ".xls", "Word.Document.12", "Word.Document.8", "PowerPoint.Show.12", "PowerPoint.Show.8", "Excel.Sheet.12", "Excel.Sheet.8",};
            foreach (var SubKeyItem in SubKeyList)
            {
                BaseKey.DeleteSubKeyTree(SubKeyItem, false);
            }
            BaseKey.Close();
        }

        /// <summary>
        /// The service is stopped before its registry values and store files are touched and is
        /// started again at the end, so the order of these steps matters.
        /// </summary>
        public static void RepairActivation()
        {
            var SppService = new ServiceController { ServiceName = @"sppsvc" };
            // Status is read once; a service that is not running is left alone. WaitForStatus
            // throws a TimeoutException if the service is not stopped within 10 seconds.
            if (SppService.Status == ServiceControllerStatus.Running)
            {
                SppService.Stop();
                SppService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
            }
            // Registry64 opens the native 64-bit view even from a 32-bit process.
            using var BaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            using var KMSRegistry = BaseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SoftwareProtectionPlatform", RegistryKeyPermissionCheck.ReadWriteSubTree);
            // The key is assumed to exist. DeleteValue with false ignores values that are not
            // present.
            KMSRegistry!.DeleteValue("KeyManagementServiceName", false);
            KMSRegistry.DeleteValue("DisableDnsPublishing", false);
            KMSRegistry.DeleteValue("DisableKeyManagementServiceHostCaching", false);
            KMSRegistry.DeleteValue("KeyManagementServicePort", false);
            // Removes the application subkey named by that identifier with its whole tree.
            KMSRegistry.DeleteSubKeyTree("0ff1ce15-a989-479d-af46-f275c6370663", false);

            using var IFEORegistry = BaseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options", RegistryKeyPermissionCheck.ReadWriteSubTree);
            // Drops the entire Image File Execution Options entry for SppExtComObj.exe.
            IFEORegistry!.DeleteSubKeyTree("SppExtComObj.exe", false);
            // The Sysnative alias is visible only to 32-bit processes on 64-bit Windows, where it
            // maps to the native System32 folder.
            var DLLPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Sysnative\SppExtComObjHook.dll";
            if (File.Exists(DLLPath))
            {
                File.Delete(DLLPath);
            }
            // Only the three store files are removed; the store_test directory itself is kept.
            var DataPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Sysnative\spp\store_test\2.0\";
            if (Directory.Exists(DataPath))
            {
                if (File.Exists(DataPath + "data.dat"))
                {
                    File.Delete(DataPath + "data.dat");
                }
                if (File.Exists(DataPath + "tokens.dat"))
                {
                    File.Delete(DataPath + "tokens.dat");
                }
                if (File.Exists(DataPath + @"cache\cache.dat"))
                {
                    File.Delete(DataPath + @"cache\cache.dat");
                }
            }
            // Restarts the service stopped above and then releases the controller.
            SppService.Start();
            SppService.Dispose();
        }

        /// <summary>
        /// Silently registers five script components one after another with regsvr32, reusing a
        /// single Process object by swapping Arguments and waiting for each run. Exit codes are not
        /// checked.
        /// </summary>
        public static void RepairVBSExtension()
        {
            var Process = new Process
            {
                StartInfo = { FileName = "regsvr32", UseShellExecute = true, Arguments = "/s vbscript.dll" }
            };
            Process.Start();
            Process.WaitForExit();

            Process.StartInfo.Arguments = "/s scrrun.dll";
            Process.Start();
            Process.WaitForExit();

            Process.StartInfo.Arguments = "/s jscript.dll";
            Process.Start();
            Process.WaitForExit();

            Process.StartInfo.Arguments = "/s wshom.ocx";
            Process.Start();
            Process.WaitForExit();

            Process.StartInfo.Arguments = "/s wshext.dll";
            Process.Start();
            Process.WaitForExit();

            Process.Close();

            // An empty RegName writes the key's default value. Kind defaults to REG_SZ, and
            // ExpandString is used where %SystemRoot% must be expanded when the value is read.
            var RegList = new List<RegInfo>
            {
                new RegInfo { RegPath = @".vbs", RegValue = @"VBSFile" },
                new RegInfo { RegPath = @".vbs\PersistentHandler", RegValue = @"{5e941d80-bf96-11cd-b579-08002b30bfeb}" },
                new RegInfo { RegPath = @"VBSFile", RegValue = @"VBScript Script File" },
                new RegInfo { RegPath = @"VBSFile", RegName = @"FriendlyTypeName", RegValue = @"@%SystemRoot%\System32\wshext.dll,-4802", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\DefaultIcon", RegValue = @"%SystemRoot%\System32\WScript.exe,2", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\ScriptEngine", RegValue = "VBScript" },
                new RegInfo { RegPath = @"VBSFile\ScriptHostEncode", RegValue = "{85131631-480C-11D2-B1F9-00C04F86C324}" },
                new RegInfo { RegPath = @"VBSFile\Shell", RegValue = @"Open" },
                new RegInfo { RegPath = @"VBSFile\Shell\Edit\Command", RegValue = @"""%SystemRoot%\System32\Notepad.exe"" %1", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\Shell\Open\Command", RegValue = @"""%SystemRoot%\System32\WScript.exe"" ""%1"" %*", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\Shell\Open2", RegValue = @"Open &with Command Prompt", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\Shell\Open2", RegName = "MUIVerb", RegValue = @"@%SystemRoot%\System32\wshext.dll,-4511", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\Shell\Open2\Command", RegValue = @"""%SystemRoot%\System32\CScript.exe"" ""%1"" %*", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\Shell\Print\Command", RegValue = @"""%SystemRoot%\System32\Notepad.exe"" /p %1", RegistryValueKind = RegistryValueKind.ExpandString },
                new RegInfo { RegPath = @"VBSFile\ShellEx\ContextMenuHandlers\OpenGLShExt", RegName = "", RegValue = @"{E97DEC16-A50D-49bb-AE24-CF682282E08D}" },
                new RegInfo { RegPath = @"VBSFile\ShellEx\DropHandler", RegValue = @"{60254CA5-953B-11CF-8C96-00AA00B8708C}" },
                new RegInfo { RegPath = @"VBSFile\ShellEx\PropertySheetHandlers\WSHProps", RegValue = @"{60254CA5-953B-11CF-8C96-00AA00B8708C}" },
            };

            var BaseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Default);
            foreach (var RegItem in RegList)
            {
                // CreateSubKey opens the key if it exists, so listed values are overwritten and
                // any others are left as they are.
                using var RegKey = BaseKey.CreateSubKey(RegItem.RegPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                RegKey.SetValue(RegItem.RegName, RegItem.RegValue, RegItem.RegistryValueKind);
            }
            BaseKey.Close();
        }

        public static void RepairSystemVariables()
        {
            // Keeps the first three characters of the Windows folder, so C:\Windows gives C:\.
            var SystemRootDrive = Environment.GetFolderPath(Environment.SpecialFolder.Windows).Remove(3);
            var Program = "Program Files";
            // On 64-bit Windows the native view gets both the plain and the (x86) folders, and
            // Program switches to the (x86) folder for the 32-bit view.
            if (Environment.Is64BitOperatingSystem)
            {
                Program = @"Program Files (x86)";
                var BaseKey64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var Registry64 = BaseKey64.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion", RegistryKeyPermissionCheck.ReadWriteSubTree);
                Registry64!.SetValue("CommonFilesDir", SystemRootDrive + @"Program Files\Common Files");
                Registry64.SetValue("CommonFilesDir (x86)", SystemRootDrive + @"Program Files (x86)\Common Files");
                Registry64.SetValue("CommonW6432Dir", SystemRootDrive + @"Program Files\Common Files");
                Registry64.SetValue("ProgramFilesDir", SystemRootDrive + @"Program Files");
                Registry64.SetValue("ProgramFilesDir (x86)", SystemRootDrive + @"Program Files (x86)");
                // Stored as a plain string containing the literal %ProgramFiles%, because a string
                // passed to SetValue defaults to REG_SZ.
                Registry64.SetValue("ProgramFilesPath", @"%ProgramFiles%");
                Registry64.SetValue("ProgramW6432Dir", SystemRootDrive + @"Program Files");
                Registry64.Close();
                BaseKey64.Close();
            }
            var BaseKey32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var Registry32 = BaseKey32.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion", RegistryKeyPermissionCheck.ReadWriteSubTree);

            // With C:\ on 64-bit Windows, the 32-bit view gets ProgramFilesDir C:\Program Files
            // (x86) and ProgramW6432Dir C:\Program Files. On 32-bit Windows both are C:\Program
            // Files.
            if (Environment.Is64BitOperatingSystem)
            {
                Registry32!.SetValue("CommonFilesDir (x86)", SystemRootDrive + Program + @"\Common Files");
                Registry32.SetValue("ProgramFilesDir (x86)", SystemRootDrive + Program);
                Registry32.SetValue("ProgramFilesPath", @"%ProgramFiles(x86)%");
            }
            else
            {
                Registry32!.SetValue("ProgramFilesPath", @"%ProgramFiles%");
            }
            Registry32.SetValue("CommonFilesDir", SystemRootDrive + Program + @"\Common Files");
            Registry32.SetValue("CommonW6432Dir", SystemRootDrive + @"Program Files\Common Files");
            Registry32.SetValue("ProgramFilesDir", SystemRootDrive + Program);
            Registry32.SetValue("ProgramW6432Dir", SystemRootDrive + @"Program Files");
            Registry32.Close();
            BaseKey32.Close();
        }

        /// <summary>
        /// Clears per-user Office 16.0 settings first, then machine-wide user-settings subkeys,
        /// then local and roaming Office profile folders.
        /// </summary>
        public static void RestoreOfficeSettings()
        {
            var UserBaseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            var OfficeRegistry = UserBaseKey.OpenSubKey(@"Software\Microsoft\Office", RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (OfficeRegistry != null)
            {
                // Removes the whole 16.0 tree under the current user's Office key; false ignores a
                // missing subkey.
                OfficeRegistry.DeleteSubKeyTree("16.0", false);
                OfficeRegistry.Close();
            }

            var MachineBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // Each subkey is deleted but the User Settings key itself is kept.
            var UserSettingsRegistry = MachineBaseKey.OpenSubKey(@"Software\WOW6432Node\Microsoft\Office\16.0\User Settings", RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (UserSettingsRegistry != null)
            {
                var SubKeyList = UserSettingsRegistry.GetSubKeyNames();
                foreach (var SubKeyItem in SubKeyList)
                {
                    UserSettingsRegistry.DeleteSubKeyTree(SubKeyItem, false);
                }
                UserSettingsRegistry.Close();
            }
            MachineBaseKey.Close();

            var Path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // No Exists check is made here, so a missing folder throws and is swallowed like any
            // other failure.
            try
            {
                var DirInfo = new DirectoryInfo(Path + @"\Microsoft\Office");
                DirInfo.Delete(true);
            }
            catch
            {
            }

            Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The roaming Office, Word and PowerPoint folders are each deleted separately, so one
            // failure does not stop the rest.
            var PathList = new List<string>
            {
                @"\Microsoft\Office",
                @"\Microsoft\Word",
                @"\Microsoft\PowerPoint"
            };
            foreach (var PathItem in PathList)
            {
                try
                {
                    var DirInfo = new DirectoryInfo(Path + PathItem);
                    if (DirInfo.Exists)
                    {
                        DirInfo.Delete(true);
                    }
                }
                catch
                {
                }
            }
        }

        public static void RestoreTemplates()
        {
            // File.Delete does not throw when Normal.dotm is absent, but it does throw when the
            // Templates folder is missing.
            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Templates\Normal.dotm");
        }

        /// <summary>
        /// Describes one registry write: an empty name targets the default value, and the kind
        /// defaults to REG_SZ.
        /// </summary>
        private class RegInfo
        {
            public string RegPath { get; set; } = string.Empty;
            public string RegName { get; set; } = string.Empty;
            public string RegValue { get; set; } = string.Empty;
            public RegistryValueKind RegistryValueKind { get; set; } = RegistryValueKind.String;
        }
    }
}
