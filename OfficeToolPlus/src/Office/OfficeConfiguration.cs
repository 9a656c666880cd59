/*
 * Reads the ClickToRun configuration from the 64-bit view of HKEY_LOCAL_MACHINE once, in the
 * constructor, and exposes the install path, platform, channel, languages and installed products
 * as read-only properties. The constructor settles baseKeyPath on either the native or the
 * WOW6432Node ClickToRun root. The two write methods append to that same path, so they target
 * whichever location the read found. Products come from the active ProductReleaseIDs
 * configuration; when that yields none, they come from the comma-separated ProductReleaseIds value
 * instead. HasOffice turns true once a product is recorded, and both setters return false without
 * writing while it is false.
 */
using Microsoft.Win32;
using OfficeToolPlus.Functions.Logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeToolPlus.Office
{
    /// <summary>
    /// An instance is a snapshot: its properties are filled in the constructor, and they are not
    /// re-read after SetUpdateChannel or SetProductOwner change the registry.
    /// </summary>
    public class OfficeConfiguration
    {
        /// <summary>
        /// Set by whichever product pass adds an entry. It stays false when no Configuration key
        /// exists under either root, or when neither pass finds a product.
        /// </summary>
        public bool HasOffice { get; private set; }
        /// <summary>
        /// The capacity of 3 is only a starting size; the list grows as products are found.
        /// </summary>
        public List<ProductData> InstalledProductsList { get; private set; } = new List<ProductData>(3);
        /// <summary>
        /// Collects the lowercased client culture plus the culture subkey names (other than x-none
        /// ones) under each product. At the end of the constructor it is replaced by a
        /// de-duplicated copy.
        /// </summary>
        public List<string> Languages { get; private set; } = new List<string>();
        public string? ClickToRunPath { get; private set; }
        /// <summary>
        /// Because of the null! initialisers, these string properties stay null when no
        /// Configuration key is found, despite their non-nullable types.
        /// </summary>
        public string ClickToRunLanguage { get; private set; } = null!;
        public string InstallPath { get; private set; } = null!;
        public string OfficePlatform { get; private set; } = null!;
        public string AudienceId { get; private set; } = null!;
        public string UpdateChannel { get; private set; } = null!;

        /// <summary>
        /// Receives the failure and warning messages of the two setters; the constructor logs
        /// nothing.
        /// </summary>
        private readonly ILogger stringLogger = new StringLogger();
        /// <summary>
        /// Set to the root that was probed last. If neither root has a Configuration key it keeps
        /// the WOW6432Node path, but HasOffice is then false, so the setters do not use it.
        /// </summary>
        private readonly string baseKeyPath = string.Empty;
        public OfficeConfiguration()
        {
            //loads Office data
            baseKeyPath = @"SOFTWARE\Microsoft\Office\ClickToRun";
            // The 64-bit view is opened explicitly so that a 32-bit process on 64-bit Windows
            // reads the native keys rather than the redirected ones.
            using (RegistryKey lmbase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                // The native location is tried first; the WOW6432Node location is tried only when
                // this returns null.
                RegistryKey crRegistryKey = lmbase.OpenSubKey(baseKeyPath + @"\Configuration");
                if (crRegistryKey is null)
                {
                    baseKeyPath = @"SOFTWARE\WOW6432Node\Microsoft\Office\ClickToRun";
                    crRegistryKey = lmbase.OpenSubKey(baseKeyPath + @"\Configuration");
                }

                if (crRegistryKey != null)
                {
                    try
                    {
                        // GetValue with an empty-string default yields empty strings for missing
                        // values rather than null, so the ToString calls succeed when a name is
                        // absent.
                        InstallPath = crRegistryKey.GetValue("InstallationPath", string.Empty).ToString();
                        OfficePlatform = crRegistryKey.GetValue("Platform", string.Empty).ToString();
                        ClickToRunLanguage = crRegistryKey.GetValue("ClientCulture", string.Empty).ToString().ToLower();
                        ClickToRunPath = crRegistryKey.GetValue("ClientFolder", string.Empty).ToString();
                        AudienceId = crRegistryKey.GetValue("AudienceId", string.Empty).ToString();
                        UpdateChannel = crRegistryKey.GetValue("UpdateChannel", string.Empty).ToString();
                        // An empty client culture is skipped, so this step adds no blank language.
                        if (!string.IsNullOrEmpty(this.ClickToRunLanguage)) Languages.Add(ClickToRunLanguage);

                        // ProductReleaseIDs holds an ActiveConfiguration value that names the
                        // subkey listing the current products. The outer key is disposed once that
                        // name is read, and the variable is reused for the inner key. A missing
                        // ActiveConfiguration becomes the text "null", which normally opens
                        // nothing, so the fallback below runs.
                        RegistryKey productReleaseRegistryKey = lmbase.OpenSubKey(baseKeyPath + @"\ProductReleaseIDs");
                        if (productReleaseRegistryKey is not null)
                        {
                            using RegistryKey productReleaseIDsKey = productReleaseRegistryKey;
                            productReleaseRegistryKey = lmbase.OpenSubKey(
                                $@"{baseKeyPath}\ProductReleaseIDs\{productReleaseIDsKey.GetValue("ActiveConfiguration", "null")}");
                        }
                        if (productReleaseRegistryKey is not null)
                        {
                            // Each subkey other than "culture" is one product. Its own subkeys are
                            // cultures: one containing x-none carries the version, and the rest
                            // are added as languages.
                            foreach (string productIDKeyName in productReleaseRegistryKey.GetSubKeyNames())
                            {
                                if (!productIDKeyName.Equals("culture", StringComparison.OrdinalIgnoreCase))
                                {
                                    using RegistryKey productIDKey = productReleaseRegistryKey.OpenSubKey(productIDKeyName);
                                    string tempVer = "undefined";
                                    string tempExcludeApps = productIDKey.GetValue("ExclusionApps", string.Empty).ToString();
                                    List<string> tempList = new List<string>();
                                    // ExclusionApps is comma-separated. An empty value leaves an
                                    // empty list rather than a list holding one empty string.
                                    if (!string.IsNullOrEmpty(tempExcludeApps)) tempList = new List<string>(tempExcludeApps.Split(","));
                                    foreach (string cultureKeyname in productIDKey.GetSubKeyNames())
                                    {
                                        // If several x-none subkeys exist, the last one read sets
                                        // tempVer; with none, it stays "undefined".
                                        if (cultureKeyname.Contains("x-none", StringComparison.OrdinalIgnoreCase))
                                            using (RegistryKey cultureKey = productIDKey.OpenSubKey(cultureKeyname))
                                                tempVer = cultureKey.GetValue(@"Version", string.Empty).ToString();
                                        else
                                            Languages.Add(cultureKeyname);
                                    }

                                    // The last three characters of the subkey name are cut off to
                                    // form the ProductID, so "AbcRetail.16" gives "AbcRetail". A
                                    // name shorter than three characters makes Remove throw; the
                                    // exception then leaves the constructor after the finally
                                    // block closes the Configuration key.
                                    InstalledProductsList.Add(new ProductData
                                    {
                                        ProductID = productIDKeyName.Remove(productIDKeyName.Length - 3),
                                        ExcludeApps = tempList,
                                        Version = tempVer
                                    });
                                    HasOffice = true;
                                }
                            }
                            // Closed explicitly because this inner key is not in a using; the
                            // outer ProductReleaseIDs key was already disposed by its using
                            // declaration.
                            productReleaseRegistryKey.Close();
                        }

                        // This fallback runs when the active configuration gave no products.
                        // ProductReleaseIds is split on commas and empty parts are skipped, so
                        // "A,B," gives A and B. Each product reads its excluded apps from
                        // "<id>.ExcludedApps", and all of them share the single VersionToReport
                        // value.
                        if (InstalledProductsList.Count == 0)
                        {
                            foreach (string productid in crRegistryKey.GetValue("ProductReleaseIds", string.Empty)
                                .ToString().Split(",").Where(p => !string.IsNullOrEmpty(p)))
                            {
                                InstalledProductsList.Add(new ProductData()
                                {
                                    ProductID = productid,
                                    ExcludeApps = crRegistryKey.GetValue(productid + ".ExcludedApps", string.Empty)
                                        .ToString()
                                        .Split(",")
                                        .Where(p => !string.IsNullOrEmpty(p))
                                        .ToList(),
                                    Version = crRegistryKey.GetValue("VersionToReport", "undefined").ToString()
                                });
                                HasOffice = true;
                            }
                        }

                        // Duplicates arise when a culture is both the client culture and a product
                        // subkey, or appears under several products. Distinct keeps the first
                        // occurrence of each, in order.
                        Languages = Languages.Distinct().ToList();
                    }
                    finally
                    {
                        // Runs even when reading throws, so the Configuration handle is released;
                        // the exception itself still reaches the caller of the constructor.
                        crRegistryKey.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Writes the channel, and then the optional values only when they are non-empty. For
        /// example, with ffn "x", AudienceId becomes "x" and CDNBaseUrl becomes
        /// AppData.OfficeCDNLink followed by "x". The key is opened writable before the try, so an
        /// exception from that open leaves the method instead of returning false. Returns false
        /// when HasOffice is false or when a write inside the try throws.
        /// </summary>
        public bool SetUpdateChannel(string channelData, string audienceData = null, string ffn = null)
        {
            if (HasOffice)
            {
                using (RegistryKey lmbase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey crRegistryKey = lmbase.OpenSubKey(baseKeyPath + @"\Configuration", true))
                    {
                        try
                        {
                            // When a channel was already set, pinned update targets are cleared so
                            // the new channel is not overridden by an old URL or version. A
                            // missing Updates key holds no version to clear.
                            if (crRegistryKey.GetValue("UpdateChannel") != null)
                            {
                                crRegistryKey.DeleteValue("UpdateUrl", false);
                                crRegistryKey.DeleteValue("UpdateToVersion", false);
                                using RegistryKey updatesRegistryKey = lmbase.OpenSubKey(baseKeyPath + @"\Updates", true);
                                updatesRegistryKey?.DeleteValue("UpdateToVersion", false);
                            }
                            crRegistryKey.SetValue("UpdateChannel", channelData);
                            // SetValue with a bool stores it as a string value, "True".
                            crRegistryKey.SetValue("UpdateChannelChanged", true);
                            if (!string.IsNullOrEmpty(audienceData)) crRegistryKey.SetValue("AudienceData", audienceData);
                            if (!string.IsNullOrEmpty(ffn))
                            {
                                crRegistryKey.SetValue("AudienceId", ffn);
                                crRegistryKey.SetValue("CDNBaseUrl", AppData.OfficeCDNLink + ffn);
                            }

                            return true;
                        }
                        catch (Exception ex)
                        {
                            stringLogger.LogMessage(LogLevel.Error, nameof(OfficeConfiguration), ex.Message);
                            return false;
                        }
                    }
                }
            }
            else
            {
                stringLogger.LogMessage(LogLevel.Warning, nameof(OfficeConfiguration), "Error while saving information, Office is not installed.");
                return false;
            }
        }
        /// <summary>
        /// When productID is empty, sets or clears "&lt;id&gt;.EmailAddress" for each product read
        /// by the constructor, and also every value in the current user's LicenseIdToEmailMapping
        /// key. When productID is given, only that product's value is touched. An empty ownerName
        /// deletes instead of writing, and deleting a missing value is ignored because
        /// throwOnMissingValue is false.
        /// </summary>
        public bool SetProductOwner(string productID, string ownerName)
        {
            if (HasOffice)
            {
                using (RegistryKey lmbase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey cubase = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                    {
                        using (RegistryKey crRegistryKey = lmbase.OpenSubKey(baseKeyPath + @"\Configuration", true))
                        {
                            try
                            {
                                if (string.IsNullOrEmpty(productID))
                                {
                                    foreach (ProductData item in InstalledProductsList)
                                    {
                                        if (string.IsNullOrEmpty(ownerName))
                                            crRegistryKey.DeleteValue(item.ProductID + ".EmailAddress", false);
                                        else
                                            crRegistryKey.SetValue(item.ProductID + ".EmailAddress", ownerName);
                                    }
                                    using RegistryKey emailMappingRegistryKey = cubase.OpenSubKey(
                                        @"SOFTWARE\Microsoft\Office\16.0\Common\Licensing\LicensingNext\LicenseIdToEmailMapping",
                                        true);
                                    // The mapping key may not exist for this user; then only the
                                    // machine-wide values under Configuration are changed.
                                    if (emailMappingRegistryKey is not null)
                                    {
                                        foreach (string licensingNextMappingName in emailMappingRegistryKey.GetValueNames())
                                        {
                                            if (string.IsNullOrEmpty(ownerName))
                                                emailMappingRegistryKey.DeleteValue(licensingNextMappingName, false);
                                            else
                                                emailMappingRegistryKey.SetValue(licensingNextMappingName, ownerName);
                                        }
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(ownerName))
                                        crRegistryKey.DeleteValue(productID + ".EmailAddress", false);
                                    else
                                        crRegistryKey.SetValue(productID + ".EmailAddress", ownerName);
                                }

                                return true;
                            }
                            catch (Exception ex)
                            {
                                stringLogger.LogMessage(LogLevel.Error, nameof(OfficeConfiguration), ex.Message);
                                return false;
                            }
                        }
                    }
                }
            }
            else
            {
                stringLogger.LogMessage(LogLevel.Warning, nameof(OfficeConfiguration), "Error while saving information, Office is not installed.");
                return false;
            }
        }
    }

}
