using System.Globalization;
using OfficeToolPlus.Office;

namespace OfficeToolPlus.Tests.MainApp;

public class LanguagesListTests
{
    [Fact]
    public void AKnownIdGivesItsLcidIgnoringCase()
    {
        var language = LanguagesList.GetInfByID("FR-fr", "en-us")!;

        Assert.Equal("fr-fr", language.ID);
        Assert.Equal(1036, language.Num);
        Assert.Equal(LanguageType.Full, language.Type);
    }

    [Fact]
    public void AMatchIdGivesTheOsLanguageOrTheFallback()
    {
        var osLanguage = LanguagesList.GetInfByID(CultureInfo.InstalledUICulture.Name, "xx-xx");

        Assert.Equal(osLanguage?.ID ?? "de-de", LanguagesList.GetInfByID("MatchOS", "de-de")!.ID);
        Assert.Equal(osLanguage?.ID ?? "ja-jp", LanguagesList.GetInfByID("MatchInstalled", "ja-jp")!.ID);
    }

    [Fact]
    public void AnUnknownIdGivesNull()
    {
        Assert.Null(LanguagesList.GetInfByID("x-none", "en-us"));
    }
}
