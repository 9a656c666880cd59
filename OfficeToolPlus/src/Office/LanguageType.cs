namespace OfficeToolPlus.Office
{
    /// <summary>
    /// Full languages cover the whole interface; partial ones translate only part of it.
    /// </summary>
    public enum LanguageType
    {
        Full,

        Partial
    }
}
