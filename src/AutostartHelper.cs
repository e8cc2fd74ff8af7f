using System.Diagnostics;
using Microsoft.Win32;

namespace SnelMenu;

/// <summary>
/// Automatisch starten bij inloggen: gewoon via de Run-waarde in HKCU, als administrator via
/// een geplande taak (de Run-sleutel kan niet elevated starten).
/// </summary>
internal static class AutostartHelper
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string TaskName = "SnelMenu";

    private static string ExeCommand => "\"" + Application.ExecutablePath + "\"";

    /// <summary>
    /// Zet de Run-waarde gelijk aan de instellingen (ook een verhuisde exe); zonder meldingen.
    /// Draagbaar geldt als uit: daar is automatisch starten niet beschikbaar.
    /// </summary>
    public static void SyncRunValueSilently(bool startWithWindows, bool runAsAdministrator)
    {
        try { SetRunValue(startWithWindows && !runAsAdministrator && ConfigStorage.Mode != StorageMode.Portable); } catch { }
    }

    /// <summary>Past het automatisch starten aan; geeft een foutmelding of null.</summary>
    public static string? Apply(bool startWithWindows, bool runAsAdministrator)
    {
        try { SetRunValue(startWithWindows && !runAsAdministrator); }
        catch (Exception ex) { return ex.Message; }

        if (startWithWindows && runAsAdministrator)
        {
            string xml = Path.Combine(Path.GetTempPath(), "SnelMenu-taak.xml");
            File.WriteAllText(xml, TaskXml(), System.Text.Encoding.Unicode);
            try
            {
                return RunSchtasks($"/Create /TN {TaskName} /XML \"{xml}\" /F")
                    ? null
                    : Loc.T("De geplande taak voor automatisch starten als administrator kon niet worden aangemaakt (UAC geweigerd of onvoldoende rechten).");
            }
            finally { try { File.Delete(xml); } catch { } }
        }
        if (TaskExists() && !RunSchtasks($"/Delete /TN {TaskName} /F"))
            return Loc.T("De geplande taak 'SnelMenu' kon niet worden verwijderd (UAC geweigerd?).");
        return null;
    }

    private static void SetRunValue(bool present)
    {
        using var key = Registry.CurrentUser.CreateSubKey(RunKey);
        if (present) key.SetValue(TaskName, ExeCommand);
        else if (key.GetValue(TaskName) != null) key.DeleteValue(TaskName, false);
    }

    private static bool TaskExists()
    {
        try
        {
            using var p = Process.Start(new ProcessStartInfo("schtasks.exe", $"/Query /TN {TaskName}")
                { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true });
            if (p == null) return false;
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode == 0;
        }
        catch { return false; }
    }

    /// <summary>Voert schtasks uit, met UAC als SnelMenu zelf geen administrator is.</summary>
    private static bool RunSchtasks(string arguments)
    {
        try
        {
            bool elevated = AdminHelper.IsElevated();
            var psi = new ProcessStartInfo("schtasks.exe", arguments)
            {
                UseShellExecute = !elevated,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            };
            if (!elevated) psi.Verb = "runas";
            using var p = Process.Start(psi);
            if (p == null) return false;
            p.WaitForExit();
            return p.ExitCode == 0;
        }
        catch { return false; }
    }

    private static string TaskXml() => $"""
        <?xml version="1.0" encoding="UTF-16"?>
        <Task version="1.2" xmlns="http://schemas.microsoft.com/windows/2004/02/mit/task">
          <RegistrationInfo><Description>{System.Security.SecurityElement.Escape(Loc.T("Start SnelMenu bij inloggen (met administratorrechten)"))}</Description></RegistrationInfo>
          <Triggers><LogonTrigger><Enabled>true</Enabled><UserId>{System.Security.SecurityElement.Escape(Environment.UserDomainName + "\\" + Environment.UserName)}</UserId></LogonTrigger></Triggers>
          <Principals><Principal id="Author"><LogonType>InteractiveToken</LogonType><RunLevel>HighestAvailable</RunLevel></Principal></Principals>
          <Settings><DisallowStartIfOnBatteries>false</DisallowStartIfOnBatteries><StopIfGoingOnBatteries>false</StopIfGoingOnBatteries><ExecutionTimeLimit>PT0S</ExecutionTimeLimit></Settings>
          <Actions Context="Author"><Exec><Command>{System.Security.SecurityElement.Escape(Application.ExecutablePath)}</Command></Exec></Actions>
        </Task>
        """;
}
