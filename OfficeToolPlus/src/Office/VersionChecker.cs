/*
 * Reads channel release information from a remote JSON release feed, a remote per-channel update
 * history, or a descriptor inside a local package file, and returns it as ChannelData objects or a
 * build string. GetChannelInfo downloads the feed once and hands the raw text to GetChannelData
 * for each known channel, which parses it again each time. GetChannelVersion downloads the same
 * feed itself and filters it by product, language and OS version. GetOldVersion and
 * GetChannelDataFromFile each work on their own source. The class holds no state, every public
 * call makes its own download or process run, and ChannelList supplies the channel definitions.
 */
using GoogleAnalytics;
using OfficeToolPlus.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Xml.Linq;

namespace OfficeToolPlus.Office
{
    /// <summary>
    /// 通道版本检查器
    /// </summary>
    public static class VersionChecker
    {
        /// <summary>
        /// 获取全部通道数据
        /// </summary>
        public static List<ChannelData> GetChannelInfo()
        {
            List<ChannelData> list = new();
            // The feed text is fetched once here and passed on as a string, so all channels are
            // filled from the same snapshot; network errors are not caught and reach the caller.
            string jsonString = new WebClient().DownloadString("https://mrodevicemgr.officeapps.live.com/mrodevicemgrsvc/api/v2/C2RReleaseData");
            foreach (ChannelData channelData in ChannelList.ChannelsInfo)
            {
                // A localized name looked up by channel ID replaces the display name; when the
                // lookup gives null the existing name is kept.
                channelData.DisplayName = AppData.GetResource(channelData.ChannelID) ?? channelData.DisplayName;
                // Fills Build and UpdatedTimeUtc on this same object, and a channel with no
                // matching default entry in the feed keeps the values it already had.
                GetChannelData(jsonString, channelData);
                list.Add(channelData);
            }
            return list;
        }

