using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;

namespace SnelMenu;

/// <summary>Administratorrechten: nagaan en SnelMenu opnieuw starten met UAC.</summary>
internal static class AdminHelper
{
    public static bool IsElevated()
    {
        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch { return false; }
    }

    /// <summary>Start SnelMenu opnieuw als administrator; false als UAC is geweigerd of het starten mislukte.</summary>
    public static bool RelaunchElevated(string arguments)
    {
        try
        {
            var psi = new ProcessStartInfo(Application.ExecutablePath, arguments) { UseShellExecute = true, Verb = "runas" };
            Process.Start(psi)?.Dispose();
            return true;
        }
        catch (Win32Exception) { return false; }
    }
}
