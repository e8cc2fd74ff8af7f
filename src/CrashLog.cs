namespace SnelMenu;

/// <summary>
/// Logboek van onverwachte fouten, en het vangnet voor fouten in de gebruikersinterface:
/// SnelMenu draait door, behalve als dezelfde fout steeds opnieuw optreedt.
/// </summary>
internal static class CrashLog
{
    private const int RepeatLimit = 5;
    private const long RepeatWindowMs = 10_000;

    private static string? _lastKey;
    private static int _repeats;
    private static long _lastAt;

    /// <summary>Fout in de gebruikersinterface die is opgevangen; SnelMenu draait door.</summary>
    public static event Action<Exception>? UiError;

    public static string FilePath => Path.Combine(Path.GetDirectoryName(AppConfig.ConfigPath)!, "fouten.log");

    public static void Write(string context, Exception? exception)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.AppendAllText(FilePath, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] SnelMenu {BuildInfo.Version}: {context}{Environment.NewLine}{exception}{Environment.NewLine}{Environment.NewLine}");
        }
        catch { /* het logboek mag zelf nooit een fout geven */ }
    }

    /// <summary>
    /// Een fout op de UI-thread: vastleggen en melden. Komt dezelfde fout binnen korte tijd
    /// steeds terug, dan sluit SnelMenu af in plaats van eindeloos meldingen te geven.
    /// </summary>
    public static void HandleUi(Exception exception)
    {
        Write("Fout in de gebruikersinterface", exception);
        string key = exception.GetType().FullName + ": " + exception.Message + exception.StackTrace;
        long now = Environment.TickCount64;
        _repeats = key == _lastKey && now - _lastAt < RepeatWindowMs ? _repeats + 1 : 1;
        _lastKey = key;
        _lastAt = now;
        if (_repeats >= RepeatLimit)
        {
            MessageBox.Show(Loc.F("SnelMenu kreeg steeds opnieuw dezelfde fout en wordt afgesloten.\n\nDetails staan in:\n{0}", FilePath),
                "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Application.Exit();
            return;
        }
        UiError?.Invoke(exception);
    }
}
