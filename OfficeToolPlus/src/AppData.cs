using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace OfficeToolPlus
{
    public static class AppData
    {
        /// <summary>
        /// The string resource of the loaded language dictionaries, or null when there is none.
        /// </summary>
        public static string? GetResource(string key)
        {
            return Application.Current?.TryFindResource(key) as string;
        }

        /// <summary>
        /// This run's own temporary folder, set at start (ApplicationSettings.TempDirectory reads
        /// and sets the same folder).
        /// </summary>
        public static DirectoryInfo TempInfo { get; set; } = null!;

        /// <summary>
        /// Addresses of the server lists, from the environment variable OTP_DATA_LIST (separated by
        /// ';'). Without it no server is asked.
        /// </summary>
        public static List<string> DataList =>
            (Environment.GetEnvironmentVariable("OTP_DATA_LIST") ?? string.Empty)
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

        public const string OfficeCDNLink = "http://officecdn.microsoft.com/pr/";

        /// <summary>
        /// Help tips for the pages, by tip name, as the server's info document gives them.
        /// </summary>
        public static Dictionary<string, string> AppHelpContent { get; } = new();
    }
}
