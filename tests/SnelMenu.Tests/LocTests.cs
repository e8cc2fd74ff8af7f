/*
 * The first language given to Init, from the config, wins over the second when it is valid. The
 * invalid "xx" falls back to "NL ", which is trimmed and lower-cased to nl, and there T returns
 * the Dutch key unchanged.
 */
namespace SnelMenu.Tests;

public class LocTests
{
    [Fact]
    public void ConfigLanguageWinsOverArgumentAndEnglishComesFromTheTables()
    {
        Loc.Init("en", "nl");
        Assert.True(Loc.IsEnglish);
        Assert.Equal("Exit", Loc.T("Afsluiten"));
        Assert.Equal("Selected: x", Loc.F("Gekozen: {0}", "x"));
        Loc.Init("xx", "NL ");
        Assert.Equal("nl", Loc.Language);
        Assert.Equal("Afsluiten", Loc.T("Afsluiten"));
        Assert.False(Loc.IsValid("de"));
    }
}
