/*
 * Holds a fixed, in-memory catalogue of Office product IDs and answers lookups against it. The
 * list is built once, on the first read of Products, and every lookup method then reuses that same
 * list. Each lookup scans the list in order, matches ProductID with a case-insensitive ordinal
 * comparison and takes the first hit. The IDs therefore act as keys, although nothing enforces
 * that they are unique. Unknown IDs never throw: each method maps them to an empty app array,
 * false, ProductType.Undefined or null.
 */
using System;
using System.Collections.Generic;

namespace OfficeToolPlus.Office
{
    /// <summary>
    /// Static, with no state beyond the cached list. Callers pass a product ID string and get back
    /// a value taken from the matching ProductInfo entry. No method here changes the list, so every
    /// answer depends only on the entries built in Products.
    /// </summary>
    public static class ProductsList
    {
        /// <summary>
        /// Backing field for Products. It stays null until Products is first read, then keeps that
        /// one list for the rest of the process. Nothing in this class resets it, so the catalogue
        /// is never rebuilt.
        /// </summary>
        private static List<ProductInfo>? _products;

        /// <summary>
        /// When _products is null, the collection expression is evaluated and assigned, and the
        /// assignment's value is returned; later reads return the stored list. Every caller gets
        /// the same List instance, so any Add, Remove or property change made through Products
        /// changes what GetApps, IsODTSupported, GetProductType and GetProductInfo report from then
        /// on. Order matters only when two entries share an ID that differs just in case, because
        /// Find stops at the first. Display names repeat across IDs, for example ProjectProRetail
        /// and ProjectProXVolume, so a name cannot stand in for an ID.
        /// </summary>
        public static List<ProductInfo> Products => _products ?? (_products =
        [
            new ProductInfo
            {
                // Entries set only the properties they need. If IsODTSupport is left out, it keeps
                // ProductInfo's default of true. If ProductType is left out, it stays at the
                // enum's zero value, which need not be the Undefined returned for unknown IDs. If
                // Apps is left out, it stays null, and GetApps turns that into an empty array. For
                // example, ProjectProRetail sets neither Apps nor ProductType, so it gives no
                // apps, reports supported, and has the zero ProductType.
                ProductID = "O365ProPlusRetail",
                ProductName = "Microsoft 365 Apps for enterprise",
                Apps =
                [
                    "Access", "Bing", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint",
                    "Publisher", "Teams", "Word"
                ],
                ProductType = ProductType.Office365
            },
            new ProductInfo
            {
                ProductID = "O365BusinessRetail",
                ProductName = "Microsoft 365 Apps for business",
                Apps =
                [
                    "Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher",
                    "Teams", "Word"
                ],
                ProductType = ProductType.Office365
            },
            new ProductInfo
            {
                ProductID = "O365HomePremRetail",
                ProductName = "Microsoft 365",
                Apps = ["Access", "Excel", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                ProductType = ProductType.Office365
            },
            new ProductInfo
            {
                ProductID = "O365SmallBusPremRetail",
                ProductName = "Microsoft 365 Small Business Premium",
                Apps = [
                    "Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher",
                    "Teams", "Word"
                ],
                ProductType = ProductType.Office365
            },
            new ProductInfo
            {
                ProductID = "O365EduCloudRetail",
                ProductName = "Microsoft 365",
                Apps = ["Excel", "OneDrive", "OneNote", "PowerPoint", "Word"],
                ProductType = ProductType.Office365
            },
            new ProductInfo
            {
                ProductID = "HomeBusiness2019Retail",
                ProductName = "Office Home and Business 2019",
                Apps = ["Excel", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "HomeBusinessPipcRetail",
                ProductName = "Office Home and Business Premium",
                Apps = ["Excel", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Word"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "HomeBusinessRetail",
                ProductName = "Office Home and Business 2016",
                Apps = ["Excel", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "HomeStudent2019Retail",
                ProductName = "Office Home and Student 2019",
                Apps = ["Excel", "OneDrive", "OneNote", "PowerPoint", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "HomeStudentRetail",
                ProductName = "Office Home and Student 2016",
                Apps = ["Excel", "OneDrive", "OneNote", "PowerPoint", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "HomeStudentVNextRetail",
                ProductName = "Office Home and Student 2016",
                Apps = ["Excel", "OneDrive", "OneNote", "PowerPoint", "Word"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "MondoRetail",
                ProductName = "Office Mondo 2016",
                Apps =
                [
                    "Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Project",
                    "Publisher", "Visio", "Word"
                ],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "MondoVolume",
                ProductName = "Office Mondo 2016",
                Apps =
                [
                    "Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Project",
                    "Publisher", "Visio", "Word"
                ],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "Personal2019Retail",
                ProductName = "Office Personal 2019",
                Apps = ["Excel", "OneDrive", "Outlook", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "PersonalPipcRetail",
                ProductName = "Office Personal Premium",
                Apps = ["Excel", "OneDrive", "Outlook", "Word"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "PersonalRetail",
                ProductName = "Office Personal 2016",
                Apps = ["Excel", "OneDrive", "Outlook", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "Professional2019Retail",
                ProductName = "Office Professional 2019",
                Apps = ["Access", "Excel", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "ProfessionalPipcRetail",
                ProductName = "Office Professional Premium",
                Apps = ["Access", "Excel", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "ProfessionalRetail",
                ProductName = "Office Professional 2016",
                Apps = ["Access", "Excel", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "ProPlus2019Retail",
                ProductName = "Office Professional Plus 2019",
                Apps =
                [
                    "Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher",
                    "Word"
                ],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "ProPlus2019Volume",
                ProductName = "Office Professional Plus 2019",
                Apps =
                [
                    "Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher",
                    "Word"
                ],
                ProductType = ProductType.Office2019
            },
            new ProductInfo
            {
                ProductID = "ProPlus2021Volume",
                ProductName = "Office Professional Plus 2021",
                Apps =
                    ["Access", "Excel", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Teams", "Word"],
                ProductType = ProductType.Office2021
            },
            new ProductInfo
            {
                ProductID = "ProPlusRetail",
                ProductName = "Office Professional Plus 2016",
                Apps =
                    ["Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "ProPlusVolume",
                ProductName = "Office Professional Plus 2016",
                Apps =
                    ["Access", "Excel", "Groove", "Lync", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "Standard2019Retail",
                ProductName = "Office Standard 2019",
                Apps = ["Excel", "Groove", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "Standard2019Volume",
                ProductName = "Office Standard 2019",
                Apps = ["Excel", "Groove", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                ProductType = ProductType.Office2019
            },
            new ProductInfo
            {
                ProductID = "StandardRetail",
                ProductName = "Office Standard 2016",
                Apps = ["Excel", "Groove", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "StandardVolume",
                ProductName = "Office Standard 2016",
                Apps = ["Excel", "Groove", "OneDrive", "OneNote", "Outlook", "PowerPoint", "Publisher", "Word"],
                IsODTSupport = false
            },
            new ProductInfo { ProductID = "ProjectPro2019Retail", ProductName = "Project Professional 2019" },
            new ProductInfo { ProductID = "ProjectPro2019Volume", ProductName = "Project Professional 2019" },
            new ProductInfo { ProductID = "ProjectPro2021Volume", ProductName = "Project Professional 2021" },
            new ProductInfo { ProductID = "ProjectProRetail", ProductName = "Project Professional 2016" },
            new ProductInfo { ProductID = "ProjectProXVolume", ProductName = "Project Professional 2016" },
            new ProductInfo { ProductID = "ProjectProVolume", ProductName = "Project Professional 2016", IsODTSupport = false },
            new ProductInfo { ProductID = "ProjectStd2019Retail", ProductName = "Project Standard 2019" },
            new ProductInfo { ProductID = "ProjectStd2019Volume", ProductName = "Project Standard 2019" },
            new ProductInfo { ProductID = "ProjectStdRetail", ProductName = "Project Standard 2016" },
            new ProductInfo { ProductID = "ProjectStdXVolume", ProductName = "Project Standard 2016" },
            new ProductInfo { ProductID = "ProjectStdVolume", ProductName = "Project Standard 2016", IsODTSupport = false },
            new ProductInfo
            {
                ProductID = "VisioPro2019Retail",
                ProductName = "Visio Professional 2019",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioPro2019Volume",
                ProductName = "Visio Professional 2019",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioPro2021Volume",
                ProductName = "Visio Professional 2021",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioProRetail",
                ProductName = "Visio Professional 2016",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioProXVolume",
                ProductName = "Visio Professional 2016",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioProVolume",
                ProductName = "Visio Professional 2016",
                Apps = ["Groove", "OneDrive"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "VisioStd2019Retail",
                ProductName = "Visio Standard 2019",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioStd2019Volume",
                ProductName = "Visio Standard 2019",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioStdRetail",
                ProductName = "Visio Standard 2016",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioStdXVolume",
                ProductName = "Visio Standard 2016",
                Apps = ["Groove", "OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "VisioStdVolume",
                ProductName = "Visio Standard 2016",
                Apps = ["Groove", "OneDrive"],
                IsODTSupport = false
            },
            new ProductInfo { ProductID = "LanguagePack", ProductName = "Language Package", ProductType = ProductType.LanguagePack },
            new ProductInfo { ProductID = "ProofingTools", ProductName = "Proofing Tools", ProductType = ProductType.LanguagePack },
            new ProductInfo { ProductID = "Access2019Retail", ProductName = "Access 2019" },
            new ProductInfo { ProductID = "Access2019Volume", ProductName = "Access 2019", ProductType = ProductType.Office2019 },
            new ProductInfo { ProductID = "AccessRetail", ProductName = "Access 2016", ProductType = ProductType.Office2016 },
            new ProductInfo { ProductID = "AccessRuntime2019Retail", ProductName = "Access Runtime 2019" },
            new ProductInfo { ProductID = "AccessRuntimeRetail", ProductName = "Access Runtime 2016" },
            new ProductInfo { ProductID = "AccessVolume", ProductName = "Access 2016", IsODTSupport = false },
            new ProductInfo { ProductID = "Excel2019Retail", ProductName = "Excel 2019", Apps = ["OneDrive"] },
            new ProductInfo
            {
                ProductID = "Excel2019Volume",
                ProductName = "Excel 2019",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2019
            },
            new ProductInfo
            {
                ProductID = "ExcelRetail",
                ProductName = "Excel 2016",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo { ProductID = "ExcelVolume", ProductName = "Excel 2016", Apps = ["OneDrive"], IsODTSupport = false },
            new ProductInfo
            {
                ProductID = "OneNoteFreeRetail",
                ProductName = "OneNote Home and Student 2016",
                ProductType = ProductType.Office2016
            },
            new ProductInfo { ProductID = "OneNoteRetail", ProductName = "OneNote 2016", ProductType = ProductType.Office2016 },
            new ProductInfo { ProductID = "OneNoteVolume", ProductName = "OneNote 2016", IsODTSupport = false },
            new ProductInfo { ProductID = "Outlook2019Retail", ProductName = "Outlook 2019" },
            new ProductInfo { ProductID = "Outlook2019Volume", ProductName = "Outlook 2019", ProductType = ProductType.Office2019 },
            new ProductInfo { ProductID = "OutlookRetail", ProductName = "Outlook 2016", ProductType = ProductType.Office2016 },
            new ProductInfo { ProductID = "OutlookVolume", ProductName = "Outlook 2016", IsODTSupport = false },
            new ProductInfo { ProductID = "PowerPoint2019Retail", ProductName = "PowerPoint 2019", Apps = ["OneDrive"] },
            new ProductInfo
            {
                ProductID = "PowerPoint2019Volume",
                ProductName = "PowerPoint 2019",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2019
            },
            new ProductInfo
            {
                ProductID = "PowerPointRetail",
                ProductName = "PowerPoint 2016",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "PowerPointVolume",
                ProductName = "PowerPoint 2016",
                Apps = ["OneDrive"],
                IsODTSupport = false
            },
            new ProductInfo { ProductID = "Publisher2019Retail", ProductName = "Publisher 2019", Apps = ["OneDrive"] },
            new ProductInfo
            {
                ProductID = "Publisher2019Volume",
                ProductName = "Publisher 2019",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2019
            },
            new ProductInfo
            {
                ProductID = "PublisherRetail",
                ProductName = "Publisher 2016",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "PublisherVolume",
                ProductName = "Publisher 2016",
                Apps = ["OneDrive"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "SkypeforBusiness2019Retail",
                ProductName = "Skype for Business 2019",
                Apps = ["OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "SkypeforBusiness2019Volume",
                ProductName = "Skype for Business 2019",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2019
            },
            new ProductInfo
            {
                ProductID = "SkypeforBusinessEntry2019Retail",
                ProductName = "Skype for Business Basic 2019",
                Apps = ["OneDrive"]
            },
            new ProductInfo
            {
                ProductID = "SkypeforBusinessEntryRetail",
                ProductName = "Skype for Business Basic 2016",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "SkypeforBusinessRetail",
                ProductName = "Skype for Business 2016",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo
            {
                ProductID = "SkypeforBusinessVolume",
                ProductName = "Skype for Business 2016",
                Apps = ["OneDrive"],
                IsODTSupport = false
            },
            new ProductInfo
            {
                ProductID = "SkypeServiceBypassRetail",
                ProductName = "Skype for Business 2016",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo { ProductID = "Word2019Retail", ProductName = "Word 2019", Apps = ["OneDrive"] },
            new ProductInfo
            {
                ProductID = "Word2019Volume",
                ProductName = "Word 2019",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2019
            },
            new ProductInfo
            {
                ProductID = "WordRetail",
                ProductName = "Word 2016",
                Apps = ["OneDrive"],
                ProductType = ProductType.Office2016
            },
            new ProductInfo { ProductID = "WordVolume", ProductName = "Word 2016", Apps = ["OneDrive"], IsODTSupport = false }
        ]);

        /// <summary>
        /// Returns the app names listed for a product, matched without regard to case. For example,
        /// "proplus2019volume" finds ProPlus2019Volume and returns its ten names, Access through
        /// Word. "VisioProRetail" returns just Groove and OneDrive. An unknown ID, or an entry that
        /// has no Apps such as LanguagePack or ProjectStdRetail, returns an empty array. Callers
        /// therefore cannot tell a missing product from an app-less one without GetProductInfo.
        /// </summary>
        public static string[] GetApps(string productID)
        {
            // String.Equals with a StringComparison returns false for a null argument, so a null
            // productID matches nothing instead of throwing. Every shown entry sets ProductID, so
            // the receiver of Equals is never null for these entries. Each call rescans the list
            // from the start, a linear search over the whole catalogue.
            var productInfo = Products.Find(p => p.ProductID.Equals(productID, StringComparison.OrdinalIgnoreCase));
            // Returns the stored array itself, so writing into the result changes that catalogue
            // entry for every later caller. The empty fallback covers both a missed lookup and an
            // entry whose Apps is null.
            return productInfo?.Apps != null ? productInfo.Apps : [];
        }

        /// <summary>
        /// Reports whether the matched entry's IsODTSupport flag is set. An unknown ID gives false,
        /// not the property's default of true, so with this method alone callers cannot tell "not
        /// in the catalogue" from "flagged unsupported." For example, MondoRetail gives true and
        /// MondoVolume gives false. ProjectStdXVolume gives true because it leaves the flag at its
        /// default.
        /// </summary>
        public static bool IsODTSupported(string productID)
        {
            // Uses the same first-match, case-insensitive search as GetApps, so all the lookups
            // agree on which entry an ID refers to.
            var productInfo = Products.Find(p => p.ProductID.Equals(productID, StringComparison.OrdinalIgnoreCase));
            // The null check short-circuits, so IsODTSupport is read only after a match is found.
            return productInfo != null && productInfo.IsODTSupport;
        }

        /// <summary>
        /// Maps an ID to its ProductType. For example, ProPlus2021Volume gives Office2021,
        /// ProPlus2019Volume gives Office2019, and ProPlus2019Retail gives Office2016. LanguagePack
        /// and ProofingTools both give LanguagePack. Access2019Retail sets no type and gives the
        /// enum's zero value. An ID that is not in the list gives Undefined.
        /// </summary>
        public static ProductType GetProductType(string productID)
        {
            // The search is repeated here rather than reusing GetProductInfo, but the predicate is
            // the same, so both resolve an ID to the same entry.
            var productInfo = Products.Find(p => p.ProductID.Equals(productID, StringComparison.OrdinalIgnoreCase));
            // Undefined is chosen explicitly only when nothing matches. A matched entry built
            // without a ProductType returns whatever value it was built with, so a caller that
            // tests for Undefined will not catch entries that left the type unset.
            return productInfo == null ? ProductType.Undefined : productInfo.ProductType;
        }

        /// <summary>
        /// Returns the whole matched entry, or null when no ID matches. This suits callers that
        /// need several properties at once without searching repeatedly. The object returned is the
        /// shared catalogue instance, not a copy, so changes made to it show up in every later
        /// lookup.
        /// </summary>
        public static ProductInfo? GetProductInfo(string productID)
        {
            // Matches case-insensitively and stops at the first hit, like the other three lookups,
            // so a given ID yields the same entry here as in GetApps, IsODTSupported and
            // GetProductType.
            return Products.Find(p => p.ProductID.Equals(productID, StringComparison.OrdinalIgnoreCase));
        }
    }
}
