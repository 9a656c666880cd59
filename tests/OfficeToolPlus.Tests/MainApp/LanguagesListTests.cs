/*
 * Checks language lookup by ID, including the special IDs that resolve to the OS language, and the
 * null result for an unknown ID.
 */
using System.Globalization;
using OfficeToolPlus.Office;

namespace OfficeToolPlus.Tests.MainApp;

public class LanguagesListTests
{
    [Fact]
    public void AKnownIdGivesItsLcidIgnoringCase()
    {
        var language = LanguagesList.GetInfoByID("FR-fr", "en-us")!;

        Assert.Equal("fr-fr", language.ID);
        Assert.Equal(1036, language.LCID);
        Assert.Equal(LanguageType.Full, language.Type);
    }

    [Fact]
    public void AMatchIdGivesTheOsLanguageOrTheFallback()
    {
        // The OS culture is looked up with an unknown fallback, so this is null when the list
        // lacks that culture. In that case both special IDs should give their fallback.
        var osLanguage = LanguagesList.GetInfoByID(CultureInfo.InstalledUICulture.Name, "xx-xx");

        Assert.Equal(osLanguage?.ID ?? "de-de", LanguagesList.GetInfoByID("MatchOS", "de-de")!.ID);
        Assert.Equal(osLanguage?.ID ?? "ja-jp", LanguagesList.GetInfoByID("MatchInstalled", "ja-jp")!.ID);
    }

    [Fact]
    public void AnUnknownIdGivesNull()
    {
        Assert.Null(LanguagesList.GetInfoByID("x-none", "en-us"));
    }
}
