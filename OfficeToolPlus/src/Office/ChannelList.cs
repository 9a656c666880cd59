/*
 * Holds a fixed table of update channels and offers two lookups over it. Each entry pairs a Branch
 * string with an FFN identifier and a display name, and some entries also carry a ChannelID.
 * GetFFN maps a ChannelID to its FFN, and GetChannelInfo maps an FFN back to the whole entry, so
 * the two can be chained for a round trip. Both read through ChannelsInfo, which builds the table
 * on first use and hands out that same list afterwards.
 */
using System.Collections.Generic;

namespace OfficeToolPlus.Office
{
    public static class ChannelList
    {
        /// <summary>
        /// Stays null until ChannelsInfo is first read.
        /// </summary>
        private static List<ChannelData> _channelsInfo;

        /// <summary>
        /// The ??= operator builds the list once, and every later read returns the same List
        /// instance. Anything a caller adds, removes or edits is therefore seen by all later
        /// lookups. List.Find returns the first match in this order. The ChannelIDs and FFNs
        /// written here are each distinct, so with the list as written each lookup key reaches one
        /// entry.
        /// </summary>
        public static List<ChannelData> ChannelsInfo => _channelsInfo ??= new List<ChannelData>
        {
            new()
            {
                // Branch joins a prefix and a name with "::". DisplayName does not identify an
                // entry: five entries read "Beta Channel". Every Production entry sets a
                // ChannelID. Of the Insiders entries, all but Insiders::LTSC set one, and no
                // Microsoft or Dogfood entry does. Entries without a ChannelID are reached through
                // GetChannelInfo by their FFN.
                Branch = "Production::LTSC",
                FFN = "f2e724c1-748f-4b47-8fb8-8e0d210e9208",
                DisplayName = "Office 2019 Perpetual Enterprise",
                ChannelID = "PerpetualVL2019"
            },
            new()
            {
                Branch = "Production::LTSC2021",
                FFN = "5030841d-c919-4594-8d2d-84ae4f96e58e",
                DisplayName = "Office 2021 Perpetual Enterprise",
                ChannelID = "PerpetualVL2021"
            },
            new()
            {
                Branch = "Production::DC",
                FFN = "7ffbc6bf-bc32-4f92-8982-f9dd17fd3114",
                DisplayName = "Semi-Annual Enterprise Channel",
                ChannelID = "SemiAnnual"
            },
            new()
            {
                Branch = "Production::MEC",
                FFN = "55336b82-a18d-4dd6-b5f6-9e5095c314a6",
                DisplayName = "Monthly Enterprise Channel",
                ChannelID = "MonthlyEnterprise"
            },
            new()
            {
                Branch = "Production::CC",
                FFN = "492350f6-3a01-4f97-b9c0-c7c6ddf67d60",
                DisplayName = "Current Channel",
                ChannelID = "Current"
            },
            new()
            {
                Branch = "Insiders::LTSC",
                FFN = "2e148de9-61c8-4051-b103-4af54baffbb4",
                DisplayName = "Office 2019 Perpetual Enterprise"
            },
            new()
            {
                Branch = "Insiders::FRDC",
                FFN = "b8f9b850-328d-4355-9145-c59439a0c4cf",
                DisplayName = "Semi-Annual Enterprise Channel (Preview)",
                ChannelID = "SemiAnnualPreview"
            },
            new()
            {
                Branch = "Insiders::CC",
                FFN = "64256afe-f5d9-4f86-8936-8840a6a4f5be",
                DisplayName = "Current Channel (Preview)",
                ChannelID = "CurrentPreview"
            },
            new()
            {
                Branch = "Insiders::DevMain",
                FFN = "5440fd1f-7ecb-4221-8110-145efaa6372f",
                DisplayName = "Beta Channel",
                ChannelID = "BetaChannel"
            },
            new()
            {
                Branch = "Microsoft::LTSC",
                FFN = "1d2d2ea6-1680-4c56-ac58-a441c8c24ff9",
                DisplayName = "Office 2019 Perpetual Enterprise"
            },
            new()
            {
                Branch = "Microsoft::LTSC2021",
                FFN = "86752282-5841-4120-ac80-db03ae6b5fdb",
                DisplayName = "Office 2021 Perpetual Enterprise"
            },
            new()
            {
                Branch = "Microsoft::DC",
                FFN = "f4f024c8-d611-4748-a7e0-02b6e754c0fe",
                DisplayName = "Semi-Annual Enterprise Channel"
            },
            new()
            {
                Branch = "Microsoft::FRDC",
                FFN = "9a3b7ff2-58ed-40fd-add5-1e5158059d1c",
                DisplayName = "Semi-Annual Enterprise Channel (Preview)"
            },
            new()
            {
                Branch = "Microsoft::CC",
                FFN = "5462eee5-1e97-495b-9370-853cd873bb07",
                DisplayName = "Beta Channel"
            },
            new()
            {
                Branch = "Microsoft::DevMain",
                FFN = "b61285dd-d9f7-41f2-9757-8f61cba4e9c8",
                DisplayName = "Beta Channel"
            },
            new()
            {
                Branch = "Dogfood::DCEXT",
                FFN = "c4a7726f-06ea-48e2-a13a-9d78849eb706",
                DisplayName = "Semi-Annual Enterprise Channel"
            },
            new()
            {
                Branch = "Dogfood::FRDC",
                FFN = "834504cc-dc55-4c6d-9e71-e024d0253f6d",
                DisplayName = "Semi-Annual Enterprise Channel (Preview)"
            },
            new()
            {
                Branch = "Dogfood::CC",
                FFN = "f3260cf1-a92c-4c75-b02e-d64c0a86a968",
                DisplayName = "Beta Channel"
            },
            new()
            {
                Branch = "Dogfood::DevMain",
                FFN = "ea4a4090-de26-49d7-93c1-91bff9e53fc3",
                DisplayName = "Beta Channel"
            }
        };

        public static string GetFFN(string channelID)
        {
            // The == operator on strings compares case-sensitively. For example, GetFFN("Current")
            // returns the Production::CC FFN, while GetFFN("current") finds nothing.
            var info = ChannelsInfo.Find(p => p.ChannelID == channelID);
            // An unknown ChannelID yields an empty string rather than null, so callers test for
            // empty.
            if (info == null) return string.Empty;

            return info.FFN;
        }

        public static ChannelData GetChannelInfo(string ffn)
        {
            // Returns null when no entry has this FFN. The comparison is exact, so an upper-case
            // form of one of these lower-case identifiers does not match.
            return ChannelsInfo.Find(p => p.FFN == ffn);
        }
    }
}
