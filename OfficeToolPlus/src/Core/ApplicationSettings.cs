using System.Collections.Generic;
using System.IO;
using System.Windows;
using OfficeToolPlus.Core.Type;
using OfficeToolPlus.Functions.Server;

namespace OfficeToolPlus.Core
{
    /// <summary>
    /// The app's settings: the user's preferences kept by AppConfig in the registry, plus what
    /// this run found out about itself.
    /// </summary>
    public static class ApplicationSettings
    {
        private static AppConfig config = null!;

        /// <summary>
        /// Reads the stored preferences; every other preference member needs this first.
        /// </summary>
        public static void LoadConfig() => config = new AppConfig();

        public static void SaveConfig() => config.SaveConfig();

        public static string? ClientID => config.ClientID;

        public static bool ShowEULA
        {
            get => config.ShowEULA;
            set => config.ShowEULA = value;
        }

        public static bool SaveConfigToLocal => config.SaveConfigToLocal;

        public static WindowState WindowStates
        {
            get => config.WindowStates;
            set => config.WindowStates = value;
        }

        public static string AppLanguage
        {
            get => config.AppLanguage ?? string.Empty;
            set => config.AppLanguage = value;
        }

        public static string AppTheme
        {
            get => config.AppTheme ?? string.Empty;
            set => config.AppTheme = value;
        }

        public static bool AlwaysOnTop => config.OnTop;

        public static double Blur => config.Blur;

        public static double Transparency => config.Transparency;

        public static string? BackgroundPicture => config.ImageLink;

        /// <summary>
        /// Acrylic when the effect is on, with the picture when one is set; without the effect the
        /// picture, or Bing's wallpaper when none is set. A cleared effect (null) shows nothing.
        /// </summary>
        public static BackgroundType Background => config.EnableAcrylicEffect switch
        {
            null => BackgroundType.None,
            true => string.IsNullOrEmpty(config.ImageLink) ? BackgroundType.Acrylic : BackgroundType.AcrylicWithImage,
            false => string.IsNullOrEmpty(config.ImageLink) ? BackgroundType.Bing : BackgroundType.Image
        };

        /// <summary>
        /// True when the app runs from an optical disc.
        /// </summary>
        public static bool IsISOMode { get; set; }

        public static bool EnableHardwareAcceleration { get; set; } = true;

        /// <summary>
        /// The interface languages shipped in Style/Languages, by culture name.
        /// </summary>
        public static Dictionary<string, string> Languages { get; } = new() { { "en-us", "English (United States)" } };

        public static DirectoryInfo TempDirectory
        {
            get => AppData.TempInfo;
            set => AppData.TempInfo = value;
        }
    }
}
