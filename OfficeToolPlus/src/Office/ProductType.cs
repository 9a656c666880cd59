namespace OfficeToolPlus.Office
{
    /// <summary>
    /// Product generation of a catalogue entry. Undefined is not the first member, so an entry
    /// that sets no type reads as the first one.
    /// </summary>
    public enum ProductType
    {
        Office2016,

        Office2019,

        Office2021,

        Office365,

        LanguagePack,

        Undefined
    }
}
