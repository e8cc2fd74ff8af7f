using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SnelMenu;

/// <summary>Aanroepen van Windows zelf.</summary>
internal static class NativeMethods
{
    /// <summary>
    /// Iconen uit een .exe, .dll of .ico. Met index -1 en geen arrays: het aantal iconen.
    /// Elk teruggegeven handvat moet met <see cref="DestroyIcon"/> worden vrijgegeven.
    /// </summary>
    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    public static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[]? phiconLarge, IntPtr[]? phiconSmall, uint nIcons);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DestroyIcon(IntPtr hIcon);

    /// <summary>True als Windows een programma kent voor deze extensie (bijvoorbeeld ".json").</summary>
    public static bool HasAssociation(string extension)
    {
        try
        {
            using var key = Registry.ClassesRoot.OpenSubKey(extension);
            return key?.GetValue(null) is string progId && progId.Length > 0;
        }
        catch { return false; }
    }
}
