using System.Linq;
using System.Xml.Linq;
using OfficeToolPlus.Functions.Server;

namespace OfficeToolPlus.Core
{
    public static class BingWallpaper
    {
        /// <summary>
        /// The address of today's Bing wallpaper, or null when Bing cannot be reached.
        /// </summary>
        public static string? GetWallpaper()
        {
            if (!ServerRequest.GetStringFromWeb("https://www.bing.com/HPImageArchive.aspx?idx=0&n=1", out var archive) ||
                string.IsNullOrEmpty(archive))
                return null;
            // The url element holds a path on Bing's host.
            var url = XElement.Parse(archive).Elements("image").Select(image => image.Element("url")?.Value).FirstOrDefault();
            return string.IsNullOrEmpty(url) ? null : "https://www.bing.com/" + url;
        }
    }
}