        /// <summary>
        /// 提供产品系统版本、语言信息获取目标渠道的版本号
        /// </summary>
        /// <param name="channelFFN">渠道FFN</param>
        /// <param name="systemVersion">系统版本（可选）</param>
        /// <param name="targetProducts">目标产品安装列表（可选）</param>
        /// <param name="targetLanguage">目标语言（可选）</param>
        public static string GetChannelVersion(string channelFFN, Version? systemVersion = null,
            List<string>? targetProducts = null, List<string>? targetLanguage = null)
        {
            // Maps each feed ThrottleLevel to the AvailableBuild of the last accepted entry with
            // that level; the highest key decides the result.
            Dictionary<int, string> buildsByThrottleLevel = new();

            JsonDocumentOptions jsonDocumentOptions = new()
            {
                AllowTrailingCommas = true
            };

            // The root is an array of entries, each read for FFN, IsDefault, OfficeProductNames,
            // OfficeCultures, OsVersions, ThrottleLevel and AvailableBuild.
            JsonElement rootElement = JsonDocument.Parse(new WebClient().DownloadString("https://mrodevicemgr.officeapps.live.com/mrodevicemgrsvc/api/v2/C2RReleaseData"), jsonDocumentOptions).RootElement;

            foreach (JsonElement updateInfo in rootElement.EnumerateArray())
            {
                if (updateInfo.GetProperty("FFN").GetString()!.Equals(channelFFN, StringComparison.OrdinalIgnoreCase))
                {
                    bool isDefault = updateInfo.GetProperty("IsDefault").GetBoolean();
                    bool mismatch = false;
                    // Default entries are examined only while nothing has been collected; once any
                    // build is recorded, entries with IsDefault true are skipped and only
                    // non-default ones can add or overwrite levels.
                    if (isDefault == false || buildsByThrottleLevel.Count == 0)
                    {
                        // With no target products, any entry that lists products is rejected; an
                        // entry with an empty product list passes this step with isDefault still
                        // as the feed gave it.
                        foreach (JsonElement product in updateInfo.GetProperty("OfficeProductNames").EnumerateArray())
                        {
                            if (targetProducts == null || targetProducts.Count == 0)
                            {
                                isDefault = false;
                                mismatch = true;
                                break;
                            }
                            string? productName = product.GetString();
                            // The last three characters of the feed's product name are cut before
                            // comparing, so a name "AbcXyz" matches a target "Abc"; a name shorter
                            // than three characters throws.
                            if (targetProducts.Contains(productName!.Remove(productName.Length - 3)))
                            {
                                isDefault = true;
                                mismatch = false;
                                break;
                            }
                            isDefault = false;
                            mismatch = true;
                        }
                        // A false isDefault with mismatch set means no product (or culture) matched,
                        // so this entry is left out.
                        if (!isDefault && mismatch)
                        {
                            continue;
                        }
                        // Same rule as for products, but cultures are lowercased and must appear
                        // in targetLanguage exactly, so the target codes must be lowercase; an
                        // empty culture list leaves isDefault as it was.
                        foreach (JsonElement culture in updateInfo.GetProperty("OfficeCultures").EnumerateArray())
                        {
                            if (targetLanguage == null || targetLanguage.Count == 0)
                            {
                                isDefault = false;
                                mismatch = true;
                                break;
                            }
                            if (targetLanguage.Contains(culture.GetString()!.ToLower()))
                            {
                                isDefault = true;
                                mismatch = false;
                                break;
                            }
                            isDefault = false;
                            mismatch = true;
                        }
                        if (!isDefault && mismatch)
                        {
                            continue;
                        }
                        foreach (JsonElement os in updateInfo.GetProperty("OsVersions").EnumerateArray())
                        {
                            // isDefault is reset for each OS range until one holds the system
                            // version; a range missing either bound leaves it false.
                            isDefault = false;
                            Version? minVer = null;
                            Version? maxVer = null;
                            if (os.TryGetProperty("MinResolvedVersion", out JsonElement minResVer))
                            {
                                minVer = new Version(minResVer.GetProperty("_Major").GetInt32(), minResVer.GetProperty("_Minor").GetInt32(),
                                    minResVer.GetProperty("_Build").GetInt32(), minResVer.GetProperty("_Revision").GetInt32());
                            }
                            if (os.TryGetProperty("MaxResolvedVersion", out JsonElement maxResVer))
                            {
                                maxVer = new Version(maxResVer.GetProperty("_Major").GetInt32(), maxResVer.GetProperty("_Minor").GetInt32(),
                                    maxResVer.GetProperty("_Build").GetInt32(), maxResVer.GetProperty("_Revision").GetInt32());
                            }
                            // The parameter is overwritten with the running OS version on first
                            // use, so every later range check in this call compares against the
                            // same value.
                            systemVersion = systemVersion ?? Environment.OSVersion.Version;
                            if (minVer != null && maxVer != null)
                            {
                                if (minVer <= systemVersion && systemVersion <= maxVer)
                                {
                                    isDefault = true;
                                    break;
                                }
                                else
                                {
                                    isDefault = false;
                                }
                            }
                        }
                        // mismatch is always false here, because mismatching entries were skipped
                        // earlier; an entry is recorded when an OS range matched, or when its OS
                        // list is empty and isDefault survived the earlier steps.
                        if (isDefault && !mismatch)
                        {
                            // A later entry with a throttle level already seen replaces the
                            // earlier build.
                            if (buildsByThrottleLevel.ContainsKey(updateInfo.GetProperty("ThrottleLevel").GetInt32()))
                            {
                                buildsByThrottleLevel[updateInfo.GetProperty("ThrottleLevel").GetInt32()] = updateInfo.GetProperty("AvailableBuild").GetString()!;
                            }
                            else
                            {
                                buildsByThrottleLevel.TryAdd(updateInfo.GetProperty("ThrottleLevel").GetInt32(), updateInfo.GetProperty("AvailableBuild").GetString()!);
                            }
                        }
                    }
                }
            }

            if (buildsByThrottleLevel.Count == 0)
            {
                // An empty string, not null, signals that no entry passed the filters.
                return string.Empty;
            }
            // The build with the highest throttle level wins, whatever that level is.
            int maxThrottleLevel = int.MinValue;
            string result = string.Empty;
            // For example, levels {1: "A", 3: "B"} give "B"; the order in which keys come back
            // does not matter because only the maximum is kept.
            foreach (int throttleLevel in buildsByThrottleLevel.Keys)
            {
                if (throttleLevel > maxThrottleLevel)
                {
                    maxThrottleLevel = throttleLevel;
                    result = buildsByThrottleLevel[throttleLevel]!;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取所有通道的历史版本号（从官方源）
        /// </summary>
        public static List<ChannelData> GetOldVersion()
        {
            List<ChannelData> channelDataList = new();

            JsonDocumentOptions jsonDocumentOptions = new()
            {
                AllowTrailingCommas = true
            };

            // Network and parse errors are not caught here.
            JsonElement rootElement = JsonDocument.Parse(new WebClient().DownloadString("https://config.office.com/api/filelist/channels"), jsonDocumentOptions).RootElement;

            foreach (JsonElement channel in rootElement.EnumerateArray())
            {
                // Channel names that ChannelList cannot map to an FFN give null or empty and are
                // skipped together with all their updates.
                string ffn = ChannelList.GetFFN(channel.GetProperty("name").GetString()!);
                if (!string.IsNullOrEmpty(ffn))
                {
                    foreach (JsonElement update in channel.GetProperty("updates").EnumerateArray())
                    {
                        // One entry is added per published update, with FFN left unset and Branch
                        // looked up again for each update; UpdatedTimeUtc joins the publish time,
                        // formatted in the current culture, with the update's version in
                        // parentheses.
                        channelDataList.Add(new ChannelData
                        {
                            Branch = ChannelList.GetChannelInfo(ffn).Branch,
                            Build = update.GetProperty("legacyVersion").GetString(),
                            UpdatedTimeUtc = $"{update.GetProperty("pubTime").GetDateTime()} ({update.GetProperty("version").GetString()})"
                        });
                    }
                }
            }
            return channelDataList;
        }

        /// <summary>
        /// 获取离线包中的版本号数据
        /// </summary>
        /// <param name="filePath">离线包路径</param>
        public static ChannelData GetChannelDataFromFile(string filePath)
        {
            // Both start empty, so a failed extraction or read still returns a ChannelData holding
            // empty strings rather than nulls.
            string? build = string.Empty;
            string? ffn = string.Empty;
            try
            {
                // The expand tool extracts only VersionDescriptor.xml from the package into the
                // temp folder; double quotes are stripped from the path so it stays one quoted
                // argument, and a null path becomes an empty quoted argument.
                ProcessStartInfo expand = new ProcessStartInfo("expand", $"\"{filePath?.Replace("\"", string.Empty)}\" -F:VersionDescriptor.xml \"{AppData.TempInfo.FullName}\"")
                {
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                // Blocks until extraction ends; the exit code is not checked, so success is judged
                // only by whether the file exists afterwards.
                Process.Start(expand)!.WaitForExit();
                if (File.Exists(AppData.TempInfo.FullName + @"\VersionDescriptor.xml"))
                {
                    XElement xElement = XElement.Load(AppData.TempInfo.FullName + @"\VersionDescriptor.xml");

                    XElement? xElementInline = xElement.Element("Available");
                    // A missing Available element or Build attribute throws into the catch,
                    // leaving both values empty.
                    build = xElementInline!.Attribute("Build")!.Value;

                    xElementInline = xElement.Element("DeliveryMechanism");
                    if (xElementInline != null)
                    {
                        // FFN stays empty when there is no DeliveryMechanism element; a missing
                        // FFNRoot attribute throws after build is already set, so the result keeps
                        // the build with an empty FFN.
                        ffn = xElementInline.Attribute("FFNRoot")!.Value;
                    }
                    // Removing the extracted file keeps the existence check on the next call from
                    // finding this package's descriptor.
                    File.Delete(AppData.TempInfo.FullName + @"\VersionDescriptor.xml");
                }
            }
            catch (Exception ex)
            {
                ((SimpleTracker)AnalyticsManager.Current.DefaultTracker).Send(HitBuilder.CreateException(ex.ToString(), false).Build());
            }
            // Exceptions are sent to the analytics tracker as non-fatal and then swallowed, so
            // callers get whatever values were read before the failure.
            return new ChannelData()
            {
                FFN = ffn,
                Build = build
            };
        }

        /// <summary>
        /// Parses the shared feed text again on each call and copies AvailableBuild and
        /// UpdatedTimeUtc from entries whose FFN matches the channel case-insensitively and whose
        /// IsDefault is true. The loop does not stop at a match, so when several default entries
        /// match, the last one in the array wins; UpdatedTimeUtc is stored as text in the current
        /// culture's format.
        /// </summary>
        private static void GetChannelData(string jsonString, ChannelData channel)
        {
            JsonDocumentOptions jsonDocumentOptions = new()
            {
                AllowTrailingCommas = true
            };

            JsonElement rootElement = JsonDocument.Parse(jsonString, jsonDocumentOptions).RootElement;

            foreach (JsonElement updateInfo in rootElement.EnumerateArray())
            {
                if (updateInfo.GetProperty("FFN").GetString()!.Equals(channel.FFN, StringComparison.OrdinalIgnoreCase))
                {
                    if (updateInfo.GetProperty("IsDefault").GetBoolean())
                    {
                        channel.Build = updateInfo.GetProperty("AvailableBuild").GetString();
                        channel.UpdatedTimeUtc = updateInfo.GetProperty("UpdatedTimeUtc").GetDateTime().ToString();
                    }
                }
            }
        }
    }
}
