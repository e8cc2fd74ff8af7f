using System.ComponentModel;
using System.Diagnostics;

namespace SnelMenu;

/// <summary>Start wat een menu-item opent: een programma, bestand, map of website.</summary>
internal static class Launcher
{
    /// <summary>Start het doel van het item; geeft een foutmelding, of null als het gelukt is.</summary>
    public static string? Run(MenuItemConfig item)
    {
        if (string.IsNullOrWhiteSpace(item.Target))
            return Loc.T("Dit menu-item heeft geen doel (target) ingesteld.");

        string target = Environment.ExpandEnvironmentVariables(item.Target.Trim().Trim('"'));
        try
        {
            var psi = new ProcessStartInfo(target, Environment.ExpandEnvironmentVariables(item.Arguments ?? ""))
            {
                UseShellExecute = true,
                WindowStyle = item.WindowStyle,
            };
            string workDir = Environment.ExpandEnvironmentVariables((item.WorkingDirectory ?? "").Trim().Trim('"'));
            if (workDir.Length > 0)
                psi.WorkingDirectory = workDir;
            if (item.RunAsAdministrator)
                psi.Verb = "runas";
            Process.Start(psi)?.Dispose();
            return null;
        }
        catch (Win32Exception ex) when (ex.NativeErrorCode == 1223)
        {
            return null; // UAC-vraag geweigerd: de gebruiker koos daar zelf voor
        }
        catch (Exception ex)
        {
            return Loc.F("\"{0}\" kon niet worden geopend:\n\n{1}\n\n{2}", item.Name, target, ex.Message);
        }
    }
}
