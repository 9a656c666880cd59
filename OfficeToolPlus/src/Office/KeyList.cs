/*
 * Maps a product ID string to a stored key string. Each key is a public static read-only property
 * whose name is the product ID. GetKey finds a property by its name through reflection, ignoring
 * case. Adding a property is enough to make a new ID resolvable, with no separate table to update.
 */
using System;

namespace OfficeToolPlus.Office
{
    internal static class KeyList
    {
        /// <summary>
        /// Returns the key for productID, or an empty string when no property name matches.
        /// Matching uses ordinal rules and ignores case, so "proplusretail" and "PROPLUSRETAIL"
        /// both resolve to the ProPlusRetail value. A null productID compares unequal to every name
        /// and falls through to the empty result. Callers must treat an empty return as "unknown
        /// ID", not as a usable key.
        /// </summary>
        public static string GetKey(string productID)
        {
            // The class is static, so the public properties reflection returns here are the static
            // key properties below. Only public properties with a getter are visible to this
            // lookup.
            var type = typeof(KeyList);
            // Linear scan over every property on each call; with about ninety entries this is
            // cheap, but nothing is cached between calls. The order of the declarations below does
            // not affect which entry matches, since each name differs from the others even
            // ignoring case.
            foreach (var property in type.GetProperties())
                if (property.Name.Equals(productID, StringComparison.OrdinalIgnoreCase))
                {
                    // The second lookup uses the exact-case name taken from the match, so it finds
                    // the same property. For a static property the target argument to GetValue is
                    // ignored, so passing an empty string instead of an instance still reads the
                    // static value.
                    return type.GetProperty(property.Name)!.GetValue(string.Empty)!.ToString()!;
                }
            // Reached when no property name equals productID, including for empty or null input.
            return string.Empty;
        }

        /// <summary>
        /// Every entry follows one pattern: a get-only static string initialized once. The property
        /// name is the lookup key, so renaming a property changes which productID returns it.
        /// </summary>
        public static string Access2019Retail { get; } = "NR2B6-YBFTG-JFMKK-FGDKF-GX2DJ";

        public static string Access2019Volume { get; } = "9N9PT-27V4Y-VJ2PD-YXFMF-YTFQT";

        public static string AccessRetail { get; } = "HFVHN-X2X8D-67VCH-HF69K-P379P";

        public static string AccessRuntime2019Retail { get; } = "JQ36N-4J2GD-M7WP7-WV2DQ-G84QR";

        public static string AccessRuntimeRetail { get; } = "TTB3B-NT2JQ-YBBFK-76BX4-JHV3V";

        public static string AccessVolume { get; } = "GNH9Y-D2J4T-FJHGG-QRVH7-QPFDW";

        public static string Excel2019Retail { get; } = "R9Q2B-N7FCB-66HFM-6WJ6T-TJHHK";

        public static string Excel2019Volume { get; } = "TMJWT-YYNMB-3BKTF-644FC-RVXBD";

        public static string ExcelRetail { get; } = "YY6CN-WVPG8-T72BH-QB6QH-RGDRJ";

        public static string ExcelVolume { get; } = "9C2PK-NWTVB-JMPW8-BFT28-7FTBF";

        public static string HomeBusiness2019Retail { get; } = "3F4GT-DN2RR-B89CP-8KVPC-J46MR";

        public static string HomeBusinessPipcRetail { get; } = "NMRD9-JVD2M-7MDJG-3DBC4-GXWPX";

        public static string HomeBusinessRetail { get; } = "NKVRG-XP9FX-FKFRD-2HXY2-D6928";

        public static string HomeStudent2019Retail { get; } = "NTMYR-DM4C3-MHK32-7QBRC-RVXB8";

        public static string HomeStudentRetail { get; } = "RGNMP-V32H3-QBWXM-BF7XR-DJ3QD";

        public static string HomeStudentVNextRetail { get; } = "T2NP2-GM3V4-VYBYW-HT963-B99M9";

        /// <summary>
        /// Names without a year or version number are separate entries from their numbered
        /// counterparts. For example, ProPlusRetail and ProPlus2019Retail are distinct IDs with
        /// distinct values, and neither falls back to the other.
        /// </summary>
        public static string MondoRetail { get; } = "2N6B3-BXW6B-W2XBT-VVQ64-7H7DH";

        public static string MondoVolume { get; } = "HFTND-W9MK4-8B7MJ-B6C4G-XQBR2";

        /// <summary>
        /// Entries prefixed O365 have only Retail forms here. A request for a Volume form of these
        /// names finds no property and returns an empty string.
        /// </summary>
        public static string O365BusinessRetail { get; } = "NCHRJ-3VPGW-X73DM-6B36K-3RQ6B";

