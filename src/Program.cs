using System.Windows.Forms;

namespace SnelMenu;

internal static class Program
{
    // Vaste naam (niet afhankelijk van het pad) zodat een TEST-build EN de gewone build
    // dezelfde instance-mutex gebruiken: nooit twee trayicoons naast elkaar.
    private const string MutexName = "Local\\SnelMenu.SingleInstance";
    internal const string AfterInstallArg = "--na-installatie";

    /// <summary>App-icoon (logo) uit de resources; wordt voor het venster/tray/balloons gebruikt.</summary>
    public static Icon AppIcon { get; private set; } = SystemIcons.Application;

    /// <summary>Het logo op 128 pixels voor de vensters; het tijdelijke icoon wordt meteen vrijgegeven.</summary>
    public static Bitmap LogoBitmap()
    {
        using var icon = new Icon(AppIcon, new Size(128, 128));
        return icon.ToBitmap();
    }

    private static Mutex? _mutex;
    private static bool _ownsMutex;

    [STAThread]
    private static void Main(string[] args)
    {
        // De MSI roept met deze vlag SnelMenu één keer aan (de installatie is nog maar net
        // klaar, of er is ge-upgraded): toon dan ook het uitleg-venster. Gewone starts (Run-key,
        // snelkoppeling) geven de vlag NIET en krijgen dus geen uitleg-venster.
        bool afterInstall = args.Any(a => a.Equals(AfterInstallArg, StringComparison.OrdinalIgnoreCase));
        // Takes the first "--lang=" argument and drops its seven-character prefix, so "--lang=en"
        // yields "en"; null when no such argument is present.
        string? langArg = args.Select(a => a.StartsWith("--lang=", StringComparison.OrdinalIgnoreCase)
                                                ? a[7..] : null).FirstOrDefault(a => a != null);
        Loc.Init(null, langArg); // alvast de taal vanuit de installatie, zodat zelfs die
                                  // eerste meldingen (config-fout, "draait al") al tweetalig zijn
        ApplicationConfiguration.Initialize();
        // Fouten mogen SnelMenu nooit stil stilleggen: vang ze op die Windows niet kan
        // behandelen en laat de app gewoon doordraaien (in plaats van met de dialoog
        // "Deze toepassing is gestopt" te verdwijnen).
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        Application.ThreadException += (_, e) => CrashLog.HandleUi(e.Exception);
        AppDomain.CurrentDomain.UnhandledException +=
            (_, e) => CrashLog.Write("Onverwachte fout (SnelMenu sluit af)", e.ExceptionObject as Exception);
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException +=
            (_, e) => { CrashLog.Write("Fout in een achtergrondtaak", e.Exception); e.SetObserved(); };
        AppIcon = LoadAppIcon();

        // The constructor asks for initial ownership, but createdNew is false whenever the mutex
        // already existed, and in that case this thread does not own it yet.
        _mutex = new Mutex(true, MutexName, out bool createdNew);
        _ownsMutex = createdNew;
        if (!createdNew)
        {
            // Niet meteen opgeven: de mutex kan heel even vast staan terwijl een eerdere
            // exemplaar nog bezig is met opruimen (bv. bij de auto-herstart vlak hierna).
            try { _ownsMutex = _mutex.WaitOne(TimeSpan.FromSeconds(6)); }
            catch (AbandonedMutexException) { _ownsMutex = true; }
        }
        // From here on the rule is that only the process with _ownsMutex set goes on to create a
        // tray icon.
        if (!_ownsMutex)
        {
            MessageBox.Show(Loc.T("SnelMenu draait al.\n\n" +
                    "Kijk in het systeemvak rechtsonder (eventueel via het pijltje voor verborgen pictogrammen)."),
                    "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        try
        {
            // Eerste run = er is nog géén config op schijf. Dit leeft los van het uitleg-venster:
            // zo verschijnt de zwevende "klik op het pictogram"-wijzer ook in het scenario
            // "github-zipje extraheren + SnelMenu.exe draaien" — niet alleen na de MSI-installatie.
            bool firstRun = !File.Exists(AppConfig.ConfigPath);
            AppConfig cfg = AppConfig.Load(out string? loadError);
            // De installer geeft de gekozen taal ook op de opdrachtregel mee (`--lang=`).
            // Die wordt alleen gebruikt als de config zelf nog geen geldige taal heeft.
            if (loadError == null && !Loc.IsValid(cfg.Settings.Language) && Loc.IsValid(langArg))
            {
                // The argument is stored trimmed and lower-cased, so Loc.IsValid accepts it in the
                // config on later starts and the command line no longer matters.
                cfg.Settings.Language = langArg!.Trim().ToLowerInvariant();
                try { cfg.Save(); } catch { }
            }
            // This runs a second time because the config language, when valid, takes precedence
            // over the installer argument used in the first call.
            Loc.Init(cfg.Settings.Language, langArg);

            string? noticeAfterRelaunch = null;
            if (cfg.Settings.RunAsAdministrator && !AdminHelper.IsElevated())
            {
                // Geef de mutex vrij en probeer opnieuw elevated te starten.
                ReleaseMutex();
                // The after-install flag and the chosen language are passed on so the elevated
                // copy still shows the welcome window in the same language.
                if (AdminHelper.RelaunchElevated(afterInstall ? $"{AfterInstallArg} --lang={Loc.Language}" : ""))
                    return; // UAC geaccepteerd; elevated exemplaar neemt over
                // Toestemming geweigerd: mutex terugnemen en zonder administratorrechten doordraaien,
                // tenzij een ander exemplaar hem intussen heeft genomen.
                if (!TakeBackMutex()) return;
                noticeAfterRelaunch = Loc.T("UAC is geweigerd: SnelMenu draait zonder administratorrechten.");
            }

            var ctx = new TrayApplicationContext(cfg, loadError, noticeAfterRelaunch, firstRun, afterInstall);
            Application.Run(ctx);
        }
        finally
        {
            ReleaseMutex();
        }
    }

    /// <summary>Takes the mutex back after a declined elevation; false when another copy holds it.</summary>
    internal static bool TakeBackMutex()
    {
        try { _ownsMutex = _mutex!.WaitOne(0); } catch (AbandonedMutexException) { _ownsMutex = true; }
        return _ownsMutex;
    }

    internal static void ReleaseMutex()
    {
        // Guarded by _ownsMutex because Mutex.ReleaseMutex throws when the calling thread does not
        // own the mutex; the flag also makes repeated calls harmless.
        if (_mutex == null || !_ownsMutex) return;
        try { _mutex.ReleaseMutex(); } catch { }
        _ownsMutex = false;
    }

    private static Icon LoadAppIcon()
    {
        try
        {
            using var s = typeof(Program).Assembly.GetManifestResourceStream("SnelMenu.app.ico");
            if (s != null) return new Icon(s);
        }
        catch { }
        // Falls back to the system icon when the resource is missing or cannot be read as an icon.
        return SystemIcons.Application;
    }
}

/// <summary>Soort melding voor een dialoogvenster.</summary>
internal enum DialogKind { Info, Success, Question, Warning, Error }
