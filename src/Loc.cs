using System.Globalization;

namespace SnelMenu;

/// <summary>
/// Vertaling: de Nederlandse tekst in de code is de bron; de Engelse tekst komt uit de
/// tabellen in En_*.cs.
/// </summary>
internal static class Loc
{
    private static readonly Dictionary<string, string> English = BuildEnglish();

    /// <summary>De gekozen taal: "nl" of "en".</summary>
    public static string Language { get; private set; } = "nl";

    public static bool IsEnglish => Language == "en";

    public static bool IsValid(string? language) => Normalize(language) is "nl" or "en";

    /// <summary>
    /// Kiest de taal: een geldige waarde uit de config, anders een geldige --lang=, anders de
    /// taal van Windows (Nederlands geeft nl, al het andere en).
    /// </summary>
    public static void Init(string? configLanguage, string? argumentLanguage)
    {
        if (IsValid(configLanguage)) Language = Normalize(configLanguage)!;
        else if (IsValid(argumentLanguage)) Language = Normalize(argumentLanguage)!;
        else Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "nl" ? "nl" : "en";
    }

    /// <summary>Vertaalt een Nederlandse tekst; zonder Engelse tegenhanger blijft hij zoals hij is.</summary>
    public static string T(string dutch) =>
        IsEnglish && English.TryGetValue(dutch, out string? en) ? en : dutch;

    /// <summary>Vertaalt en vult dan de {0}, {1}, ... in.</summary>
    public static string F(string dutch, params object?[] args) => string.Format(T(dutch), args);

    private static string? Normalize(string? language) => language?.Trim().ToLowerInvariant();

    private static Dictionary<string, string> BuildEnglish()
    {
        var map = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var (nl, en) in En_Core.Pairs.Concat(En_Dialogs.Pairs).Concat(En_Menu.Pairs).Concat(En_Settings.Pairs))
            map[nl] = en;
        return map;
    }
}