        public static string O365EduCloudRetail { get; } = "8843N-BCXXD-Q84H8-R4Q37-T3CPT";

        public static string O365HomePremRetail { get; } = "9FNY8-PWWTY-8RY4F-GJMTV-KHGM9";

        public static string O365ProPlusRetail { get; } = "DRNV7-VGMM2-B3G9T-4BF84-VMFTK";

        public static string O365SmallBusPremRetail { get; } = "3FBRX-NFP7C-6JWVK-F2YGK-H499R";

        public static string OneNoteFreeRetail { get; } = "XN9Q3-RDV2X-Y4BRC-Q8MP2-7CFGB";

        public static string OneNoteRetail { get; } = "NX3MW-3T26X-HJDRX-R39KV-94THG";

        public static string OneNoteVolume { get; } = "DR92N-9HTF2-97XKM-XW2WJ-XW3J6";

        public static string Outlook2019Retail { get; } = "Q2KN3-2QH4F-CXJM6-KVF7Y-F9DX8";

        public static string Outlook2019Volume { get; } = "7HD7K-N4PVK-BHBCQ-YWQRW-XW4VK";

        public static string OutlookRetail { get; } = "DR7HN-K76WM-TQC9V-34PRK-BKMX7";

        public static string OutlookVolume { get; } = "R69KK-NTPKF-7M3Q4-QYBHW-6MT9B";

        public static string Personal2019Retail { get; } = "VQFTQ-GNRXK-HCVHQ-DWJDJ-JFJHV";

        public static string PersonalPipcRetail { get; } = "RV7NR-XV7HY-VM488-H6JCC-J4287";

        public static string PersonalRetail { get; } = "CJKFJ-WNWBK-29CW7-P9786-C9X7Y";

        public static string PowerPoint2019Retail { get; } = "7FJ6Q-QNFB8-BGXGQ-FFWMV-9BWH2";

        public static string PowerPoint2019Volume { get; } = "RRNCX-C64HY-W2MM7-MCH9G-TJHMQ";

        public static string PowerPointRetail { get; } = "23GNX-8FTCJ-THJBB-DVGMH-BDW7J";

        public static string PowerPointVolume { get; } = "J7MQP-HNJ4Y-WJ7YM-PFYGF-BY6C6";

        public static string Professional2019Retail { get; } = "7PND3-J7G8B-9M7V3-8VXHR-QGQYY";

        public static string ProfessionalPipcRetail { get; } = "Q6NGD-M6J3Y-29HGJ-3RB6Y-G29KC";

        public static string ProfessionalRetail { get; } = "J2VPX-NMM9V-TPYKJ-P7VT2-3YJDQ";

        /// <summary>
        /// Some product families have Retail and Volume entries for several numbered and unnumbered
        /// forms, plus X-suffixed Volume forms. Each one must be requested by its full exact name,
        /// ignoring case only.
        /// </summary>
        public static string ProjectPro2019Retail { get; } = "GP2G7-N7P9M-MGVJB-PK9GM-B4JJJ";

        public static string ProjectPro2019Volume { get; } = "B4NPR-3FKK7-T2MBV-FRQ4W-PKD2B";

        public static string ProjectPro2021Volume { get; } = "WDNBY-PCYFY-9WP6G-BXVXM-92HDV";

        public static string ProjectProRetail { get; } = "GJN26-8DV6F-76VJT-PMF6Y-92FK9";

        public static string ProjectProVolume { get; } = "YG9NW-3K39V-2T3HJ-93F3Q-G83KT";

        public static string ProjectProXVolume { get; } = "WGT24-HCNMF-FQ7XH-6M8K7-DRTW9";

        public static string ProjectStd2019Retail { get; } = "RMCNH-6MH3J-VD843-Y4THK-RM7PJ";

        public static string ProjectStd2019Volume { get; } = "C4F7P-NCP8C-6CQPT-MQHV9-JXD2M";

        public static string ProjectStdRetail { get; } = "CXTPN-YWF37-D3TPH-6DHJH-6XX33";

        public static string ProjectStdVolume { get; } = "GNFHQ-F6YQM-KQDGJ-327XX-KQBVC";

        public static string ProjectStdXVolume { get; } = "D8NRQ-JTYM3-7J2DX-646CT-6836M";

        /// <summary>
        /// Only the family-level names in GetKey's list are resolvable. A shorter name such as
        /// "ProPlus" matches nothing and yields an empty string.
        /// </summary>
        public static string ProPlus2019Retail { get; } = "Y64MN-DK448-Q3VK7-YBTP3-8MBCX";

        public static string ProPlus2019Volume { get; } = "NMMKJ-6RK4F-KMJVX-8D9MJ-6MWKP";

        public static string ProPlus2021Volume { get; } = "HFPBN-RYGG8-HQWCW-26CH6-PDPVF";

