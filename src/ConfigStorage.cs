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
