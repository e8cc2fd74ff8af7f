using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SnelMenu;

/// <summary>
/// De configuratie: het bestand config.json met de onderdelen "settings" en "items".
/// </summary>
internal sealed class AppConfig
{
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
    };

    [JsonPropertyName("settings")]
    public AppSettings Settings { get; set; } = new();

    [JsonPropertyName("items")]
    public List<MenuItemConfig> Items { get; set; } = new();

    /// <summary>Het volledige pad van config.json, in de map die <see cref="ConfigStorage"/> kiest.</summary>
    public static string ConfigPath => Path.Combine(ConfigStorage.ConfigFolder, "config.json");

    /// <summary>
    /// Leest de configuratie. Zonder bestand: het standaardmenu. Kan het bestand niet worden
    /// gelezen, dan ook de standaard, met de fout in <paramref name="error"/>.
    /// </summary>
    public static AppConfig Load(out string? error)
    {
        error = null;
        string path = ConfigPath;
        if (!File.Exists(path)) return CreateDefault();
        try
        {
            return Parse(File.ReadAllText(path));
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException or InvalidDataException)
        {
            error = ex.Message;
            return CreateDefault();
        }
    }

    /// <summary>Zet de tekst van een instellingenbestand om; gooit bij een leeg of vreemd bestand.</summary>
    public static AppConfig Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            throw new InvalidDataException(Loc.T("Het bestand is leeg."));
        using var doc = JsonDocument.Parse(text, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        if (doc.RootElement.ValueKind != JsonValueKind.Object
            || !(doc.RootElement.TryGetProperty("items", out _) || doc.RootElement.TryGetProperty("settings", out _)))
            throw new InvalidDataException(Loc.T("Dit lijkt geen SnelMenu-instellingenbestand te zijn (er is geen onderdeel \"items\" of \"settings\" gevonden)."));
        var cfg = JsonSerializer.Deserialize<AppConfig>(text, Json) ?? new AppConfig();
        cfg.Settings ??= new AppSettings();
        cfg.Items ??= new List<MenuItemConfig>();
        return cfg;
    }

    public string ToJson() => JsonSerializer.Serialize(this, Json);

    public void Save()
    {
        string path = ConfigPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, ToJson());
    }

    /// <summary>Een losse kopie, zodat een venster kan wijzigen zonder het origineel te raken.</summary>
    public AppConfig Clone() => Parse(ToJson());

    /// <summary>Het menu bij de allereerste start.</summary>
    public static AppConfig CreateDefault() => new()
    {
        Items =
        {
            new() { Name = Loc.T("Kladblok"), Target = "notepad.exe" },
            new() { Name = Loc.T("Rekenmachine"), Target = "calc.exe" },
            new() { Name = Loc.T("Documenten"), Target = "%USERPROFILE%\\Documents" },
            new() { Type = ItemType.Separator },
            new()
            {
                Type = ItemType.Submenu, Name = Loc.T("Systeem"),
                Items =
                {
                    new() { Name = Loc.T("Taakbeheer"), Target = "taskmgr.exe" },
                    new() { Name = Loc.T("Apparaatbeheer"), Target = "devmgmt.msc" },
                    new() { Name = Loc.T("Opdrachtprompt (administrator)"), Target = "cmd.exe", RunAsAdministrator = true },
                },
            },
        },
    };
}

/// <summary>De programma-instellingen (onderdeel "settings").</summary>
internal sealed class AppSettings
{
    /// <summary>"nl", "en", of leeg voor de taal van Windows.</summary>
    public string? Language { get; set; }
    public bool StartWithWindows { get; set; }
    public bool RunAsAdministrator { get; set; }
    public bool ShowSplash { get; set; } = true;
    public bool LeftClickOpensMenu { get; set; } = true;
    /// <summary>Aantal items voordat het menu gaat scrollen; 0 = automatisch.</summary>
    public int MaxVisibleItems { get; set; }
    public bool ConfirmDelete { get; set; } = true;
    public bool CheckUpdatesOnStartup { get; set; } = true;
    public bool UpdateBeta { get; set; }
    public bool UpdateAlpha { get; set; }
    /// <summary>Leeg = Kladblok, "default" = het standaardprogramma voor .json, anders een programma.</summary>
    public string ConfigEditor { get; set; } = "";
}

/// <summary>Eén regel van het menu: een item, scheidingslijn of submenu.</summary>
internal sealed class MenuItemConfig
{
    public ItemType Type { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public string Target { get; set; } = "";
    public string Arguments { get; set; } = "";
    public string WorkingDirectory { get; set; } = "";
    public ProcessWindowStyle WindowStyle { get; set; } = ProcessWindowStyle.Normal;
    public bool RunAsAdministrator { get; set; }
    public bool Bold { get; set; }
    /// <summary>Leeg = het icoon van het doel; anders een .ico-pad of "bestand,index".</summary>
    public string Icon { get; set; } = "";
    /// <summary>De items van een submenu.</summary>
    public List<MenuItemConfig> Items { get; set; } = new();
}
