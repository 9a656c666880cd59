/*
 * Plain data holder for one preference, with string fields and a RegistryValueKind giving the
 * stored value's registry type.
 */
using Microsoft.Win32;

namespace OfficeToolPlus.Office.Data
{
    public class PreferenceData
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        
        public RegistryValueKind RegistryType { get; set; }
        
        public string App { get; set; }
        
        public string ID { get; set; }
    }
}
