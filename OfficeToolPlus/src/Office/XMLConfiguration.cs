/*
 * Holds the settings of an installation configuration in fields and lists, and converts them
 * between an XML configuration file, a loaded XElement tree and one installer argument string.
 * Callers fill the fields directly, use the Add, Remove, AddProperty and AddPreference methods, or
 * pass a loaded Configuration element to LoadXMLFile, which appends to the existing lists rather
 * than replacing them. CreateXMLFile writes the state out and drops attributes whose value is
 * empty or false. GetInstallArgument turns the same state into space-separated key=value pairs.
 * CreateXMLFile can set AllowCdnFallback to false, and that change carries into later
 * GetInstallArgument calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace OfficeToolPlus.Office
{
    public class XMLConfiguration
    {
        /// <summary>
        /// Written as Info Description only when non-empty.
        /// </summary>
        internal string Description = string.Empty;

        /// <summary>
        /// Written as a Setup element under AppSettings only when non-empty.
        /// </summary>
        internal string CompanyName = string.Empty;

        internal string SourcePath = string.Empty;

        internal string Version = string.Empty;

        /// <summary>
        /// GetInstallArgument maps an empty value or "32" to x86 and any other value to x64, while
        /// CreateXMLFile writes the value as given.
        /// </summary>
        internal string OfficeClientEdition = "32";

        internal string Channel = string.Empty;

        internal string DownloadPath = string.Empty;

        internal string FallbackLanguage = string.Empty;

        /// <summary>
        /// Null leaves the OfficeMgmtCOM attribute out of the written Add element, because a null
        /// bool? prints as an empty string and empty attributes are dropped.
        /// </summary>
        internal bool? OfficeMgmtCOM = null;

        internal bool ForceUpgrade = false;

        internal bool AllowCdnFallback = false;

        internal bool MigrateArch = false;

        /// <summary>
        /// When true, this is written as Display Level="None" and passed to the installer as
        /// displaylevel=False. LoadXMLFile only ever sets it to true.
        /// </summary>
        internal bool DisplayLevel = false;

        internal bool AcceptEULA = false;

        /// <summary>
        /// Only an explicit false gives updatesenabled.16=False in GetInstallArgument, and null and
        /// true both give True. Null also leaves Enabled out of the written Updates element.
        /// </summary>
        internal bool? UpdateEnabled = null;

        internal string UpdatePath = string.Empty;

        internal string TargetVersion = string.Empty;

        internal string Deadline = string.Empty;

        internal string UpdateChannel = string.Empty;

        internal bool RemoveMSI = false;

        /// <summary>
        /// Product IDs written as IgnoreProduct children of RemoveMSI; used only when RemoveMSI is
        /// true.
        /// </summary>
        internal List<string> IgnoreProduct = new List<string>();

        internal bool MSICondition = false;

        /// <summary>
        /// Takes effect only when ProductToRemoveList is non-empty. The per-product removal list is
        /// then replaced by a remove-all entry, both in the XML and in the argument string.
        /// </summary>
        internal bool RemoveAllOffice = false;

        /// <summary>
        /// The Get methods return these same list instances, so a caller's changes to a returned
        /// list show up in later output.
        /// </summary>
        private readonly List<ProductData> ProductToAddList = new List<ProductData>();

        private readonly List<ProductData> ProductToRemoveList = new List<ProductData>();

        private readonly List<PropertyData> PropertyList = new List<PropertyData>();

        private readonly List<Data.PreferenceData> PreferencesList = new List<Data.PreferenceData>();

        /// <summary>
        /// Zero means no Module attribute is written under Extend; any other value is written as
        /// its number.
        /// </summary>
        internal int DeployModule = 0;

        internal bool DeployCreateShortcuts = false;

        internal bool DeployiSlide = false;

        public void AddProduct(ProductData product) => ProductToAddList.Add(product);
        
        public void RemoveProduct(ProductData product) => ProductToRemoveList.Add(product);

        public void AddProperty(PropertyData property) => PropertyList.Add(property);

        public void AddPreference(Data.PreferenceData preferenceData) => PreferencesList.Add(preferenceData);
        
        public List<ProductData> GetProductsToAdd() => ProductToAddList;

        public List<ProductData> GetProductsToRemove() => ProductToRemoveList;

        /// <summary>
        /// Compares product IDs without regard to case, and checks only the removal list, not the
        /// add list.
        /// </summary>
        public bool IsRemove(string productID)
        {
            foreach (ProductData product in ProductToRemoveList)
            {
                if (product.ProductID.Equals(productID, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public List<PropertyData> GetProperties() => PropertyList;

        public List<Data.PreferenceData> GetPreferences() => PreferencesList;

        /// <summary>
        /// Builds the whole element tree first, creating the directory if needed. It then writes
        /// the tree to FilePath and FileName joined by a backslash, overwriting any existing file
        /// of that name.
        /// </summary>
        public void CreateXMLFile(string FilePath, string FileName)
        {
            if (!Directory.Exists(FilePath))
            {
                Directory.CreateDirectory(FilePath);
            }

            // An empty Channel clears the AllowCdnFallback field itself, not just the output, so a
            // later GetInstallArgument call no longer emits allowcdnfallback.
            if (string.IsNullOrEmpty(Channel))
            {
                AllowCdnFallback = false;
            }

            // UTF-8 with a byte order mark, indented, and without an XML declaration line.
            var writerSettings = new XmlWriterSettings() { Encoding = new UTF8Encoding(true), Indent = true, OmitXmlDeclaration = true };

            #region 预处理 XElement

            var configurationEle = new XElement("Configuration");

            if (!string.IsNullOrEmpty(Description))
            {
                var infoEle = new XElement("Info", new XAttribute("Description", Description));
                configurationEle.Add(infoEle);
            }

            // Add is written when there are products to add or when MigrateArch is set, so an
            // architecture change can be written with no Product children.
            if (ProductToAddList.Count != 0 || MigrateArch)
            {
                // Boolean flags print as "True" or "False". Replacing "False" with an empty
                // string, and a null bool? printing as empty, turns every unset flag into an empty
                // value for the filter below.
                var addEle = new XElement("Add", new XAttribute("OfficeClientEdition", OfficeClientEdition),
                                        new XAttribute("Channel", Channel),
                                        new XAttribute("SourcePath", SourcePath),
                                        new XAttribute("DownloadPath", DownloadPath),
                                        new XAttribute("Version", Version),
                                        new XAttribute("ForceUpgrade", ForceUpgrade.ToString().Replace("False", "", StringComparison.OrdinalIgnoreCase)),
                                        new XAttribute("MigrateArch", MigrateArch.ToString().Replace("False", "", StringComparison.OrdinalIgnoreCase)),
                                        new XAttribute("AllowCdnFallback", AllowCdnFallback.ToString().Replace("False", "",StringComparison.OrdinalIgnoreCase)),
                                        new XAttribute("OfficeMgmtCOM", OfficeMgmtCOM.ToString().Replace("null", "",StringComparison.OrdinalIgnoreCase)));
                // Rebuilds Add from only the attributes with non-empty values. Example:
                // OfficeClientEdition "64", Channel "Current", and all else empty or false gives
                // <Add OfficeClientEdition="64" Channel="Current">.
                addEle = new XElement("Add", addEle.Attributes().Where(element => !string.IsNullOrEmpty(element.Value)));

                foreach (var product in ProductToAddList)
                {
                    // A temporary holder for the Language elements; its children are copied into
                    // the real Product element below.
                    var languageHolder = new XElement("Product");
                    // Distinct drops only exact repeats with case counted, so "en-us" and "EN-US"
                    // would both be kept.
                    foreach (var langID in product.LanguageID.Distinct().ToList())
                    {
                        XElement languageEle;
                        // A fallback is attached only to a MatchOS language and only when
                        // FallbackLanguage is set, and every product gets the same fallback.
                        if (langID.Equals("MatchOS", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(FallbackLanguage))
                        {
                            languageEle = new XElement("Language",
                                new XAttribute("ID", langID),
                                new XAttribute("Fallback", FallbackLanguage));
                        }
                        else
                        {
                            languageEle = new XElement("Language",
                                new XAttribute("ID", langID));
                        }

                        languageHolder.Add(languageEle);
                    }

                     var prodEle = new XElement("Product",
                                new XAttribute("ID", product.ProductID),
                                languageHolder.Elements());

                    // Empty or null exclude entries are skipped.
                    foreach (var excludeApp in product.ExcludeApps.Where(id => !string.IsNullOrEmpty(id)))
                    {
                        var app = new XElement("ExcludeApp", new XAttribute("ID", excludeApp));
                        prodEle.Add(app);
                    }

                    // PIDKEY is written only for a key of exactly 29 characters, on a product
                    // whose ID contains "Volume" with case ignored. Other keys stay in ProductData
                    // but are left out of the file.
                    if (!string.IsNullOrEmpty(product.MAK) && product.MAK.Length == 29 && product.ProductID.Contains("Volume", StringComparison.OrdinalIgnoreCase))
                    {
                        prodEle.SetAttributeValue("PIDKEY", product.MAK);
                    }
                    addEle.Add(prodEle);
                }

                if (addEle.HasAttributes || addEle.HasElements)
                {
                    configurationEle.Add(addEle);
                }
            }

            // With RemoveAllOffice set, the listed products are ignored and a single Remove
            // All="TRUE" is written. Otherwise each product is listed under All="FALSE" with its
            // languages, but with no fallback, exclusions or key.
            if (ProductToRemoveList.Count != 0)
            {
                if (RemoveAllOffice)
                {
                    var removeEle = new XElement("Remove", new XAttribute("All", "TRUE"));
                    configurationEle.Add(removeEle);
                } 
                else
                {
                    var removeEle = new XElement("Remove", new XAttribute("All", "FALSE"));
                    foreach (var product in ProductToRemoveList)
                    {
                        var languageHolder = new XElement("Product");
                        foreach (var langID in product.LanguageID.Distinct().ToList())
                        {
                            XElement languageEle = new XElement("Language",
                                new XAttribute("ID", langID));
                            languageHolder.Add(languageEle);
                        }

                        var prodEle = new XElement("Product",
                            new XAttribute("ID", product.ProductID),
                            languageHolder.Elements());

                        removeEle.Add(prodEle);
                    }
                    configurationEle.Add(removeEle);
                }
            }

            // Level is "None" only when DisplayLevel is set, and AcceptEULA is written as "True"
            // only when set. Empty values are filtered out the same way as for Add.
            if (DisplayLevel || AcceptEULA)
            {
                string info = string.Empty;
                if (DisplayLevel)
                {
                    info = "None";
                }

                var displayEle = new XElement("Display", new XAttribute("Level", info),
                    new XAttribute("AcceptEULA", AcceptEULA.ToString().Replace("False", "",StringComparison.OrdinalIgnoreCase)));
                displayEle = new XElement("Display", displayEle.Attributes().Where(el => !string.IsNullOrEmpty(el.Value)));

                if (displayEle.HasAttributes)
                {
                    configurationEle.Add(displayEle);
                }
            }

            // Properties are written in the order they were added, with name and value as given,
            // and with no filtering or de-duplication.
            for (int i = 0; i < PropertyList.Count; i++)
            {
                var propertyEle = new XElement("Property", new XAttribute("Name", PropertyList[i].Name),
                    new XAttribute("Value", PropertyList[i].Value));
                configurationEle.Add(propertyEle);
            }

            // Same filter as for Add: empty update settings are dropped, and Updates is left out
            // entirely when none remain.
            var updates = new XElement("Updates", new XAttribute("Enabled", UpdateEnabled.ToString().Replace("null", "",StringComparison.OrdinalIgnoreCase)),
                new XAttribute("UpdatePath", UpdatePath),
                new XAttribute("Channel", UpdateChannel),
                new XAttribute("TargetVersion", TargetVersion),
                new XAttribute("DeadLine", Deadline));
            updates = new XElement("Updates", updates.Attributes().Where(el=> !string.IsNullOrEmpty(el.Value)));
            if (updates.HasAttributes)
            {
                configurationEle.Add(updates);
            }

            // RemoveMSI is written even when IgnoreProduct is empty, as an element with no
            // children.
            if (RemoveMSI)
            {
                var removeMsi = new XElement("RemoveMSI");
                foreach (var productID in IgnoreProduct)
                {
                    var ignoreProductEle = new XElement("IgnoreProduct", new XAttribute("ID", productID));
                    removeMsi.Add(ignoreProductEle);
                }
                configurationEle.Add(removeMsi);
            }

            // AppSettings gets one User element per preference, plus a Setup element for
            // CompanyName. It is written only when it has at least one child.
            var appSettingsEle = new XElement("AppSettings");
            foreach (var preference in PreferencesList)
            {
                // Registry types other than String and ExpandString are all written as REG_DWORD,
                // so LoadXMLFile reads a Binary or QWord value back as DWord.
                var preferenceEle = new XElement("User",
                    new XAttribute("Key", preference.Key),
                    new XAttribute("Name", preference.Name),
                    new XAttribute("Value", preference.Value),
                    new XAttribute("Type", preference.RegistryType == Microsoft.Win32.RegistryValueKind.String ? "REG_SZ" :
                    preference.RegistryType == Microsoft.Win32.RegistryValueKind.ExpandString ? "REG_EXPAND_SZ" : "REG_DWORD"),
                    new XAttribute("App", preference.App),
                    new XAttribute("Id", preference.ID)
                    );

                appSettingsEle.Add(preferenceEle);
            }

            if (!string.IsNullOrEmpty(CompanyName))
            {
                var companyEle = new XElement("Setup",
                    new XAttribute("Name", "Company"),
                    new XAttribute("Value", CompanyName));
                appSettingsEle.Add(companyEle);
            }

            if (appSettingsEle.HasElements)
            {
                configurationEle.Add(appSettingsEle);
            }

            // XAttribute writes bool values as "true" or "false", and Module gets false when
            // DeployModule is 0. The next line then drops every attribute whose value is "false".
            // Example: DeployModule 2, DeployCreateShortcuts true and DeployiSlide false give
            // <Extend Module="2" CreateShortcuts="true">.
            var extend = new XElement("Extend",
                                    new XAttribute("Module", DeployModule == 0 ? false : DeployModule),
                                    new XAttribute("CreateShortcuts", DeployCreateShortcuts),
                                    new XAttribute("InstalliSlide", DeployiSlide));
            extend = new XElement("Extend", extend.Attributes().Where(el => (!el.Value.Equals("false", StringComparison.OrdinalIgnoreCase))));

            if (extend.HasAttributes)
            {
                configurationEle.Add(extend);
            }

            // The writer opens, and so creates or overwrites, the file only once the element tree is
            // built, so an exception during the build leaves the file as it was.
            using var writer = XmlWriter.Create(FilePath + "\\" + FileName, writerSettings);

            // Save writes the root element into the writer, and Flush and Close push it to the
            // file before the using declaration disposes the writer.
            configurationEle.Save(writer);
            writer.Flush();
            writer.Close();

            #endregion 预处理 XElement
        }

        /// <summary>
        /// Reads a Configuration element into this object. Child element names must match exactly,
        /// since Elements(name) counts case, while attribute and grandchild names are compared
        /// without case. Scalar fields take the last value seen, and lists are appended to, so
        /// loading into a filled object adds more products, properties and preferences. Children
        /// other than Add, Display, Property, Updates, Info, RemoveMSI, AppSettings and Extend,
        /// including Remove, are ignored.
        /// </summary>
        public void LoadXMLFile(XElement loadxml)
        {
            foreach (var xele in loadxml.Elements("Add"))
            {
                foreach (var att in xele.Attributes())
                {
                    if (att.Name.LocalName.Equals("OfficeClientEdition", StringComparison.OrdinalIgnoreCase))
                    {
                        OfficeClientEdition = att.Value;
                    }
                    else if (att.Name.LocalName.Equals("Channel", StringComparison.OrdinalIgnoreCase))
                    {
                        // Older channel names are translated to current ones. The lookup counts
                        // case, so "Monthly" becomes "Current" but "monthly" is stored unchanged.
                        var oldChannelNames = new Dictionary<string, string>()
                                {
                                    {"Broad","SemiAnnual" },
                                    { "Targeted","SemiAnnualPreview" },
                                    {"Monthly","Current" },
                                    { "Insiders","CurrentPreview" },
                                    { "InsiderFast","BetaChannel" }
                                };
                        if (oldChannelNames.ContainsKey(att.Value))
                        {
                            Channel = oldChannelNames[att.Value];
                        }
                        else
                        {
                            Channel = att.Value;
                        }
                    }
                    else if (att.Name.LocalName.Equals("SourcePath", StringComparison.OrdinalIgnoreCase))
                    {
                        SourcePath = att.Value;
                    }
                    else if (att.Name.LocalName.Equals("DownloadPath", StringComparison.OrdinalIgnoreCase))
                    {
                        DownloadPath = att.Value;
                    }
                    else if (att.Name.LocalName.Equals("Version", StringComparison.OrdinalIgnoreCase))
                    {
                        Version = att.Value;
                    }
                    else if (att.Name.LocalName.Equals("ForceUpgrade", StringComparison.OrdinalIgnoreCase))
                    {
                        // The explicit bool conversion accepts XML boolean text such as "true",
                        // "TRUE" or "1". It throws a FormatException for anything else, including
                        // an empty value.
                        ForceUpgrade = (bool)att;
                    }
                    else if (att.Name.LocalName.Equals("MigrateArch", StringComparison.OrdinalIgnoreCase))
                    {
                        MigrateArch = (bool)att;
                    }
                    else if (att.Name.LocalName.Equals("AllowCdnFallback", StringComparison.OrdinalIgnoreCase))
                    {
                        AllowCdnFallback = (bool)att;
                    }
                    else if (att.Name.LocalName.Equals("OfficeMgmtCOM", StringComparison.OrdinalIgnoreCase))
                    {
                        OfficeMgmtCOM = (bool)att;
                    }
                }
                foreach (var proEle in xele.Elements("Product"))
                {
                    // A Product without an ID, or a Language or ExcludeApp child without one,
                    // throws a NullReferenceException.
                    string productID = proEle.Attribute("ID").Value;
                    string pidkey = string.Empty;
                    string msiCondition = string.Empty;
                    List<string> languageIDs = new List<string>();
                    List<string> excludeApps = new List<string>();

                    foreach (var childEle in proEle.Elements())
                    {
                        if (childEle.Name.LocalName.Equals("Language", StringComparison.OrdinalIgnoreCase))
                        {
                            languageIDs.Add(childEle.Attribute("ID").Value);

                            if (childEle.Attribute("ID").Value.Equals("MatchOS", StringComparison.OrdinalIgnoreCase) && childEle.Attribute("Fallback") != null)
                            {
                                // The Fallback of the last MatchOS language read wins, across all
                                // products.
                                FallbackLanguage = childEle.Attribute("Fallback").Value;
                            }
                        }
                        else if (childEle.Name.LocalName.Equals("ExcludeApp", StringComparison.OrdinalIgnoreCase))
                        {
                            excludeApps.Add(childEle.Attribute("ID").Value);
                        }
                    }

                    if (proEle.Attribute("PIDKEY") != null)
                    {
                        pidkey = proEle.Attribute("PIDKEY").Value;
                    }

                    // MSICondition is read into ProductData here, but CreateXMLFile does not write
                    // it back.
                    if (proEle.Attribute("MSICondition") != null)
                    {
                        msiCondition = proEle.Attribute("MSICondition").Value;
                    }

                    ProductToAddList.Add(new ProductData()
                    {
                        ProductID = productID,
                        MAK = pidkey,
                        MSICondition = msiCondition,
                        LanguageID = languageIDs,
                        ExcludeApps = excludeApps
                    });
                }
            }

            foreach (var xele in loadxml.Elements("Display"))
            {
                // DisplayLevel is only set, never cleared, so a Level other than "None" leaves an
                // earlier true in place.
                if (xele.Attribute("Level") != null && xele.Attribute("Level").Value.Equals("None", StringComparison.OrdinalIgnoreCase))
                {
                    DisplayLevel = true;
                }

                if (xele.Attribute("AcceptEULA") != null)
                {
                    AcceptEULA = (bool)xele.Attribute("AcceptEULA");
                }
            }

            foreach (var xele in loadxml.Elements("Property"))
            {
                // Name and Value are both required; if either is missing, a NullReferenceException
                // is thrown.
                PropertyList.Add(new PropertyData()
                {
                    Name = xele.Attribute("Name").Value,
                    Value = xele.Attribute("Value").Value
                });
            }

            foreach (var xele in loadxml.Elements("Updates"))
            {
                foreach (var att in xele.Attributes())
                {
                    if (att.Name.LocalName.Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                    {
                        // Same conversion rules as for the Add flags: non-boolean text throws a
                        // FormatException.
                        UpdateEnabled = (bool)att;
                    }
                    else if (att.Name.LocalName.Equals("UpdatePath", StringComparison.OrdinalIgnoreCase))
                    {
                        UpdatePath = att.Value;
                    }
                    else if (att.Name.LocalName.Equals("Channel", StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateChannel = att.Value;
                    }
                    else if (att.Name.LocalName.Equals("TargetVersion", StringComparison.OrdinalIgnoreCase))
                    {
                        TargetVersion = att.Value;
                    }
                    else if (att.Name.LocalName.Equals("DeadLine", StringComparison.OrdinalIgnoreCase))
                    {
                        Deadline = att.Value;
                    }
                }
            }

            foreach (var xele in loadxml.Elements("Info"))
            {
                // Description is required on Info, and the last Info element wins.
                Description = xele.Attribute("Description").Value;
            }

            foreach (var xele in loadxml.Elements("RemoveMSI"))
            {
                // The presence of RemoveMSI alone turns it on, and IgnoreProduct children without
                // an ID are skipped.
                RemoveMSI = true;
                foreach (var ele in xele.Elements())
                {
                    if (ele.Name.LocalName.Equals("IgnoreProduct", StringComparison.OrdinalIgnoreCase) && ele.Attribute("ID") != null)
                    {
                        IgnoreProduct.Add(ele.Attribute("ID").Value);
                    }
                }
            }

            foreach (var xele in loadxml.Elements("AppSettings"))
            {
                foreach (var appele in xele.Elements())
                {
                    // Any Setup element with both Name and Value sets CompanyName from Value,
                    // whatever its Name is.
                    if (appele.Name.LocalName.Equals("Setup", StringComparison.OrdinalIgnoreCase) &&
                         appele.Attribute("Name") != null && appele.Attribute("Value") != null)
                    {
                        CompanyName = appele.Attribute("Value").Value;
                    }
                    else if (appele.Name.LocalName.Equals("User", StringComparison.OrdinalIgnoreCase))
                    {
                        // Reverses the write mapping: REG_EXPAND_SZ and REG_SZ map back exactly,
                        // and any other Type text becomes DWord. Type, Key, Name, Value, App and
                        // Id must all be present.
                        var registrytype = appele.Attribute("Type").Value == "REG_EXPAND_SZ" ? Microsoft.Win32.RegistryValueKind.ExpandString :
                        appele.Attribute("Type").Value == "REG_SZ" ? Microsoft.Win32.RegistryValueKind.String : Microsoft.Win32.RegistryValueKind.DWord;

                        PreferencesList.Add(new Data.PreferenceData()
                        {
                            Key = appele.Attribute("Key").Value,
                            Name = appele.Attribute("Name").Value,
                            Value = appele.Attribute("Value").Value,
                            RegistryType = registrytype,
                            App = appele.Attribute("App").Value,
                            ID = appele.Attribute("Id").Value
                        });
                    }
                }
            }

            foreach (var xele in loadxml.Elements("Extend"))
            {
                if (xele.Attribute("Module") != null)
                {
                    // The int conversion throws a FormatException when Module is not an integer.
                    DeployModule = (int)xele.Attribute("Module");
                }

                if (xele.Attribute("CreateShortcuts") != null)
                {
                    DeployCreateShortcuts = (bool)xele.Attribute("CreateShortcuts");
                }

                if (xele.Attribute("InstalliSlide") != null)
                {
                    DeployiSlide = (bool)xele.Attribute("InstalliSlide");
                }
            }
        }

        /// <summary>
        /// Gathers key=value pairs in a dictionary, then joins them with spaces. The ffn default is
        /// used only when Channel is empty; otherwise ChannelList.GetFFN(Channel) replaces it, and
        /// the chosen value feeds deliverymechanism and the CDN URLs. Dictionary.Add throws an
        /// ArgumentException on a repeated key, for example two properties with the same name and
        /// the value "1".
        /// </summary>
        public string GetInstallArgument(string ffn = "492350f6-3a01-4f97-b9c0-c7c6ddf67d60")
        {
            Dictionary<string, string> installArgument = new Dictionary<string, string>();

            string langID;
            // Languages are resolved against FallbackLanguage, or against "en-us" when it is
            // empty.
            string fallback = string.IsNullOrEmpty(FallbackLanguage) ? "en-us": FallbackLanguage;
            string pidkeys = string.Empty;

            if (!string.IsNullOrEmpty(Channel))
            {
                ffn = ChannelList.GetFFN(Channel);
            }

            installArgument.Add("deliverymechanism", ffn);

            // Example: OfficeClientEdition "64" gives platform=x64, while an empty value or "32"
            // gives x86.
            if (string.IsNullOrEmpty(OfficeClientEdition) || OfficeClientEdition == "32")
            {
                installArgument.Add("platform", "x86");
            }
            else
            {
                installArgument.Add("platform", "x64");
            }

            if (ProductToRemoveList.Count != 0) //有要卸载的项目
            {
                OfficeConfiguration officeconfiguration = new OfficeConfiguration();
                // When products are being removed, the culture comes from a new
                // OfficeConfiguration's ClickToRunLanguage rather than from the added products.
                langID = officeconfiguration.ClickToRunLanguage;

                if (RemoveAllOffice)
                {
                    installArgument.Add("productstoremove", "AllProducts");
                }
                else
                {
                    string productID_LangID = string.Empty;
                    foreach (ProductData element in ProductToRemoveList)
                    {
                        string LangIDs = string.Empty;
                        // A product with no languages of its own is removed with every language in
                        // OfficeConfiguration.Languages.
                        if (element.LanguageID.Count != 0)
                        {
                            foreach (string elementlanguageID in element.LanguageID)
                            {
                                LangIDs = LangIDs + "_" + elementlanguageID;
                            }
                        }
                        else
                        {
                            foreach (var id in officeconfiguration.Languages)
                            {
                                LangIDs = LangIDs + "_" + id;
                            }
                        }
                        // Example: product A with en-us and de-de gives
                        // "A.16_en-us_de-de_x-none|". Entries are chained, and the last trailing
                        // "|" is cut off below.
                        productID_LangID = productID_LangID + element.ProductID + ".16" + LangIDs + "_x-none" + "|";
                    }
                    installArgument.Add("productstoremove", productID_LangID.Remove(productID_LangID.Length - 1));
                }
            }
            else
            {
                // Without removals, the culture is the first language of the first added product.
                // This throws ArgumentOutOfRangeException if no product is added or that product
                // has no languages.
                langID = ProductToAddList[0].LanguageID[0];
            }

            LanguageData langInfo = LanguagesList.GetInfoByID(langID, fallback);
            installArgument.Add("culture", langInfo.ID);
            installArgument.Add("lcid", langInfo.LCID.ToString());

            if (ProductToAddList.Count != 0)
            {
                string productID_LangID = string.Empty;
                foreach (ProductData element in ProductToAddList)
                {
                    string LangID = string.Empty;
                    // Languages that GetInfoByID cannot resolve are left out, so a product whose
                    // languages all fail gives "ID.16_x-none".
                    foreach (string elementlanguageID in element.LanguageID)
                    {
                        LanguageData LangIDInfo = LanguagesList.GetInfoByID(elementlanguageID, fallback);
                        if (LangIDInfo != null)
                        {
                            LangID = LangID + "_" + LangIDInfo.ID;
                        }
                    }
                    productID_LangID = productID_LangID + element.ProductID + ".16" + LangID + "_x-none" + "|";

                    string excl = string.Empty;
                    // Exclusions are lowercased and comma-joined under a per-product key. Example:
                    // "Abc" and "Def" on product A give A.excludedapps.16=abc,def. Two added
                    // products with the same ID that both exclude apps would repeat the key.
                    foreach(var excludeApp in element.ExcludeApps.Where(id => !string.IsNullOrEmpty(id)))
                    {
                        excl = excl + excludeApp.ToLower() + ",";
                    }

                    if (!string.IsNullOrEmpty(excl))
                    {
                        installArgument.Add(element.ProductID + ".excludedapps.16", excl.Remove(excl.Length - 1));
                    }

                    // Every non-empty key is collected, without the length and "Volume" checks
                    // that CreateXMLFile applies.
                    if (!string.IsNullOrEmpty(element.MAK))
                    {
                        pidkeys = pidkeys + element.MAK + ",";
                    }
                }
                installArgument.Add("productstoadd", productID_LangID.Remove(productID_LangID.Length - 1));
            }

            
            if (!string.IsNullOrEmpty(pidkeys))
            {
                installArgument.Add("pidkeys", pidkeys.Remove(pidkeys.Length - 1));
            }

            if (AllowCdnFallback)
            {
                installArgument.Add("allowcdnfallback", AllowCdnFallback.ToString());
            }

            // version.16 is added only for a Version longer than 10 characters; shorter values are
            // left out.
            if (Version.Length > 10)
            {
                installArgument.Add("version.16", Version);
            }

            // DisplayLevel, written as Level="None" in the XML, is passed here as
            // displaylevel=False.
            if (DisplayLevel)
            {
                installArgument.Add("displaylevel", "False");
            }

            if (AcceptEULA)
            {
                installArgument.Add("acceptalleulas", "True");
            }

            if (UpdateEnabled == false)
            {
                installArgument.Add("updatesenabled.16", "False");
            }
            else
            {
                installArgument.Add("updatesenabled.16", "True");
            }

            if (!string.IsNullOrEmpty(TargetVersion))
            {
                installArgument.Add("updatetoversion.16", TargetVersion);
            }

            // ForceAppShutdown and SharedComputerLicensing names match without case, but the two
            // SCL cache names must match exactly. Any other property passes through under its own
            // name only when its value is "1". Everything else, such as ForceAppShutdown set to
            // False, is dropped.
            foreach (PropertyData element in PropertyList)
            {
                if (element.Name.Equals("ForceAppShutdown", StringComparison.OrdinalIgnoreCase) && element.Value.Equals("True",StringComparison.OrdinalIgnoreCase))
                {
                    installArgument.Add("forceappshutdown", "True");
                }
                else if (element.Name.Equals("SharedComputerLicensing", StringComparison.OrdinalIgnoreCase) && element.Value == "1")
                {
                    installArgument.Add("sharedcomputerlicensing.16", "1");
                }
                else if (element.Name == "SCLCacheOverride" && element.Value == "1")
                {
                    installArgument.Add("sclcacheoverride.16", "1");
                }
                else if (element.Name == "SCLCacheOverrideDirectory")
                {
                    // The directory is quoted so that a path with spaces stays one argument value.
                    installArgument.Add("sclcacheoverridedirectory.16", "\"" + element.Value + "\"");
                }
                else if (element.Value == "1")
                {
                    installArgument.Add(element.Name, element.Value);
                }
            }

            string mediatype;
            string baseurl;
            mediatype = "CDN";
            // Empty SourcePath means the CDN URL built from ffn, and an http prefix is used as
            // given but labelled Local. A \\ prefix is UNC and quoted, and anything else is a
            // drive path: DVD on a CD-ROM drive, Local otherwise, and quoted.
            if (string.IsNullOrEmpty(SourcePath))
            {
                baseurl = AppData.OfficeCDNLink + ffn;
            }
            else if (SourcePath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                baseurl = SourcePath;
                mediatype = "Local";
            }
            else if (SourcePath.StartsWith("\\\\", StringComparison.OrdinalIgnoreCase))
            {
                baseurl = "\"" + SourcePath + "\"";
                mediatype = "UNC";
            }
            else //磁盘底部或者其它目录
            {
                DriveInfo driveInfo = new DriveInfo(SourcePath);
                baseurl = SourcePath;
                // A bare drive root such as "D:\" loses its trailing backslash and becomes "D:"
                // before quoting.
                if (SourcePath.Length == 3 && SourcePath.Contains(":\\"))
                {
                    baseurl = SourcePath.Remove(SourcePath.Length - 1);
                }
                if (driveInfo.DriveType == DriveType.CDRom)
                {
                    mediatype = "DVD";
                }
                else
                {
                    mediatype = "Local";
                }
                baseurl = "\"" + baseurl + "\"";
            }
            // mediatype.16 and sourcetype.16 carry the same value, and cdnbaseurl.16 is the CDN
            // URL even when baseurl.16 points elsewhere.
            installArgument.Add("mediatype.16", mediatype);
            installArgument.Add("sourcetype.16", mediatype);
            installArgument.Add("baseurl.16", baseurl);
            installArgument.Add("cdnbaseurl.16", AppData.OfficeCDNLink + ffn);

            string argumentLine = string.Empty;
            // Any empty value stops the build with an ArgumentException whose parameter name is
            // that key.
            foreach (KeyValuePair<string, string> element in installArgument)
            {
                if(string.IsNullOrEmpty(element.Value))
                {
                    throw new ArgumentException("Argument is empty or null.", element.Key);
                }
                argumentLine = argumentLine + " " + element.Key + "=" + element.Value;
            }
            // Each pair was prefixed with a space, so the first character is dropped. Example: "
            // deliverymechanism=x platform=x86" becomes "deliverymechanism=x platform=x86".
            return argumentLine.Substring(1, argumentLine.Length - 1);
        }

    }
}
