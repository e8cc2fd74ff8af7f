using Microsoft.Win32;

namespace SnelMenu;

/// <summary>
/// Waar config.json staat. Draagbaar: naast het programma (een config.json in de map van de exe
/// zegt dat al). Anders onthoudt HKCU\Software\SnelMenu de modus (als getal) en de eigen map.
/// </summary>
internal static class ConfigStorage
{
    internal const string RegistryKey = @"Software\SnelMenu";

    /// <summary>De map van SnelMenu.exe.</summary>
    public static string ExeFolder => AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>De standaardmap in het gebruikersprofiel (AppData).</summary>
    public static string StandardFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SnelMenu");

    public static StorageMode Mode => Read().Mode;

    /// <summary>De map waar config.json nu staat.</summary>
    public static string ConfigFolder { get { var (mode, custom) = Read(); return FolderFor(mode, custom); } }

    public static string FolderFor(StorageMode mode, string? customFolder) => mode switch
    {
        StorageMode.Portable => ExeFolder,
        StorageMode.Custom when !string.IsNullOrWhiteSpace(customFolder) => customFolder!,
        _ => StandardFolder,
    };

    /// <summary>Zijn het dezelfde paden (volledig gemaakt, zonder slash aan het eind, hoofdletters gelijk)?</summary>
    public static bool SamePath(string a, string b) => string.Equals(
        Path.GetFullPath(a).TrimEnd('\\', '/'), Path.GetFullPath(b).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);

    /// <summary>Kan er in de map worden geschreven? Maakt er een klein tijdelijk bestand en verwijdert dat weer.</summary>
    public static bool CanWrite(string folder)
    {
        try
        {
            string probe = Path.Combine(folder, "snelmenu-" + Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(probe, "");
            File.Delete(probe);
            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// Verplaatst config.json naar de map van <paramref name="mode"/> en onthoudt de keuze. Een bestaand
    /// bestand daar wordt overschreven (de aanroeper vraagt dat eerst). Volgorde: kopiëren, modus onthouden,
    /// het oude bestand verwijderen; lukt iets niet, dan blijft alles zoals het was.
    /// Zonder huidig bestand (eerste start) komt het standaardmenu, dat dan in gebruik is, op de nieuwe plek.
    /// </summary>
    /// <returns>Null als het gelukt is, anders de foutmelding.</returns>
    public static string? Move(StorageMode mode, string? customFolder)
    {
        var (oldMode, oldCustom) = Read();
        string oldPath = AppConfig.ConfigPath;
        string folder = FolderFor(mode, customFolder);
        string newPath = Path.Combine(folder, "config.json");
        bool existed = File.Exists(newPath), written = false;
        try { Directory.CreateDirectory(folder); } catch { /* CanWrite meldt het */ }
        if (!CanWrite(folder)) return Loc.F("Er kan niet worden geschreven in de map:\n{0}", folder);
        try
        {
            File.WriteAllText(newPath, File.Exists(oldPath) ? File.ReadAllText(oldPath) : AppConfig.CreateDefault().ToJson());
            written = true;
            Remember(mode, customFolder);
            // Ook nodig voor de herkenning: een config.json naast de exe betekent draagbaar.
            if (File.Exists(oldPath)) File.Delete(oldPath);
            return null;
        }
        catch (Exception ex)
        {
            try
            {
                Remember(oldMode, oldCustom);
                if (written && !existed) File.Delete(newPath);
            }
            catch { /* zo veel mogelijk terugzetten */ }
            return ex.Message;
        }
    }

    /// <summary>Schrijft de modus (als getal) en, bij een eigen map, die map in het register.</summary>
    private static void Remember(StorageMode mode, string? customFolder)
    {
        using RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey);
        key.SetValue("StorageMode", (int)mode, RegistryValueKind.DWord);
        if (mode == StorageMode.Custom) key.SetValue("StorageFolder", customFolder!);
        else key.DeleteValue("StorageFolder", false);
    }

    private static (StorageMode Mode, string? Custom) Read()
    {
        if (File.Exists(Path.Combine(ExeFolder, "config.json"))) return (StorageMode.Portable, null);
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(RegistryKey);
            if (key?.GetValue("StorageMode") is int mode && (StorageMode)mode == StorageMode.Custom
                && key.GetValue("StorageFolder") is string folder && folder.Length > 0)
                return (StorageMode.Custom, folder);
        }
        catch { /* geen register: standaard */ }
        return (StorageMode.Standard, null);
    }
}
