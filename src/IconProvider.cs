namespace SnelMenu;

/// <summary>
/// Doelen opzoeken en de iconen van menu-items maken: het ingestelde icoon (een .ico-pad, een
/// afbeelding of "bestand,index"), anders het eigen icoon van het doel. Iconen worden onthouden.
/// </summary>
internal static class IconProvider
{
    private static readonly Dictionary<string, Bitmap?> Cache = new(StringComparer.OrdinalIgnoreCase);

    private static readonly string[] ImageExtensions = [".png", ".bmp", ".jpg", ".jpeg", ".gif"];

    public static void ClearCache() => Cache.Clear();

    /// <summary>
    /// Het volledige pad van een doel, of null: vult %VARIABELEN% in en zoekt een kale naam
    /// (bijvoorbeeld notepad.exe) in de systeemmap en op het PATH.
    /// </summary>
    public static string? ResolveTarget(string? path)
    {
        string p = Environment.ExpandEnvironmentVariables((path ?? "").Trim().Trim('"'));
        if (p.Length == 0 || p.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return null;
        if (Path.IsPathRooted(p)) return Path.GetFullPath(p);
        if (p.Contains(Path.DirectorySeparatorChar) || p.Contains('\\') || p.Contains('/'))
        {
            string full = Path.GetFullPath(p);
            return File.Exists(full) || Directory.Exists(full) ? full : null;
        }
        var folders = new List<string> { Environment.SystemDirectory };
        folders.AddRange((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator));
        string[] names = Path.HasExtension(p) ? [p] : [p, p + ".exe"];
        foreach (string folder in folders.Where(f => f.Trim().Length > 0))
            foreach (string name in names)
            {
                string candidate = Path.Combine(folder.Trim().Trim('"'), name);
                if (File.Exists(candidate)) return candidate;
            }
        return null;
    }

    /// <summary>Het icoon van een menu-item in de grootte van het menu, of null als er geen is.</summary>
    public static Bitmap? GetMenuImage(MenuItemConfig item)
    {
        string key = item.Icon.Trim().Length > 0 ? "icon:" + item.Icon.Trim() : "target:" + item.Target.Trim();
        if (Cache.TryGetValue(key, out Bitmap? cached)) return cached;
        Bitmap? image = null;
        try
        {
            image = item.Icon.Trim().Length > 0 ? FromSpec(item.Icon.Trim()) : FromTarget(item.Target);
        }
        catch { /* geen icoon: het item blijft zonder afbeelding */ }
        Cache[key] = image;
        return image;
    }

    /// <summary>Een icoon uit de instelling van een item: .ico, afbeelding, of "bestand,index".</summary>
    public static Bitmap? FromSpec(string spec)
    {
        Size size = SystemInformation.SmallIconSize;
        int index = 0;
        int comma = spec.LastIndexOf(',');
        if (comma > 0 && int.TryParse(spec[(comma + 1)..].Trim(), out int parsed))
        {
            index = parsed;
            spec = spec[..comma];
        }
        string? file = ResolveTarget(spec);
        if (file == null || !File.Exists(file)) return null;
        string ext = Path.GetExtension(file).ToLowerInvariant();
        if (ext == ".ico")
        {
            using var icon = new Icon(file, size);
            return icon.ToBitmap();
        }
        if (ImageExtensions.Contains(ext))
        {
            using var original = Image.FromFile(file);
            return new Bitmap(original, size);
        }
        return Extract(file, index);
    }

    private static Bitmap? FromTarget(string target)
    {
        string? file = ResolveTarget(target);
        if (file == null || !File.Exists(file)) return null;
        using var icon = Icon.ExtractAssociatedIcon(file);
        return icon == null ? null : new Bitmap(icon.ToBitmap(), SystemInformation.SmallIconSize);
    }

    /// <summary>Icoon nummer <paramref name="index"/> uit een .exe of .dll, klein formaat.</summary>
    private static Bitmap? Extract(string file, int index)
    {
        var small = new IntPtr[1];
        var large = new IntPtr[1];
        if (NativeMethods.ExtractIconEx(file, index, large, small, 1) == 0) return null;
        try
        {
            IntPtr handle = small[0] != IntPtr.Zero ? small[0] : large[0];
            if (handle == IntPtr.Zero) return null;
            using var icon = Icon.FromHandle(handle);
            return new Bitmap(icon.ToBitmap(), SystemInformation.SmallIconSize);
        }
        finally
        {
            foreach (IntPtr h in small.Concat(large))
                if (h != IntPtr.Zero) NativeMethods.DestroyIcon(h);
        }
    }
}
