namespace SnelMenu;

/// <summary>
/// Doelen opzoeken en de iconen van menu-items maken: het ingestelde icoon (een .ico-pad, een
/// afbeelding, "bestand,index" of een ingebouwd icoon "builtin:naam"), anders het eigen icoon
/// van het doel. Iconen worden onthouden.
/// </summary>
internal static class IconProvider
{
    private static readonly Dictionary<string, Bitmap?> Cache = new(StringComparer.OrdinalIgnoreCase);

    private static readonly string[] ImageExtensions = [".png", ".bmp", ".jpg", ".jpeg", ".gif"];

    /// <summary>Voorvoegsel van een ingebouwd icoon in de instelling; geen bestandspad begint zo.</summary>
    public const string BuiltInPrefix = "builtin:";

    private static FontFamily? _glyphFont;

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

    /// <summary>De instelling voor het ingebouwde icoon met deze naam.</summary>
    public static string BuiltInSpec(string name) => BuiltInPrefix + name;

    /// <summary>De naam van het ingebouwde icoon in deze instelling, of null als het er geen is.</summary>
    public static string? BuiltInName(string? spec) =>
        spec != null && spec.Trim().StartsWith(BuiltInPrefix, StringComparison.OrdinalIgnoreCase)
            ? spec.Trim()[BuiltInPrefix.Length..].Trim()
            : null;

    /// <summary>
    /// Tekent een ingebouwd icoon van <paramref name="px"/> bij <paramref name="px"/> pixels met
    /// "Segoe Fluent Icons", anders "Segoe MDL2 Assets", anders het standaardlettertype (dat
    /// tekent dan het vervangteken). Een onbekende naam geeft een leeg, doorzichtig plaatje.
    /// </summary>
    public static Bitmap BuiltIn(string name, int px)
    {
        var bitmap = new Bitmap(px, px);
        if (!IconGlyphs.Table.TryGetValue(name, out char glyph)) return bitmap;
        _glyphFont ??= FontFamily.Families.FirstOrDefault(f => f.Name == "Segoe Fluent Icons")
                       ?? FontFamily.Families.FirstOrDefault(f => f.Name == "Segoe MDL2 Assets")
                       ?? FontFamily.GenericSansSerif;
        using var g = Graphics.FromImage(bitmap);
        using var font = new Font(_glyphFont, px * 0.8f, GraphicsUnit.Pixel);
        using var brush = new SolidBrush(SystemColors.MenuText);
        using var center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        g.DrawString(glyph.ToString(), font, brush, new RectangleF(0, 0, px, px), center);
        return bitmap;
    }

    /// <summary>Een icoon uit de instelling van een item: .ico, afbeelding, "bestand,index" of ingebouwd.</summary>
    public static Bitmap? FromSpec(string spec)
    {
        Size size = SystemInformation.SmallIconSize;
        if (BuiltInName(spec) is string builtIn) return BuiltIn(builtIn, size.Width);
        var (path, index) = SplitIndex(spec);
        string? file = ResolveTarget(path);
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

    /// <summary>Splitst "bestand,index" in het bestand en het iconnummer; zonder nummer is dat 0.</summary>
    public static (string File, int Index) SplitIndex(string spec)
    {
        int comma = spec.LastIndexOf(',');
        return comma > 0 && int.TryParse(spec[(comma + 1)..].Trim(), out int index) ? (spec[..comma], index) : (spec, 0);
    }

    private static Bitmap? FromTarget(string target)
    {
        string? file = ResolveTarget(target);
        if (file == null || !File.Exists(file)) return null;
        using var icon = Icon.ExtractAssociatedIcon(file);
        return icon == null ? null : Small(icon);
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
            return Small(icon);
        }
        finally
        {
            foreach (IntPtr h in small.Concat(large))
                if (h != IntPtr.Zero) NativeMethods.DestroyIcon(h);
        }
    }

    /// <summary>Het icoon in menuformaat; de tussenafbeelding van ToBitmap wordt meteen opgeruimd.</summary>
    private static Bitmap Small(Icon icon)
    {
        using Bitmap full = icon.ToBitmap();
        return new Bitmap(full, SystemInformation.SmallIconSize);
    }
}
