/*
 * Keeps a fixed table of deployable languages and looks entries up by ID. The static initialiser
 * builds the table once, turning each (ID, LCID, Type) tuple into a LanguageData, and lists every
 * Full entry before the Partial ones. GetInfoByID is the public lookup. It either searches for the
 * ID as given or, for a Match* ID, searches first for the culture Windows was installed in and
 * then for the fallback. Both paths go through the private Find.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OfficeToolPlus.Office
{
    /// <summary>
    /// The languages Office can be deployed in, with their LCIDs.
    /// </summary>
    public static class LanguagesList
    {
        /// <summary>
        /// Each tuple maps field for field, so ("ca-es-valencia", 2051, Partial) becomes a
        /// LanguageData with that ID, LCID 2051 and Type Partial. The result is a List, and its
        /// order is the order in which Find scans.
        /// </summary>
        public static List<LanguageData> Languages { get; } = new (string ID, int LCID, LanguageType Type)[]
        {
            ("ar-sa", 1025, LanguageType.Full), ("bg-bg", 1026, LanguageType.Full), ("zh-cn", 2052, LanguageType.Full),
            ("zh-tw", 1028, LanguageType.Full), ("hr-hr", 1050, LanguageType.Full), ("cs-cz", 1029, LanguageType.Full),
            ("da-dk", 1030, LanguageType.Full), ("nl-nl", 1043, LanguageType.Full), ("en-us", 1033, LanguageType.Full),
            ("en-gb", 2057, LanguageType.Full), ("et-ee", 1061, LanguageType.Full), ("fi-fi", 1035, LanguageType.Full),
            ("fr-fr", 1036, LanguageType.Full), ("fr-ca", 3084, LanguageType.Full), ("de-de", 1031, LanguageType.Full),
            ("el-gr", 1032, LanguageType.Full), ("he-il", 1037, LanguageType.Full), ("hi-in", 1081, LanguageType.Full),
            ("hu-hu", 1038, LanguageType.Full), ("id-id", 1057, LanguageType.Full), ("it-it", 1040, LanguageType.Full),
            ("ja-jp", 1041, LanguageType.Full), ("kk-kz", 1087, LanguageType.Full), ("ko-kr", 1042, LanguageType.Full),
            ("lv-lv", 1062, LanguageType.Full), ("lt-lt", 1063, LanguageType.Full), ("ms-my", 1086, LanguageType.Full),
            ("nb-no", 1044, LanguageType.Full), ("pl-pl", 1045, LanguageType.Full), ("pt-br", 1046, LanguageType.Full),
            ("pt-pt", 2070, LanguageType.Full), ("ro-ro", 1048, LanguageType.Full), ("ru-ru", 1049, LanguageType.Full),
            ("sr-latn-rs", 9242, LanguageType.Full), ("sk-sk", 1051, LanguageType.Full), ("sl-si", 1060, LanguageType.Full),
            ("es-es", 3082, LanguageType.Full), ("es-mx", 2058, LanguageType.Full), ("sv-se", 1053, LanguageType.Full),
            ("th-th", 1054, LanguageType.Full), ("tr-tr", 1055, LanguageType.Full), ("uk-ua", 1058, LanguageType.Full),
            ("vi-vn", 1066, LanguageType.Full),
            ("af-za", 1078, LanguageType.Partial), ("sq-al", 1052, LanguageType.Partial), ("hy-am", 1067, LanguageType.Partial),
            ("as-in", 1101, LanguageType.Partial), ("az-latn-az", 1068, LanguageType.Partial), ("bn-bd", 2117, LanguageType.Partial),
            ("bn-in", 1093, LanguageType.Partial), ("eu-es", 1069, LanguageType.Partial), ("bs-latn-ba", 5146, LanguageType.Partial),
            ("ca-es", 1027, LanguageType.Partial), ("ca-es-valencia", 2051, LanguageType.Partial), ("gl-es", 1110, LanguageType.Partial),
            ("ka-ge", 1079, LanguageType.Partial), ("gu-in", 1095, LanguageType.Partial), ("is-is", 1039, LanguageType.Partial),
            ("ga-ie", 2108, LanguageType.Partial), ("kn-in", 1099, LanguageType.Partial), ("sw-ke", 1089, LanguageType.Partial),
            ("kok-in", 1111, LanguageType.Partial), ("ky-kg", 1088, LanguageType.Partial), ("lb-lu", 1134, LanguageType.Partial),
            ("mk-mk", 1071, LanguageType.Partial), ("ml-in", 1100, LanguageType.Partial), ("mt-mt", 1082, LanguageType.Partial),
            ("mi-nz", 1153, LanguageType.Partial), ("mr-in", 1102, LanguageType.Partial), ("ne-np", 1121, LanguageType.Partial),
            ("nn-no", 2068, LanguageType.Partial), ("or-in", 1096, LanguageType.Partial), ("fa-ir", 1065, LanguageType.Partial),
            ("pa-in", 1094, LanguageType.Partial), ("sr-cyrl-ba", 7194, LanguageType.Partial), ("sr-cyrl-rs", 10266, LanguageType.Partial),
            ("si-lk", 1115, LanguageType.Partial), ("ta-in", 1097, LanguageType.Partial), ("tt-ru", 1092, LanguageType.Partial),
            ("te-in", 1098, LanguageType.Partial), ("ur-pk", 1056, LanguageType.Partial), ("uz-latn-uz", 1091, LanguageType.Partial),
            ("cy-gb", 1106, LanguageType.Partial)
        }.Select(l => new LanguageData { ID = l.ID, LCID = l.LCID, Type = l.Type }).ToList();

        /// <summary>
        /// The language with this ID, ignoring case, or null when Office has no such language. A
        /// Match* ID (MatchOS, MatchInstalled, MatchPreviousMSI) stands for the language Windows
        /// was installed in, or for the fallback when Office has not that one.
        /// </summary>
        public static LanguageData? GetInfoByID(string id, string fallback)
        {
            // Any ID that begins with "Match", in any case, takes this branch, so "matchos" or
            // "MatchAnything" act like the three names above. A null id throws
            // NullReferenceException here.
            if (id.StartsWith("Match", StringComparison.OrdinalIgnoreCase))
                return Find(CultureInfo.InstalledUICulture.Name) ?? Find(fallback);
            // "EN-US" finds the en-us entry, while "en", or any ID not spelled as in the table
            // apart from case, gives null; no culture or fallback step applies here.
            return Find(id);
        }

        private static LanguageData? Find(string id)
        {
            // List.Find returns the first entry that matches, or null. Because Equals is called on
            // the entry's ID, a null id or a null fallback matches nothing and gives null instead
            // of throwing.
            return Languages.Find(l => l.ID.Equals(id, StringComparison.OrdinalIgnoreCase));
        }
    }
}
