/*
 * Checks for, fetches and applies program updates from one of three kinds of source named by the
 * server list: a file manifest, a GitHub release, or a web page. CheckUpdate runs GetLink to read
 * the source type, links and version, then decides whether an update exists; for a manifest it
 * keeps the files that are missing or whose SHA-256 hash differs. DownloadUpdate must follow; it
 * puts changed files in place and holds a downloaded main module in the temp folder. ApplyUpdate,
 * given the user's answer, starts that module and shuts the application down, or opens the release
 * page. Dispose deletes a held main module that was never started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Xml.Linq;
using OfficeToolPlus.Functions.Logger;

namespace OfficeToolPlus.Functions.Server;

public class AppUpdate : IDisposable
{
    /// <summary>
    /// Parsed from the Type attribute by exact name with Enum.Parse, so a name in different case
    /// throws. Unknown covers a disabled source or one whose type was never read.
    /// </summary>
    private enum ServerType
    {
        Unknown,
        Server,

        GitHub,

        Web
    }
    
    /// <summary>
    /// One manifest entry. FilePath is relative to the current directory and is joined to FileName
    /// by plain concatenation, as in "Lib\" + "a.dll".
    /// </summary>
    private class FileList
    {
        public bool IsMainModule { get; set; }

        public bool IsCompressed { get; set; }

        public string FilePath { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        public string FileHash { get; set; } = string.Empty;
    }

    private readonly List<FileList> filesList = new(40);

    public bool IsForced { get; private set; }

    /// <summary>
    /// Used only by the Web check, which compares it as text with the assembly version.
    /// </summary>
    private string NewVersion = string.Empty;

    /// <summary>
    /// Its meaning depends on the source: the manifest URL for Server, the Update element's Uri for
    /// GitHub and Web.
    /// </summary>
    private string UpdateLink = string.Empty;

    /// <summary>
    /// The prefix for manifest file downloads for Server; the page to open for GitHub and Web.
    /// </summary>
    private string SourceLink = string.Empty;

    private string UpdateLogUrl = string.Empty;

    /// <summary>
    /// What the user is asked before ApplyUpdate, once DownloadUpdate has run.
    /// </summary>
    public string UpdateLog { get; private set; } = string.Empty;

    /// <summary>
    /// True when DownloadUpdate left something for the user to confirm.
    /// </summary>
    public bool ShowLog { get; private set; }

    /// <summary>
    /// The downloaded main module, waiting in the temp folder for ApplyUpdate.
    /// </summary>
    private string? pendingMainModule;

    /// <summary>
    /// A field, so a type read from one server list stays set while GetLink moves on to the next
    /// list.
    /// </summary>
    private ServerType UpdateServerType;

    private readonly ILogger stringLogger = new StringLogger();

    /// <summary>
    /// Stops at the first server list whose Update element names a usable type. Attribute order
    /// matters: an Enabled value other than true resets the type to Unknown and skips the element's
    /// remaining attributes, and Uri must precede FileName and FilePath.
    /// </summary>
    private void GetLink()
    {
        foreach (var serverUrl in AppData.DataList)
        {
            var serverList = string.Empty;
            if (!ServerRequest.GetStringFromWeb(serverUrl, out serverList, 10000) || string.IsNullOrEmpty(serverList))
            {
                continue;
            }

            var serverLanguage = string.Empty;
            var serverUri = string.Empty;
            var root = XElement.Load(new StringReader(serverList));
            foreach (var el in root.Elements("Update"))
            {
                foreach (var att in el.Attributes())
                {
                    if (att.Name.ToString().Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                    {
                        // "true" moves on to the next attribute; any other boolean value disables
                        // the source.
                        if (Convert.ToBoolean(att.Value) is true) continue;
                        UpdateServerType = ServerType.Unknown;
                        break;
                    }

                    if (att.Name.ToString().Equals("Forced", StringComparison.OrdinalIgnoreCase))
                    {
                        IsForced = Convert.ToBoolean(att.Value);
                    }
                    else if (att.Name.ToString().Equals("Type", StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateServerType = Enum.Parse<ServerType>(att.Value);
                    }
                    else if (att.Name.ToString().Equals("Version", StringComparison.OrdinalIgnoreCase))
                    {
                        NewVersion = att.Value;
                    }
                    else if (att.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                    {
                        serverUri = att.Value;
                    }
                    else if (att.Name.ToString().Equals("FileName", StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateLink = string.Format(serverUri, att.Value);
                    }
                    else if (att.Name.ToString().Equals("FilePath", StringComparison.OrdinalIgnoreCase))
                    {
                        SourceLink = string.Format(serverUri, att.Value);
                    }
                }
            }

            // GitHub uses the Update Uri itself and needs no change-log URL, so it returns before
            // the Server elements are read.
            if (UpdateServerType == ServerType.GitHub)
            {
                UpdateLink = serverUri;
                return;
            }

            if (UpdateServerType == ServerType.Web)
            {
                UpdateLink = serverUri;
            }

            // Unknown tries the next server list; Server and Web go on to read the change-log URL.
            if (UpdateServerType == ServerType.Unknown) continue;
            if (UpdateServerType != ServerType.Server && UpdateServerType != ServerType.Web) continue;
            foreach (var element in root.Elements("Server"))
            {
                foreach (var attribute in from e in element.Elements("Language")
                         where e.Attribute("ID")!.Value.Equals(AppData.GetResource("Culture"),
                             StringComparison.OrdinalIgnoreCase)
                         select e.Attribute("ID"))
                {
                    serverLanguage = attribute!.Value;
                    break;
                }

                foreach (var att in element.Attributes())
                {
                    if (att.Name.ToString().Equals("Fallback", StringComparison.OrdinalIgnoreCase) &&
                        string.IsNullOrEmpty(serverLanguage))
                    {
                        serverLanguage = att.Value;
                    }
                    else if (att.Name.ToString().Equals("Uri", StringComparison.OrdinalIgnoreCase))
                    {
                        serverUri = att.Value;
                    }
                    else if (att.Name.ToString().Equals("LogName", StringComparison.OrdinalIgnoreCase))
                    {
                        // {0} takes the language and {1} the LogName, with the same culture and
                        // Fallback rules as the content link.
                        UpdateLogUrl = string.Format(serverUri, serverLanguage, att.Value);
                    }
                }
            }

            // Returns after the first usable list even when no LogName was found, which leaves
            // UpdateLogUrl empty.
            return;
        }
    }

    public bool CheckUpdate()
    {
        GetLink();
        switch (UpdateServerType)
        {
            case ServerType.Server:
            {
                using var wc = new WebClient { Encoding = Encoding.UTF8 };
                using (var stringReader = new StringReader(wc.DownloadString(UpdateLink)))
                {
                    var root = XElement.Load(stringReader);
                    foreach (var list in root.Elements("FileList"))
                    {
                        // An absent attribute counts as false; a present one must be a valid
                        // boolean, or the explicit conversion throws.
                        var mainModule = list.Attribute("IsMainModule") != null && (bool)list.Attribute("IsMainModule")!;
                        var compressed = list.Attribute("IsCompressed") != null && (bool)list.Attribute("IsCompressed")!;
                        var listFilePath = list.Element("FilePath")!.Value;
                        var listFileName = list.Element("FileName")!.Value;
                        // Both targets must stay inside their folders: a name containing "..\"
                        // that resolves outside either the program folder or the temp folder is
                        // logged and skipped.
                        if (!IsWithinFolder(Directory.GetCurrentDirectory(), listFilePath + listFileName) ||
                            !IsWithinFolder(AppData.TempInfo.FullName, AppData.TempInfo.FullName + "\\" + listFileName))
                        {
                            this.stringLogger.LogMessage(LogLevel.Warning, "Update",
                                $"Invalid file path: {listFilePath}{listFileName}");
                            continue;
                        }

                        filesList.Add(new FileList
                        {
                            FilePath = listFilePath,
                            FileName = listFileName,
                            FileHash = list.Element("FileHash")!.Value,
                            IsMainModule = mainModule, IsCompressed = compressed
                        });
                    }
                }

                wc.Dispose();
                // Walking backwards lets entries be removed without skipping the one that moves
                // into the freed index.
                for (var i = filesList.Count - 1; i >= 0; i--)
                {
                    var fileList = filesList[i];
                    // The main module is checked against the running executable, whatever name the
                    // manifest gives it.
                    var fileName = fileList.IsMainModule
                        ? Environment.ProcessPath
                        : fileList.FilePath + fileList.FileName;
                    var currentDir = Directory.GetCurrentDirectory();
                    // On a CD-ROM drive only the main module is kept. A UNC path is never passed
                    // to DriveInfo, which takes only a drive letter or root.
                    if (!currentDir.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase) &&
                        new DriveInfo(currentDir).DriveType == DriveType.CDRom && !fileList.IsMainModule)
                    {
                        filesList.Remove(fileList);
                        continue;
                    }

                    if (File.Exists(fileName))
                    {
                        // A matching hash means the installed copy is current, so the entry is
                        // dropped; mismatched and missing files stay.
                        if (new CheckHash(fileName, HashType.SHA256).CheckValue(filesList[i].FileHash))
                        {
                            filesList.Remove(fileList);
                            continue;
                        }

                        this.stringLogger.LogMessage(LogLevel.Info, "Update",
                            $"Update available. File: {fileList.FileName}, hash: {fileList.FileHash}");
                    }
                    else
                    {
                        this.stringLogger.LogMessage(LogLevel.Info, "Update",
                            $"File missing: {fileList.FileName}, hash: {fileList.FileHash}");
                    }
                }

                // True when at least one file still needs updating.
                if (filesList.Count == 0) return false;
                return true;
            }
            case ServerType.GitHub:
            {
                var tag_name = string.Empty;
                var html_url = string.Empty;
                var published_at = string.Empty;
                var draft = false;
                var prerelease = false;
                JsonDocumentOptions options = new()
                {
                    AllowTrailingCommas = true
                };
                using var wc = new WebClient { Encoding = Encoding.UTF8 };
                // The GitHub API rejects requests that carry no User-Agent header.
                wc.Headers.Add("User-Agent", "request");
                // The release object is read one top-level property at a time; trailing commas are
                // tolerated.
                var root = JsonDocument.Parse(wc.DownloadString(UpdateLink), options)
                    .RootElement.EnumerateObject();
                while (root.MoveNext())
                {
                    var element = root.Current;
                    if (element.NameEquals("tag_name")) tag_name = element.Value.GetString();
                    if (element.NameEquals("html_url")) html_url = element.Value.GetString();
                    if (element.NameEquals("draft")) draft = element.Value.GetBoolean();
                    if (element.NameEquals("prerelease")) prerelease = element.Value.GetBoolean();
                    if (element.NameEquals("published_at")) published_at = element.Value.GetDateTime().ToString();
                }

                wc.Dispose();
                // A tag read as a version, without a "v" prefix, counts only when newer than the
                // assembly version; any other tag counts when it differs from it as text.
                if (!draft && !prerelease && (Version.TryParse(tag_name.TrimStart('v', 'V'), out var tagVersion)
                        ? tagVersion > Application.ResourceAssembly.GetName().Version
                        : !tag_name.Equals(Application.ResourceAssembly.GetName().Version.ToString())))
                {
                    SourceLink = html_url;
                    // Holds the version change and the publish time; DownloadUpdate appends the
                    // question.
                    UpdateLog =
                        $"{AppData.GetResource("Version")} {Application.ResourceAssembly.GetName().Version} -> {tag_name}\n{AppData.GetResource("CheckVersionCreatedTimeUTC")} {published_at}";
                    return true;
                }

                return false;
            }
            case ServerType.Web:
            {
                if (!NewVersion.Equals(Application.ResourceAssembly.GetName().Version.ToString()))
                {
                    SourceLink = UpdateLink;
                    return true;
                }

                return false;
            }
            default:
                return false;
        }
    }

    /// <summary>
    /// Must follow CheckUpdate, which fills filesList and the links. Files other than the main
    /// module are put in place at once; the question for the user goes into UpdateLog.
    /// </summary>
    public void DownloadUpdate()
    {
        switch (UpdateServerType)
        {
            case ServerType.Server:
            {
                foreach (var fileList in filesList)
                {
                    // The target folder is created first so that the later move into it can
                    // succeed.
                    if (!string.IsNullOrEmpty(fileList.FilePath) && !Directory.Exists(fileList.FilePath))
                        Directory.CreateDirectory(fileList.FilePath);
                    // The file is downloaded into the temp folder under its bare name, and Wait
                    // blocks until the download finishes.
                    using var fs = File.Create(AppData.TempInfo.FullName + "\\" + fileList.FileName);
                    ServerRequest.DownloadFileAsync(new Uri(SourceLink + fileList.FilePath + fileList.FileName), fs, null,
                        default).Wait();
                    fs.Close();
                    // The archive is renamed away first so that extraction can write a file of the
                    // same name. The archive must contain a file with the entry's name, because
                    // the hash check below reads that name in the temp folder.
                    if (fileList.IsCompressed)
                    {
                        File.Move(AppData.TempInfo.FullName + "\\" + fileList.FileName,
                            AppData.TempInfo.FullName + "\\tmp.file", true);
                        ZipFile.ExtractToDirectory(AppData.TempInfo.FullName + "\\tmp.file", AppData.TempInfo.FullName);
                        File.Delete(AppData.TempInfo.FullName + "\\tmp.file");
                    }

                    if (new CheckHash(AppData.TempInfo.FullName + "\\" + fileList.FileName, HashType.SHA256)
                        .CheckValue(fileList.FileHash))
                    {
                        if (!fileList.IsMainModule)
                        {
                            // Replaces the installed file, overwriting it.
                            File.Move(AppData.TempInfo.FullName + "\\" + fileList.FileName,
                                fileList.FilePath + fileList.FileName, true);
                            continue;
                        }

                        // The main module replaces the running program, so it waits for the
                        // user's answer in ApplyUpdate.
                        pendingMainModule = AppData.TempInfo.FullName + "\\" + fileList.FileName;
                        ShowLog = true;
                        UpdateLog = GetUpdateLog() + "\n\n" + AppData.GetResource("QuesUpdateNow");
                    }
                    else
                    {
                        this.stringLogger.LogMessage(LogLevel.Warning, "Update",
                            $"Hash value check failure. File: {fileList.FileName}, hash: {fileList.FileHash}");
                        // A file that fails its hash check is deleted, and the installed copy
                        // stays as it was.
                        File.Delete(AppData.TempInfo.FullName + "\\" + fileList.FileName);
                    }
                }

                break;
            }
            case ServerType.GitHub:
                ShowLog = true;
                // Appends to the version text CheckUpdate put in UpdateLog; the Web case fetches a
                // change log instead.
                UpdateLog += "\n\n" + AppData.GetResource("QuesUpdateAvailable");
                break;
            case ServerType.Web:
                ShowLog = true;
                UpdateLog = GetUpdateLog() + "\n\n" + AppData.GetResource("QuesUpdateAvailable");
                break;
        }
    }

    /// <summary>
    /// With the user's yes (or a forced update), starts the downloaded main module with the
    /// current executable and folder as arguments, then ends this program so that the new one
    /// can replace it; for a GitHub or web release, opens its page.
    /// </summary>
    public void ApplyUpdate(bool isUpdate)
    {
        // A false answer returns at once and leaves any held main module for Dispose to delete.
        if (!isUpdate) return;
        switch (UpdateServerType)
        {
            case ServerType.Server:
                // Nothing is held when the main module was current, absent from the manifest, or
                // failed its hash check.
                if (pendingMainModule == null) break;
                Process.Start(pendingMainModule, "/UpdateFile \"" + Environment.ProcessPath + "\" /UpdatePath \"" +
                                                 Directory.GetCurrentDirectory() + "\"");
                // Cleared so that Dispose does not delete the file the new process runs from.
                pendingMainModule = null;
                // Dispatcher.Invoke runs Shutdown on the application's dispatcher thread,
                // whichever thread calls ApplyUpdate.
                Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
                break;
            case ServerType.GitHub:
            case ServerType.Web:
                // With UseShellExecute, the link opens in the default browser.
                Process.Start(new ProcessStartInfo(SourceLink) { UseShellExecute = true });
                break;
        }
    }

    /// <summary>
    /// A downloaded main module that was not started is discarded.
    /// </summary>
    public void Dispose()
    {
        if (pendingMainModule != null) File.Delete(pendingMainModule);
        pendingMainModule = null;
    }

    /// <summary>
    /// GetFullPath resolves "..\" segments before the prefix test. The added trailing separator
    /// stops "C:\App" from matching "C:\AppData\x". Case is ignored.
    /// </summary>
    private static bool IsWithinFolder(string baseFolder, string path)
    {
        var basePath = Path.GetFullPath(baseFolder);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar)) basePath += Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns an empty string on any download failure, including an unset UpdateLogUrl, and only
    /// logs a warning.
    /// </summary>
    private string GetUpdateLog()
    {
        var content = string.Empty;
        var wc = new WebClient { Encoding = Encoding.UTF8 };
        try
        {
            content = wc.DownloadString(UpdateLogUrl);
        }
        catch (Exception e)
        {
            this.stringLogger.LogMessage(LogLevel.Warning, "Update",
                "Network error: Can't get update log from server. Detail: " + e.Message);
        }
        finally
        {
            wc.Dispose();
        }

        return content;
    }
}
