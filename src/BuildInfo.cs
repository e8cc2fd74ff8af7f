namespace SnelMenu;

/// <summary>Versie van dit programma, zoals het buildbestand die zet.</summary>
internal static class BuildInfo
{
    private static readonly Version AssemblyVersion = typeof(BuildInfo).Assembly.GetName().Version ?? new Version(0, 0);

    /// <summary>Volledige versie, bijvoorbeeld 3.3.0; ook het versie-token in de user-agent.</summary>
    public static string Version => AssemblyVersion.ToString(3);

    /// <summary>Versie voor de gebruiker: zonder ".0" aan het eind, bijvoorbeeld 3.3 of 3.3.1.</summary>
    public static string VersionDisplay => AssemblyVersion.Build > 0 ? Version : AssemblyVersion.ToString(2);
}

/// <summary>Een uitgelezen antwoord van de update-website.</summary>
internal sealed record UpdateReply(ReplyKind Kind, string Icon, string Message, string? Url);

/// <summary>Een fout bij de update-check, met een melding die voor de gebruiker bedoeld is.</summary>
internal sealed class UpdateException(string message) : Exception(message);
