/*
 * Plain data holders for the Office layer: a channel description that formats itself for display,
 * an installation record that may point to a channel, and language, product, catalogue and
 * name/value records. Most string and list members start empty rather than null, so readers can
 * use them without null checks.
 */
using System.Collections.Generic;

namespace OfficeToolPlus.Office
{
    public class ChannelData
    {
        public string Branch { get; set; } = string.Empty;

        public string FFN { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public string ChannelID { get; set; } = string.Empty;

        public string Build { get; set; } = string.Empty;

        public string UpdatedTimeUtc { get; set; } = string.Empty;

        /// <summary>
        /// Returns only an error line when FFN is empty, whatever the other fields hold. Otherwise
        /// it joins DisplayName, then an "ID: …" line only when ChannelID is non-empty, then the
        /// Branch resource text followed by Branch.
        /// </summary>
        public override string ToString()
        {
            // 不支持的部署类型
            if (string.IsNullOrEmpty(FFN)) return $"{AppData.GetResource("Error")}: Unsupported branch.";
            return DisplayName + "\n" + (string.IsNullOrEmpty(ChannelID) ? string.Empty : ("ID: " + ChannelID + "\n")) +
                $"{AppData.GetResource("Branch")} {Branch}";
        }
    }

    internal class InstallationData
    {
        public string Version { get; set; } = string.Empty;

        public List<string> Language { get; set; } = [];

        public bool Is32Platform { get; set; }

        public bool HasError { get; set; }

        public ChannelData? ChannelData { get; set; }
    }

    public class LanguageData
    {
        public string Name { get; set; } = string.Empty;

        public string ID { get; set; } = string.Empty;

        public int LCID { get; set; }

        public LanguageType Type { get; set; }
    }

    public class ProductData
    {
        public string ProductID { get; set; } = string.Empty;

        public string MAK { get; set; } = string.Empty;

        public string MSICondition { get; set; } = string.Empty;

        public List<string> LanguageID { get; set; } = [];

        public List<string> ExcludeApps { get; set; } = [];

        public string Version { get; set; } = string.Empty;
    }

    public class ProductInfo
    {
        public string? ProductID { get; set; }

        public string? ProductName { get; set; }

        public string[]? Apps { get; set; }

        public ProductType ProductType { get; set; }

        /// <summary>
        /// Starts as true, so an entry counts as supported unless it sets this to false.
        /// </summary>
        public bool IsODTSupport { get; set; } = true;
    }

    public class PropertyData
    {
        public string? Name { get; set; }
        public string? Value { get; set; }
    }
}
