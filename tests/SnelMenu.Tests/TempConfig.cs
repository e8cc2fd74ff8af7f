using Microsoft.Win32;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SnelMenu.Tests;

/// <summary>
/// Zet de configmap van SnelMenu (via XDG_CONFIG_HOME) op een lege tijdelijke map, in de standaard
/// opslaglocatie: de opslagwaarden in het register gaan zolang weg en komen daarna terug.
/// </summary>
internal sealed class TempConfig : IDisposable
{
    private readonly string? _old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly SavedRegistryValues _storage = new(ConfigStorage.RegistryKey, "StorageMode", "StorageFolder");
    public string Root { get; } = Path.Combine(Path.GetTempPath(), "snelmenu-test-" + Guid.NewGuid().ToString("N"));

    public TempConfig()
    {
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _old);
        _storage.Dispose();
        try { Directory.Delete(Root, true); } catch { }
    }
}

/// <summary>Haalt waarden onder een HKCU-sleutel weg en zet bij Dispose terug wat er stond.</summary>
internal sealed class SavedRegistryValues : IDisposable
{
    private readonly string _key;
    private readonly bool _keyExisted;
    private readonly List<(string Name, object? Value, RegistryValueKind Kind)> _saved = [];

    public SavedRegistryValues(string key, params string[] names)
    {
        _key = key;
        using RegistryKey? k = Registry.CurrentUser.OpenSubKey(key, true);
        _keyExisted = k != null;
        foreach (string name in names)
        {
            object? value = k?.GetValue(name);
            _saved.Add((name, value, value == null ? RegistryValueKind.Unknown : k!.GetValueKind(name)));
            k?.DeleteValue(name, false);
        }
    }

    public void Dispose()
    {
        if (!_keyExisted)
        {
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
            return;
        }
        using RegistryKey k = Registry.CurrentUser.CreateSubKey(_key);
        foreach (var (name, value, kind) in _saved)
            if (value == null) k.DeleteValue(name, false);
            else k.SetValue(name, value, kind);
    }
}