        public static string ProPlusRetail { get; } = "CYC3N-BHX8G-QJVJV-H2WWP-BTDRB";

        public static string ProPlusVolume { get; } = "XQNVK-8JYDB-WJ9W3-YJ8YR-WFG99";

        public static string Publisher2019Retail { get; } = "JPGNM-X3K7H-KHGQC-JHWDD-CBBC2";

        public static string Publisher2019Volume { get; } = "G2KWX-3NW6P-PY93R-JXK2T-C9Y9V";

        public static string PublisherRetail { get; } = "9RN37-FCBGH-T36YR-TTJF6-GMVFC";

        public static string PublisherVolume { get; } = "F47MM-N3XJP-TQXJ9-BP99D-8K837";

        /// <summary>
        /// The Skype names spell "for" in lowercase inside the identifier. Because matching ignores
        /// case, "SkypeForBusinessRetail" still resolves to this family's entries.
        /// </summary>
        public static string SkypeforBusiness2019Retail { get; } = "38N83-G89F7-8F67C-TH2KM-G3C7Y";

        public static string SkypeforBusiness2019Volume { get; } = "NCJ33-JHBBY-HTK98-MYCV8-HMKHJ";

        public static string SkypeforBusinessEntry2019Retail { get; } = "CGRNC-VC826-JJJX8-Y7MHW-6MWMK";

        public static string SkypeforBusinessEntryRetail { get; } = "JXN88-22KXV-YR73M-JCT8M-HT9YM";

        public static string SkypeforBusinessRetail { get; } = "DNCD4-JDKR3-WQQCY-47GYX-JXCV3";

        public static string SkypeforBusinessVolume { get; } = "869NQ-FJ69K-466HW-QYCP2-DDBV6";

        public static string SkypeServiceBypassRetail { get; } = "69R22-7NYPW-PCXGG-Q6KBJ-K2DJB";

        public static string Standard2019Retail { get; } = "MKFY8-QNW8D-YKV28-H2CJD-Y4JMV";

        public static string Standard2019Volume { get; } = "6NWWJ-YQWMR-QKGCB-6TMB3-9D9HK";

        public static string StandardRetail { get; } = "PCCXN-7MKB3-F986V-V6HV4-CR4MR";

        public static string StandardVolume { get; } = "JNRGM-WHDWX-FJJG3-K47QV-DRTFM";

        /// <summary>
        /// The Visio entries mirror the Project layout: numbered and unnumbered Retail and Volume
        /// forms plus an X-suffixed Volume form, each a separate lookup name.
        /// </summary>
        public static string VisioPro2019Retail { get; } = "GFNR9-GJ3T6-2GHCR-QF6CT-684YW";

        public static string VisioPro2019Volume { get; } = "9BGNQ-K37YR-RQHF2-38RQ3-7VCBB";

        public static string VisioPro2021Volume { get; } = "2XYX7-NXXBK-9CK7W-K2TKW-JFJ7G";

        public static string VisioProRetail { get; } = "BB6YN-3W2C6-R82H2-PTBMF-F6YYT";

        public static string VisioProVolume { get; } = "PD3PC-RHNGV-FXJ29-8JK7D-RJRJK";

        public static string VisioProXVolume { get; } = "69WXN-MBYV6-22PQG-3WGHK-RM6XC";

        public static string VisioStd2019Retail { get; } = "79NH8-K7F3C-YBF8P-3WMYC-V8TWH";

        public static string VisioStd2019Volume { get; } = "7TQNQ-K3YQQ-3PFH7-CCPPM-X4VQ2";

        public static string VisioStdRetail { get; } = "NJFDP-X46PK-M7DBR-VMHW6-MKMYV";

        public static string VisioStdVolume { get; } = "7WHWN-4T7MP-G96JF-G33KR-W8GF4";

        public static string VisioStdXVolume { get; } = "NY48V-PPYYH-3F4PX-XJRKJ-W4423";

        /// <summary>
        /// New entries can be added anywhere in the class. The name must be unique even ignoring
        /// case. If two names differed only by case, GetKey would return whichever one reflection
        /// lists first.
        /// </summary>
        public static string Word2019Retail { get; } = "6NR9R-48TXM-KDFFX-RHHYT-PDPCD";

        public static string Word2019Volume { get; } = "PBX3G-NWMT6-Q7XBW-PYJGG-WXD33";

        public static string WordRetail { get; } = "YVD87-NXWK4-8PYQP-GT8KT-YG92Y";

        /// <summary>
        /// Last entry. GetKey has no list to keep in sync, so removing a property here makes its ID
        /// return an empty string.
        /// </summary>
        public static string WordVolume { get; } = "WXY84-JN2Q9-RBCCQ-3Q3J3-3PFJ6";
    }
}
