using System;

namespace OfficeToolPlus.Core
{
    public static class AppHelper
    {
        /// <summary>
        /// The string resource of the loaded language, as AppData.GetResource gives it.
        /// </summary>
        public static string GetString(string key)
        {
            return AppData.GetResource(key)!;
        }

        /// <summary>
        /// Analytics property of this build, from the environment variable OTP_GAID.
        /// </summary>
        public static string GAID => Environment.GetEnvironmentVariable("OTP_GAID") ?? string.Empty;

        public const string EULALink = "https://docs.example/eula/";

        public const string MSEULALink = "https://www.microsoft.com/useterms";
    }
}
