/*
 * Scans the Office\Data tree under an installation source and records one InstallationData entry
 * for each version folder and platform whose versioned config cab (v64_ or v32_ plus the folder
 * name) exists. For each entry it checks that the required cab and stream files exist. It also
 * uses CheckFileInfo to confirm that the descriptor inside the platform cab reports the same
 * version and the expected platform, and any failure sets HasError and logs a warning. A second
 * pass then runs over the error-free entries: it reads language IDs from the stream file names,
 * checks each language cab the same way, and adds only the languages that pass. All scanning runs
 * in the constructor, and the results are exposed through HasInstallation and InstallationList.
 */
using OfficeToolPlus.Functions.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace OfficeToolPlus.Office
{
    internal class OfficeInstallation
    {
        /// <summary>
        /// Receives the missing-file and mismatch warnings from the constructor and the extraction
        /// errors from CheckFileInfo.
        /// </summary>
        private readonly ILogger stringLogger = new StringLogger();

        /// <summary>
        /// Set by the first version folder that has a v64_ or v32_ config cab. It stays false when
        /// Office\Data is absent or no folder qualifies, and it is true even if every entry has
        /// HasError.
        /// </summary>
        internal bool HasInstallation { get; private set; }

        /// <summary>
        /// A folder with both config cabs produces two entries with the same Version, the 64-bit
        /// one first.
        /// </summary>
        internal List<InstallationData> InstallationList { get; private set; } = new();

        /// <summary>
        /// Paths are built by plain concatenation with backslash-led suffixes, so a source of
        /// C:\Src is scanned at C:\Src\Office\Data\.
        /// </summary>
        public OfficeInstallation(string InstallationPath)
        {
            var InstallationDirectoryInfo = new DirectoryInfo(InstallationPath + @"\Office\Data\");
            if (InstallationDirectoryInfo.Exists)
            {
                // Each subdirectory name is treated as a version string and is later compared with
                // the PackageVersion read from the descriptor.
                var VersionList = InstallationDirectoryInfo.GetDirectories();
                foreach (var VersionItem in VersionList)
                {
                    // Only the existence of this config cab decides whether a 64-bit entry is
                    // created. For folder 16.0.1, Data\v64_16.0.1.cab must exist; the other files
                    // only affect HasError.
                    var Is64VersionConfigCabExists = File.Exists(InstallationPath + @"\Office\Data\v64_" + VersionItem.Name + ".cab");
                    if (Is64VersionConfigCabExists)
                    {
                        var MissingFile = false;
                        var CheckFileList = new List<string>
                        {
                            InstallationPath + @"\Office\Data\v64.cab",
                            VersionItem.FullName + @"\i640.cab",
                            VersionItem.FullName + @"\s640.cab",
                            VersionItem.FullName + @"\stream.x64.x-none.dat"
                        };
                        // Every file is checked rather than stopping at the first gap, so each
                        // missing file gets its own log line.
                        foreach (var CheckFileItem in CheckFileList)
                        {
                            if (!File.Exists(CheckFileItem))
                            {
                                MissingFile = true;
                                stringLogger.LogMessage(LogLevel.Warning, "CheckInstallation", "File missing: " + CheckFileItem);
                            }
                        }
                        // The descriptor is read only when s640.cab exists, because its absence
                        // was already flagged above. A null result from a failed extraction leaves
                        // HasError unchanged.
                        if (File.Exists(VersionItem.FullName + @"\s640.cab"))
                        {
                            var FileInfoResult = CheckFileInfo(VersionItem.FullName + @"\s640.cab");
                            if (FileInfoResult != null)
                            {
                                // The version must match the folder name ignoring case, and a
                                // descriptor reporting x86 inside the 64-bit cab marks the entry
                                // as faulty.
                                if (!FileInfoResult.Version.Equals(VersionItem.Name, StringComparison.OrdinalIgnoreCase) || FileInfoResult.Is32Platform)
                                {
                                    MissingFile = true;
                                    stringLogger.LogMessage(LogLevel.Warning, "CheckInstallation", $"File information mismatch: {VersionItem.Name}, target is: {FileInfoResult.Version}, is x86: {FileInfoResult.Is32Platform}");
                                }
                            }
                        }
                        // Language starts empty and is filled by the second pass. ChannelData is
                        // read from the versioned config cab even when HasError is set.
                        InstallationList.Add(new InstallationData
                        {
                            Version = VersionItem.Name,
                            ChannelData = VersionChecker.GetChannelDataFromFile(InstallationPath + @"\Office\Data\v64_" + VersionItem.Name + ".cab"),
                            Language = new List<string>(),
                            Is32Platform = false,
                            HasError = MissingFile
                        });
                        HasInstallation = true;
                    }
                    var Is32VersionConfigCabExists = File.Exists(InstallationPath + @"\Office\Data\v32_" + VersionItem.Name + ".cab");
                    if (Is32VersionConfigCabExists)
                    {
                        var MissingFile = false;
                        // Unlike the 64-bit list, the 32-bit list also requires i640.cab alongside
                        // i320.cab.
                        var CheckFileList = new List<string>
                        {
                            InstallationPath + @"\Office\Data\v32.cab",
                            VersionItem.FullName + @"\i320.cab",
                            VersionItem.FullName + @"\i640.cab",
                            VersionItem.FullName + @"\s320.cab",
                            VersionItem.FullName + @"\stream.x86.x-none.dat"
                        };
                        foreach (var CheckFileItem in CheckFileList)
                        {
                            if (!File.Exists(CheckFileItem))
                            {
                                MissingFile = true;
                                stringLogger.LogMessage(LogLevel.Warning, "CheckInstallation", "File missing: " + CheckFileItem);
                            }
                        }
                        if (File.Exists(VersionItem.FullName + @"\s320.cab"))
                        {
                            var FileInfoResult = CheckFileInfo(VersionItem.FullName + @"\s320.cab");
                            if (FileInfoResult != null)
                            {
                                // This is the reverse of the 64-bit platform test: here the
                                // descriptor must report x86.
                                if (!FileInfoResult.Version.Equals(VersionItem.Name, StringComparison.OrdinalIgnoreCase) || !FileInfoResult.Is32Platform)
                                {
                                    MissingFile = true;
                                    stringLogger.LogMessage(LogLevel.Warning, "CheckInstallation", $"File information mismatch: {VersionItem.Name}, target is: {FileInfoResult.Version}, is x86: {FileInfoResult.Is32Platform}");
                                }
                            }
                        }
                        InstallationList.Add(new InstallationData
                        {
                            Version = VersionItem.Name,
                            ChannelData = VersionChecker.GetChannelDataFromFile(InstallationPath + @"\Office\Data\v32_" + VersionItem.Name + ".cab"),
                            Language = new List<string>(),
                            Is32Platform = true,
                            HasError = MissingFile
                        });
                        HasInstallation = true;
                    }
                }

                // Runs only after both platforms of every folder are collected. Entries with
                // HasError get no languages, so their Language list stays empty.
                foreach (var VersionItem in InstallationList)
                {
                    if (!VersionItem.HasError)
                    {
                        var VersionStreamPrefix = VersionItem.Is32Platform ? "stream.x86." : "stream.x64.";
                        // Only stream files in the version folder itself with this entry's
                        // platform prefix are considered, which includes the x-none stream file.
                        var StreamFiles = Directory.GetFiles(InstallationPath + @"\Office\Data\" + VersionItem.Version + @"\", VersionStreamPrefix + "*.dat", SearchOption.TopDirectoryOnly);
                        foreach (var StreamFile in StreamFiles)
                        {
                            var StreamFileInfo = new FileInfo(StreamFile);
                            // Takes the text between the prefix and ".dat", so
                            // stream.x64.en-us.dat yields en-us.
                            var regex = new Regex(@$"(?<=({VersionStreamPrefix}))[.\s\S]*?(?=(.dat))", RegexOptions.Multiline | RegexOptions.Singleline);
                            var LanguageID = regex.Match(StreamFileInfo.Name).Value;
                            // IDs that the language table does not resolve are skipped without
                            // logging.
                            var LanguageInfo = LanguagesList.GetInfoByID(LanguageID, "en-us");
                            if (LanguageInfo != null)
                            {
                                var MissingFile = false;
                                var LanguageFileList = new List<string>();
                                if (VersionItem.Is32Platform)
                                {
                                    // The language cab is named s32 followed by the language's
                                    // LCID, inside the version folder.
                                    LanguageFileList.Add(InstallationPath + @"\Office\Data\" + VersionItem.Version + @"\s32" + LanguageInfo.LCID + ".cab");
                                    var Is32BitLanguageCabExists = File.Exists(InstallationPath + @"\Office\Data\" + VersionItem.Version + @"\s32" + LanguageInfo.LCID + ".cab");
                                    if (Is32BitLanguageCabExists)
                                    {
                                        // Passing the language ID makes CheckFileInfo read
                                        // MasterDescriptor.<id>.xml instead of the x-none
                                        // descriptor.
                                        var FileInfoResult = CheckFileInfo(InstallationPath + @"\Office\Data\" + VersionItem.Version + @"\s32" + LanguageInfo.LCID + ".cab", LanguageInfo.ID);
                                        if (FileInfoResult != null)
                                        {
                                            // The version and the platform must both agree with
                                            // the entry, not with the folder scan.
                                            if (!FileInfoResult.Version.Equals(VersionItem.Version, StringComparison.OrdinalIgnoreCase) || FileInfoResult.Is32Platform != VersionItem.Is32Platform)
                                            {
                                                MissingFile = true;
                                                stringLogger.LogMessage(LogLevel.Warning, "CheckInstallation", $"File information mismatch: {VersionItem.Version}\\s32{LanguageInfo.LCID}.cab, target is: {FileInfoResult.Version}, is x86: {FileInfoResult.Is32Platform}");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The 64-bit counterpart uses the s64 prefix with the same
                                    // LCID.
                                    LanguageFileList.Add(InstallationPath + @"\Office\Data\" + VersionItem.Version + @"\s64" + LanguageInfo.LCID + ".cab");
                                    var Is64BitLanguageCabExists = File.Exists(InstallationPath + @"\Office\Data\" + VersionItem.Version + @"\s64" + LanguageInfo.LCID + ".cab");
                                    if (Is64BitLanguageCabExists)
                                    {
                                        var FileInfoResult = CheckFileInfo(InstallationPath + @"\Office\Data\" + VersionItem.Version + @"\s64" + LanguageInfo.LCID + ".cab", LanguageInfo.ID);
                                        if (FileInfoResult != null)
                                        {
                                            if (!FileInfoResult.Version.Equals(VersionItem.Version, StringComparison.OrdinalIgnoreCase) || FileInfoResult.Is32Platform != VersionItem.Is32Platform)
                                            {
                                                MissingFile = true;
                                                stringLogger.LogMessage(LogLevel.Warning, "CheckInstallation", $"File information mismatch: {VersionItem.Version}\\s64{LanguageInfo.LCID}.cab, target is: {FileInfoResult.Version}, is x86: {FileInfoResult.Is32Platform}");
                                            }
                                        }
                                    }
                                }

                                // A missing language cab is caught here, since the descriptor
                                // check above was skipped for it.
                                foreach (var LanguageFileItem in LanguageFileList)
                                {
                                    if (!File.Exists(LanguageFileItem))
                                    {
                                        MissingFile = true;
                                        stringLogger.LogMessage(LogLevel.Warning, "CheckInstallation", "File missing: " + LanguageFileItem);
                                    }
                                }

                                // A language is listed only when its cab exists and, if its
                                // descriptor could be read, that descriptor matches.
                                if (!MissingFile)
                                {
                                    VersionItem.Language.Add(LanguageInfo.ID);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts a single descriptor XML from a cab into AppData.TempInfo using the Windows
        /// expand command, then reads the PackageVersion and PackagePlatform properties. It returns
        /// an InstallationData holding only Version and Is32Platform. Any failure (no extracted
        /// file, malformed XML, a missing attribute or an empty version) is logged and turned into
        /// null. The platform defaults to x86 when no PackagePlatform property is found.
        /// </summary>
        private InstallationData? CheckFileInfo(string filePath, string? languageID = null)
        {
            var InfoFileName = "MasterDescriptor.x-none.xml";
            var PackageVersion = string.Empty;
            var PackageIs32Platform = true;
            if (!string.IsNullOrEmpty(languageID))
            {
                InfoFileName = $"MasterDescriptor.{languageID}.xml";
            }
            try
            {
                // -F: selects the one file to pull out of the cab, and both paths are quoted so
                // that spaces survive.
                using var ExpandProcess = new Process
                {
                    StartInfo = { FileName = "expand", UseShellExecute = true, WindowStyle = ProcessWindowStyle.Hidden, Arguments = $"\"{filePath}\" -F:{InfoFileName} \"{AppData.TempInfo.FullName}\"" }
                };
                ExpandProcess.Start();
                // The exit code is not read, so success is judged only by whether the extracted
                // file appears afterwards.
                ExpandProcess.WaitForExit();

                if (File.Exists(AppData.TempInfo.FullName + $"\\{InfoFileName}"))
                {
                    var PackagePropertyList = XElement.Load(AppData.TempInfo.FullName + $"\\{InfoFileName}").Element("Properties");
                    // When Properties is missing, enumerating the null result throws and the catch
                    // below returns null.
                    foreach (var item in PackagePropertyList?.Elements()!)
                    {
                        if (item.Attribute("name")!.Value.Equals("PackageVersion", StringComparison.OrdinalIgnoreCase))
                        {
                            PackageVersion = item.Attribute("value")!.Value;
                        }
                        else if (item.Attribute("name")!.Value.Equals("PackagePlatform", StringComparison.OrdinalIgnoreCase))
                        {
                            // Any value other than x86 is treated as a 64-bit package.
                            PackageIs32Platform = item.Attribute("value")!.Value.Equals("x86", StringComparison.OrdinalIgnoreCase);
                        }
                    }

                    // The extracted file is removed before the version check, so a later call with
                    // the same descriptor name cannot read this copy.
                    File.Delete(AppData.TempInfo.FullName + $"\\{InfoFileName}");

                    if (string.IsNullOrEmpty(PackageVersion))
                    {
                        throw new Exception("Version is empty!");
                    }
                }
                else
                {
                    // Thrown so that the shared catch logs the failure and returns null.
                    throw new FileNotFoundException($"File not found: {InfoFileName}.", AppData.TempInfo.FullName + $"\\{InfoFileName}");
                }
            }
            catch (Exception ex)
            {
                stringLogger.LogMessage(LogLevel.Error, "CheckInstallation", $"Can not check CAB file info, file: {filePath}, message: {ex.Message}");
                return null;
            }

            return new InstallationData
            {
                Version = PackageVersion,
                Is32Platform = PackageIs32Platform
            };
        }
    }
}
