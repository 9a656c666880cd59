/*
 * Loads and saves the program's per-user settings in the current user's registry, and pulls online
 * content into the same object. The constructor first picks an account picture path, then reads
 * the program's own key; if any value there fails to convert, it drops the whole key. SaveConfig
 * writes the key back, and it stores the display settings only when SaveConfigToLocal is set.
 * GetInfo gets a content URL from the server lists in AppData.DataList through GetLink. It then
 * fills the notice, launchers, help tips, resource link and background image, and falls back to
 * the Bing daily image when neither the user nor the server supplied one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using OfficeToolPlus.Functions.Logger;

namespace OfficeToolPlus.Functions.Server;

public class AppConfig
{
    /// <summary>
    /// Read from the FirstRun value, with true as the default when that value is absent, and
    /// written back by SaveConfig.
    /// </summary>
    internal bool ShowEULA;

    /// <summary>
    /// Set by the constructor when the program's key holds more than five values. The three values
    /// SaveConfig always writes (FirstRun, LastRun, plus ClientID from the constructor) stay under
    /// that count, so it turns true once the display settings have been stored.
    /// </summary>
    internal bool SaveConfigToLocal;

    /// <summary>
    /// The constructor ignores a stored Minimized, so a saved minimized state does not come back on
    /// load.
    /// </summary>
    internal WindowState WindowStates;

    internal bool OnTop;

    internal string? UserPicture = string.Empty;

    internal string? NoticeContent = string.Empty;

    internal List<AppLauncher> appLaunchers = new();

    internal string? OnlineResource = string.Empty;

    internal string? ImageLink = string.Empty;

    internal string? ImageSource = string.Empty;

    internal string? ImageSourceLink = string.Empty;

    /// <summary>
    /// A fresh GUID for each instance, replaced by the stored ClientID when one exists.
    /// </summary>
    internal string? ClientID = Guid.NewGuid().ToString();

    /// <summary>
    /// Overwritten by DateTime.TryParse in the constructor, which leaves DateTime.MinValue when the
    /// stored text does not parse.
    /// </summary>
    internal DateTime LastRunTime = DateTime.UtcNow;

    internal string? AppLanguage = string.Empty;

    internal string? AppTheme = string.Empty;

    /// <summary>
    /// Null stands for the empty string that SaveConfig stores in its place; the constructor maps
    /// that empty value back to null.
    /// </summary>
    internal bool? EnableAcrylicEffect = false;

    internal double Transparency = 0.8;

    /// <summary>
    /// Capped at 20 after loading, so a stored 35 becomes 20.
    /// </summary>
    internal double Blur;

    private readonly ILogger stringLogger = new StringLogger();

    public AppConfig()
    {
        // The using statement disposes the hive key when the constructor ends; each subkey is
        // closed separately.
        using var hkcuKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
        var pictureKey = hkcuKey.OpenSubKey(
            "Software\\Microsoft\\Windows\\CurrentVersion\\AccountPicture");
        try
        {
            var allUsersFolder =
                new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
            if (pictureKey != null)
            {
                // SourceId names the account picture file, which is then looked for under the
                // roaming application data folder.
                object userSourceId = pictureKey.GetValue("SourceId");
                if (userSourceId != null)
                {
                    UserPicture =
                        $"{new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName}\\Microsoft\\Windows\\AccountPictures\\{userSourceId}.accountpicture-ms";
                }
            }

            // When no account picture is registered, the shared default user picture is used, bmp
            // before png; if neither file exists, UserPicture stays empty.
            if (string.IsNullOrEmpty(UserPicture))
            {
                if (File.Exists(allUsersFolder.FullName + "\\Microsoft\\User Account Pictures\\user.bmp"))
                    UserPicture = allUsersFolder.FullName + "\\Microsoft\\User Account Pictures\\user.bmp";
                else if (File.Exists(allUsersFolder.FullName + "\\Microsoft\\User Account Pictures\\user.png"))
                    UserPicture = allUsersFolder.FullName + "\\Microsoft\\User Account Pictures\\user.png";
            }

            // CreateSubKey reuses the pictureKey variable, so the finally block closes this key.
            // The AccountPicture key opened earlier is closed first.
            pictureKey?.Close();
            // CreateSubKey opens the key, or creates it on first run, so every read below falls
            // back to its default argument.
            pictureKey = hkcuKey.CreateSubKey("Software\\OfficeToolPlus");
            if (pictureKey != null)
            {
                try
                {
                    ClientID = pictureKey.GetValue("ClientID", ClientID).ToString();
                    // Written back at once so that a newly generated ID is kept for later runs
                    // even if nothing else gets saved.
                    pictureKey.SetValue("ClientID", ClientID);
                    if (pictureKey.GetValueNames().Length > 5) SaveConfigToLocal = true;
                    ShowEULA = Convert.ToBoolean(pictureKey.GetValue("FirstRun", true));
                    // When LastRun is missing, the current local time is used as text and parsed
                    // back.
                    DateTime.TryParse(pictureKey.GetValue("LastRun", DateTime.Now).ToString(), out LastRunTime);
                    OnTop = Convert.ToBoolean(pictureKey.GetValue("OnTop", OnTop));
                    // The default false becomes the text "False", so only a stored empty string
                    // produces null.
                    if (string.IsNullOrEmpty(pictureKey.GetValue("EnableAcrylicEffect", EnableAcrylicEffect).ToString()))
                        EnableAcrylicEffect = null;
                    else
                        EnableAcrylicEffect =
                            Convert.ToBoolean(pictureKey.GetValue("EnableAcrylicEffect", EnableAcrylicEffect));
                    // No value under this name is written by SaveConfig; it keeps whatever another
                    // writer stored.
                    ImageLink = pictureKey.GetValue("BackgrondImage", string.Empty).ToString() ?? string.Empty;
                    AppLanguage = pictureKey.GetValue("AppLanguage", AppLanguage).ToString();
                    AppTheme = pictureKey.GetValue("AppTheme", AppTheme).ToString();
                    Transparency = Convert.ToDouble(pictureKey.GetValue("Transparency", Transparency));
                    Blur = Convert.ToDouble(pictureKey.GetValue("Blur", Blur));
                    // The stored name is parsed ignoring case; a result of Minimized is discarded
                    // and the default state stays.
                    if (Enum.TryParse(pictureKey.GetValue("WindowStates", WindowStates).ToString(), true,
                            out WindowState storedWindowState) && storedWindowState != WindowState.Minimized)
                        WindowStates = storedWindowState;
                }
                catch
                {
                    // A conversion failure deletes the whole key, so the next run starts from
                    // defaults; fields already read during this run keep their values.
                    hkcuKey.DeleteSubKeyTree("Software\\OfficeToolPlus", false);
                }

                if (Blur > 20) Blur = 20;
                // A saved local image that no longer exists is cleared, so GetInfo falls back to
                // the server's or Bing's image. Text that is not an absolute URI makes the Uri
                // constructor throw, and that exception lands in the outer catch.
                if (!string.IsNullOrEmpty(ImageLink))
                {
                    Uri imageUri = new(ImageLink);
                    if (imageUri.IsFile && !File.Exists(imageUri.LocalPath))
                        ImageLink = string.Empty;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; every field keeps whatever was read before the failure.
            this.stringLogger.LogMessage(LogLevel.Error, "LoadAppConfig", ex.Message);
        }
        finally
        {
            // Closes the program's key, or the picture key if the failure happened before the
            // reassignment.
            pictureKey?.Close();
        }
    }

    /// <summary>
    /// Tries each server list in order and returns the first URL built from a Server element, or an
    /// empty string if none yields one. A Language child whose ID matches the UI culture wins;
    /// otherwise the Fallback attribute supplies the language. Attributes are read in document
    /// order, so Uri and the language must be set before FileName is reached.
    /// </summary>
    private static string GetLink()
    {
        foreach (var serverUrl in AppData.DataList)
        {
            var serverList = string.Empty;
            // An unreachable or empty list is skipped in favour of the next server.
            if (!ServerRequest.GetStringFromWeb(serverUrl, out serverList, 5000) || string.IsNullOrEmpty(serverList))
            {
                continue;
            }

            // Declared outside the Server loop, so a language found on one Server element carries
            // over to the next.
            var serverLanguage = string.Empty;
            var serverUri = string.Empty;
            var root = XElement.Load(new StringReader(serverList));
            foreach (var el in root.Elements("Server"))
            {
                // The break keeps only the first Language element whose ID matches the culture.
                foreach (var attribute in from e in el.Elements("Language")
                         where e.Attribute("ID")!.Value.Equals(AppData.GetResource("Culture"),
                             StringComparison.OrdinalIgnoreCase)
                         select e.Attribute("ID"))
                {
                    serverLanguage = attribute!.Value;
                    break;
                }

                foreach (var att in el.Attributes())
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
                    else if (att.Name.ToString().Equals("FileName", StringComparison.OrdinalIgnoreCase) &&
                             !string.IsNullOrEmpty(serverLanguage))
                    {
                        return string.Format(serverUri, serverLanguage, att.Value);
                    }
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Throws when GetLink finds no URL, and download or parse errors of the info file reach the
    /// caller. Each call appends to appLaunchers, so a second call duplicates the entries.
    /// </summary>
    public void GetInfo()
    {
        var infoLink = GetLink();
        if (string.IsNullOrEmpty(infoLink))
        {
            throw new Exception(AppData.GetResource("ServerUnavailable"));
        }
            
        using var wc = new WebClient { Encoding = System.Text.Encoding.UTF8 };
        var stringReader = new StringReader(wc.DownloadString(infoLink));
        var root = XElement.Load(stringReader);
        // With several Notice elements, the last Message wins.
        foreach (var notice in root.Elements("Notice"))
        {
            NoticeContent = notice.Element("Message")!.Value;
        }

        foreach (var el in root.Elements("AppLauncher"))
        {
            var appName = string.Empty;
            var appIcon = string.Empty;
            var appToolTip = string.Empty;
            var appCommand = string.Empty;
            var appUrl = string.Empty;
            // A missing child element leaves that field as an empty string.
            if (el.Element("AppName") != null) appName = el.Element("AppName")!.Value;
            if (el.Element("AppIcon") != null) appIcon = el.Element("AppIcon")!.Value;
            if (el.Element("AppToolTip") != null) appToolTip = el.Element("AppToolTip")!.Value;
            if (el.Element("AppCommand") != null) appCommand = el.Element("AppCommand")!.Value;
            if (el.Element("AppUrl") != null) appUrl = el.Element("AppUrl")!.Value;
            this.appLaunchers.Add(new AppLauncher
            {
                AppName = appName,
                AppIcon = appIcon, AppToolTip = appToolTip, AppCommand = appCommand, AppUrl = appUrl
            });
        }

        // Help tips are replaced, not merged; each child of PageTip is stored under its element
        // name.
        AppData.AppHelpContent.Clear();
        foreach (var tip in root.Elements("PageTip").Elements())
        {
            AppData.AppHelpContent.Add(tip.Name.LocalName, tip.Value);
        }

        if (root.Element("Resource") != null) OnlineResource = root.Element("Resource")?.Attribute("Link")!.Value;
        // A user image that passed the constructor's check takes precedence; otherwise the last
        // BackgroundImage element sets the image and its credit.
        if (string.IsNullOrEmpty(ImageLink))
        {
            foreach (var background in root.Elements("BackgroundImage"))
            {
                ImageLink = background.Attribute("Path")!.Value;
                if (background.Element("Info") != null)
                {
                    ImageSource = background.Element("Info")!.Attribute("Content")!.Value;
                    ImageSourceLink = background.Element("Info")!.Attribute("Link")!.Value;
                }
            }
        }

        // Failures here are only logged, so ImageLink can stay empty after this call.
        if (string.IsNullOrEmpty(ImageLink))
            try
            {
                stringReader = new StringReader(
                    wc.DownloadString("https://www.bing.com/HPImageArchive.aspx?idx=0&n=1"));
                root = XElement.Load(stringReader);
                foreach (var el in root.Elements("image"))
                {
                    ImageLink = "https://www.bing.com/" + el.Element("url")!.Value;
                    ImageSource = el.Element("copyright")!.Value;
                    ImageSourceLink = el.Element("copyrightlink")!.Value;
                }
            }
            catch (Exception ex)
            {
                this.stringLogger.LogMessage(LogLevel.Error, "GetBingWallpaper", ex.Message);
                if (ex.InnerException != null)
                    this.stringLogger.LogMessage(LogLevel.Error, "GetBingWallpaper", ex.InnerException.Message);
            }

        wc.Dispose();
        stringReader.Close();
    }
    
    
    /// <summary>
    /// FirstRun and LastRun are written on every call; the display settings are written only when
    /// SaveConfigToLocal is true. Errors are logged, not thrown.
    /// </summary>
    public void SaveConfig()
    {
        try
        {
            using var hkcuKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
            using var subKey = hkcuKey.CreateSubKey("Software\\OfficeToolPlus");
            subKey.SetValue("FirstRun", ShowEULA);
            subKey.SetValue("LastRun", DateTime.UtcNow.ToString());
            if (SaveConfigToLocal)
            {
                subKey.SetValue("AppLanguage", AppLanguage);
                subKey.SetValue("AppTheme", AppTheme);
                subKey.SetValue("OnTop", OnTop);
                // RegistryKey.SetValue rejects null, so a null value is stored as the empty string
                // that the constructor reads back as null.
                subKey.SetValue("EnableAcrylicEffect", EnableAcrylicEffect is null ? "" : EnableAcrylicEffect);
                subKey.SetValue("Transparency", Transparency);
                subKey.SetValue("Blur", Blur);
                subKey.SetValue("WindowStates", WindowStates);
            }
        }
        catch (Exception ex)
        {
            this.stringLogger.LogMessage(LogLevel.Error, "SaveAppConfig", ex.Message);
        }
    }
}
