using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace SnelMenu;

/// <summary>
/// Kleine, herbruikbare hulpfuncties voor (web)links en het openen van documenten — gebruikt overal in de app.
/// Vervangt de herhaalde `Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })`-blokjes.
/// </summary>
internal static class WebLinks
{
    /// <summary>Opent een URL in de standaardbrowser.</summary>
    public static void Open(string url)
    {
        // Any failure to start the browser is caught and shown as a warning, so a bad or
        // unregistered link never brings down the caller.
        try
        {
            // Shell execution lets Windows pick the default handler for the URL; the returned
            // process may be null, and only the handle is disposed.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception ex)
        {
            MessageBox.Show(Loc.F("Kon de website niet openen:\n{0}\n\n{1}", url, ex.Message),
                            "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>Selecteert een bestand in Verkenner (of opent de map als het bestand niet bestaat).</summary>
    public static void RevealFile(string path)
    {
        try
        {
            // A missing file falls back to opening its folder; if no folder can be derived, the
            // path itself is handed to the shell.
            if (File.Exists(path))
                Process.Start(new ProcessStartInfo("explorer.exe", "/select,\"" + path + "\"")
                              { UseShellExecute = true })?.Dispose();
            else
                Process.Start(new ProcessStartInfo(Path.GetDirectoryName(path) ?? path) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception ex)
        {
            MessageBox.Show(Loc.F("Kon de map niet openen:\n{0}\n\n{1}", path, ex.Message),
                            "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
