using System.Diagnostics;
using System.Windows.Forms;

namespace SnelMenu;

internal sealed class TrayApplicationContext : ApplicationContext
{
    private readonly NotifyIcon _tray;
    private readonly SynchronizationContext _ui;
    /// <summary>
    /// Debounce interval: a burst of file events within 400 ms leads to a single reload.
    /// </summary>
    private readonly System.Windows.Forms.Timer _reloadTimer = new() { Interval = 400 };
    private readonly CancellationTokenSource _appCts = new();
    private FileSystemWatcher? _watcher;
    /// <summary>
    /// The first update check waits 15 seconds after startup.
    /// </summary>
    private readonly System.Windows.Forms.Timer _startupUpdateTimer = new() { Interval = 15000 };
    /// <summary>
    /// Retry interval for a pending update notice while a modal window or another notice is open.
    /// </summary>
    private readonly System.Windows.Forms.Timer _noticeTimer = new() { Interval = 3000 };
    private readonly System.Windows.Forms.Timer _splashTimer = new() { Interval = 100 };
    private readonly System.Windows.Forms.Timer _welcomeTimer = new() { Interval = 1500 };
    private UpdateReply? _pendingUpdate;
    private UpdateNoticeForm? _noticeForm;
    private SplashForm? _splash;
    private WelcomeForm? _welcome;

    private AppConfig _cfg;
    private PopupMenuForm? _popup;
    private long _popupClosedAt;
    private bool _popupOpening;
    private long _lastErrorBalloon;
    // Een modaal venster (Instellingen, Over, Openen met...) en het snelmenu mogen niet
    // tegelijk open staan: dat gaf dubbele iconen/knoppen en zweefde spookachtig boven
    // elkaar. Zo lang een modaal venster open is is het tray-menu uitgeschakeld.
    private bool _modalOpen;

    public TrayApplicationContext(AppConfig cfg, string? loadError, string? notice, bool firstRun, bool afterInstall)
    {
        _cfg = cfg;
        // Posts from FileSystemWatcher threads go through this context so the timers are touched
        // on the UI thread. No control exists yet, so Windows Forms may not have installed its
        // context; the fallback is one for this (the UI) thread.
        _ui = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();

        _tray = new NotifyIcon
        {
            Icon = new Icon(Program.AppIcon, SystemInformation.SmallIconSize),
            Text = "SnelMenu",
            Visible = true
        };
        _tray.MouseUp += OnTrayMouseUp;
        CrashLog.UiError += OnUiError;

        _reloadTimer.Tick += (_, _) =>
        {
            _reloadTimer.Stop();
            ReloadConfig();
        };
        StartWatcher();
        // The Run entry is brought in line with the settings at every start, not only when the
        // settings change.
        AutostartHelper.SyncRunValueSilently(_cfg.Settings.StartWithWindows, _cfg.Settings.RunAsAdministrator);

        // Bij het opstarten een kort overzicht, tenzij de gebruiker dat heeft uitgezet.
        if (cfg.Settings.ShowSplash)
        {
            _splashTimer.Tick += (_, _) =>
            {
                _splashTimer.Stop();
                _splash = new SplashForm(SetShowSplash);
                _splash.FormClosed += (_, _) => _splash = null;
                _splash.Show();
            };
            _splashTimer.Start();
        }

        // Na installatie: eenmalig het welkom-venster, pas als de splash weer dicht is.
        if (afterInstall)
        {
            _welcomeTimer.Tick += (_, _) =>
            {
                // The welcome window keeps waiting while the splash timer is pending or the splash
                // is still open, so the two never overlap.
                if (_splash != null || _splashTimer.Enabled) return;
                _welcomeTimer.Stop();
                _welcome = new WelcomeForm();
                _welcome.Show();
                _welcome.Activate();
            };
            _welcomeTimer.Start();
        }

        // Een update-melding wacht tot er geen venster meer open is; de check zelf start
        // pas even na het opstarten.
        _noticeTimer.Tick += (_, _) => TryShowUpdateNotice();
        if (cfg.Settings.CheckUpdatesOnStartup)
        {
            _startupUpdateTimer.Tick += (_, _) => { _startupUpdateTimer.Stop(); _ = StartupUpdateCheckAsync(); };
            _startupUpdateTimer.Start();
        }

        if (loadError != null)
            Balloon(Loc.F("Het configuratiebestand kon niet worden gelezen:\n{0}", loadError), ToolTipIcon.Error);
        else if (notice != null)
            Balloon(notice, ToolTipIcon.Warning);
        else if (firstRun && !afterInstall)
            // Na een installatie verschijnt er juist even later eenmalig een welkom-venster;
            // daarbovenop dezelfde tekst als toast zou dubbelop zijn.
            Balloon(Loc.T("SnelMenu draait in het systeemvak. Klik op het icoon voor het menu. Zie je het niet? " +
                "Sleep het vanuit 'verborgen pictogrammen' naar de taakbalk."), ToolTipIcon.Info);
    }

    private void SetShowSplash(bool show)
    {
        _cfg.Settings.ShowSplash = show;
        try { _cfg.Save(); } catch { }
    }

    private void OnTrayMouseUp(object? sender, MouseEventArgs e)
    {
        // Rechtermuisklik toont altijd het menu; linker alleen als die optie aanstaat.
        if (e.Button == MouseButtons.Right || (e.Button == MouseButtons.Left && _cfg.Settings.LeftClickOpensMenu))
            ShowMenu();
    }

    /// <summary>Een vangnet in actie: melding (met maximaal één per 30 s) dat iets misging,
    /// en eventueel de half geopende popup sluiten. SnelMenu blijft hoe dan ook draaien.</summary>
    private void OnUiError(Exception ex)
    {
        // Errors here are swallowed because this handler itself runs from the UI error safety net.
        try { if (_popup != null && !_popup.IsDisposed) _popup.Close(); } catch { }
        _popup = null;
        // Cleared so a failure inside ShowAt does not leave the menu blocked for good.
        _popupOpening = false;

        // This limits error balloons to at most one per 30 seconds; the first error after startup
        // is also affected, because _lastErrorBalloon starts at zero and the tick count might not
        // yet be 30 seconds.
        if (Environment.TickCount64 - _lastErrorBalloon < 30_000) return;
        _lastErrorBalloon = Environment.TickCount64;
        Balloon(Loc.F("Er ging iets mis, maar SnelMenu draait door. De details staan in {0}",
            CrashLog.FilePath), ToolTipIcon.Warning);
    }

    private void ShowMenu()
    {
        // _popupOpening stops a re-entrant click from opening a second popup while ShowAt is still
        // running.
        if (_modalOpen || _popupOpening) return;

        // Klikken op het tray-icoon sluit de popup als die al open is. Vlak na het sluiten
        // wordt een klik genegeerd, anders opent diezelfde klik meteen een nieuwe popup.
        if (Environment.TickCount64 - _popupClosedAt < 300) return;
        if (_popup != null && !_popup.IsDisposed) { _popup.Close(); return; }

        var popup = new PopupMenuForm(
            _cfg,
            onRun: RunItem,
            onSettings: () => OpenSettings(),
            onEdit: OpenConfigFile,
            onFolder: OpenConfigFolder,
            onReload: ReloadConfigManually,
            onUpdate: () => ShowUpdate(null),
            onDocs: () => WebLinks.Open(UpdateSettings.DocumentationUrl),
            onAbout: ShowAbout,
            onExit: ExitApp);
        // Sluitmoment onthouden, zodat dezelfde klik het menu niet meteen weer opent.
        popup.FormClosed += (_, _) => { _popupClosedAt = Environment.TickCount64; if (_popup == popup) _popup = null; };
        _popup = popup;
        _popupOpening = true;
        try
        {
            popup.ShowAt(Cursor.Position);
        }
        finally
        {
            _popupOpening = false;
        }
    }

    private void Balloon(string text, ToolTipIcon icon)
    {
        _tray.ShowBalloonTip(6000, "SnelMenu", text, icon);
    }

    private void RunItem(MenuItemConfig item)
    {
        string? error = Launcher.Run(item);
        if (error != null)
            MessageBox.Show(error, "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    private void OpenSettings(int startTab = 0, bool recheckIfChannelsChanged = false)
    {
        if (_modalOpen) return;
        _modalOpen = true;
        // These are evaluated after the finally block, so the update window only opens once
        // _modalOpen has been reset.
        bool checkNow = false, recheckNow = false;
        try
        {
            using var form = new SettingsForm(_cfg, startTab);
            // Venster bij het tonen naar voren halen, zodat het meteen de focus heeft.
            form.Shown += (_, _) => form.Activate();
            if (form.ShowDialog() != DialogResult.OK) return;
            var before = _cfg;
            // The form's result replaces the whole config; the old instance is kept so the changes
            // can be compared.
            _cfg = form.Result;
            recheckNow = before.Settings.UpdateAlpha != _cfg.Settings.UpdateAlpha
                         || before.Settings.UpdateBeta != _cfg.Settings.UpdateBeta;
            try { _cfg.Save(); }
            catch (Exception ex) { MessageBox.Show(Loc.F("Opslaan mislukt:\n{0}", ex.Message), "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            IconProvider.ClearCache();
            ApplySettingsChange(before, _cfg);
            checkNow = form.CheckNowRequested;
        }
        finally
        {
            _modalOpen = false;
            // The watcher is restarted because the settings window may have moved the config file.
            StartWatcher();
        }
        if (checkNow || (recheckIfChannelsChanged && recheckNow))
            ShowUpdate(null, autoCheck: true);
    }

    private void OpenConfigFile()
    {
        string path = AppConfig.ConfigPath;
        try
        {
            // Het bestand bestaat pas na de eerste keer opslaan; maak het zonodig eerst aan.
            if (!File.Exists(path))
                _cfg.Save();

            // "default" = het standaardprogramma voor .json (Kladblok als er geen is);
            // leeg = Kladblok; anders het opgegeven programma.
            string editor = (_cfg.Settings.ConfigEditor ?? "").Trim();
            if (editor.Equals("default", StringComparison.OrdinalIgnoreCase))
            {
                if (NativeMethods.HasAssociation(".json"))
                {
                    var psi = new ProcessStartInfo(path) { UseShellExecute = true };
                    Process.Start(psi)?.Dispose();
                }
                else
                {
                    // The path is wrapped in quotes so spaces in it survive as a single argument.
                    var psi = new ProcessStartInfo("notepad.exe", "\"" + path + "\"") { UseShellExecute = true };
                    Process.Start(psi)?.Dispose();
                }
            }
            else
            {
                if (editor.Length == 0) editor = "notepad.exe";
                // Surrounding quotes are stripped before the environment variables are expanded,
                // so "%WINDIR%\notepad.exe" entered with quotes still resolves.
                editor = Environment.ExpandEnvironmentVariables(editor.Trim('"'));
                var psi = new ProcessStartInfo(editor, "\"" + path + "\"") { UseShellExecute = true };
                Process.Start(psi)?.Dispose();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(Loc.F("Kon het configuratiebestand niet openen:\n{0}\n\n{1}", path, ex.Message),
                "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private void ShowAbout()
    {
        if (_modalOpen) return;
        _modalOpen = true;
        try
        {
            using var f = new AboutForm();
            f.Shown += (_, _) => f.Activate();
            f.ShowDialog();
        }
        finally { _modalOpen = false; }
    }

    private void ShowUpdate(UpdateReply? preloaded = null, bool autoCheck = false)
    {
        if (_modalOpen) return;
        _modalOpen = true;
        bool installing = false, openSettings = false;
        try
        {
            using var form = new UpdateForm(
                () => (_cfg.Settings.UpdateAlpha, _cfg.Settings.UpdateBeta),
                preloaded,
                autoCheck);
            form.Shown += (_, _) => form.Activate();
            form.ShowDialog();
            installing = form.InstallerStarted;
            openSettings = form.OpenSettingsRequested;
        }
        finally { _modalOpen = false; }
        // The app exits so the installer can replace files that are in use.
        if (installing)
            ExitApp(); // laat de installer de bestanden vervangen
        else if (openSettings)
            OpenSettings(startTab: 2, recheckIfChannelsChanged: true); // 2 = Updates-tab
    }

    /// <summary>Update-check kort na opstart; bij een fout (bv. nog geen netwerk) wordt het
    /// nog twee keer later opnieuw geprobeerd.</summary>
    private async Task StartupUpdateCheckAsync()
    {
        // Pogingen op 0, daarna 2 en 10 minuten.
        int[] delays = [0, 120, 600];
        // Three attempts: immediately, then after 2 more minutes, then after 10 more (the delays
        // are per attempt, not cumulative).
        foreach (int wait in delays)
        {
            try
            {
                if (wait > 0)
                    await Task.Delay(TimeSpan.FromSeconds(wait), _appCts.Token);
                // Checked again before each attempt, so turning the option off during the wait
                // stops further retries.
                if (!_cfg.Settings.CheckUpdatesOnStartup)
                    break;
                string page = await UpdateClient.GetPageAsync(
                    UpdateSettings.CheckUrl(_cfg.Settings.UpdateAlpha, _cfg.Settings.UpdateBeta), null, _appCts.Token);
                UpdateReply reply = UpdateClient.Parse(page);
                if (reply.Kind == ReplyKind.Download)
                    QueueUpdateNotice(reply);
            }
            catch (OperationCanceledException)
            {
                break; // app sluit af
            }
            catch
            {
                continue; // nog geen netwerk; probeer opnieuw
            }
            // Reached after any successful request, even when there is no download to offer.
            break; // gelukt -> klaar
        }
    }

    /// <summary>Bewaar de update-melding en toon 'm zodra het mag: niet zolang er een
    /// modaal venster of al een melding open is.</summary>
    private void QueueUpdateNotice(UpdateReply reply)
    {
        _pendingUpdate = reply;
        TryShowUpdateNotice();
        // The timer only runs while a notice is still pending; TryShowUpdateNotice stops it once
        // the notice has been shown.
        if (_pendingUpdate != null) _noticeTimer.Start(); // wacht tot de rust er is, dan opnieuw
    }

    private void TryShowUpdateNotice()
    {
        UpdateReply? reply = _pendingUpdate;
        if (reply == null)
        {
            _noticeTimer.Stop();
            return;
        }
        // Niet meteen wissen: zo gaat de melding niet verloren als er net een venster open is.
        if (_modalOpen || (_noticeForm != null && !_noticeForm.IsDisposed))
            return; // wacht tot de volgende tick
        _noticeTimer.Stop();
        _pendingUpdate = null;
        // Alleen de eerste regel van de melding tonen.
        string firstLine = reply.Message.Replace("\r", "").Split('\n')[0].Trim();
        if (firstLine.Length == 0)
            firstLine = Loc.T("Er is een nieuwe versie beschikbaar.");

        var notice = new UpdateNoticeForm(firstLine);
        notice.FormClosed += (_, _) =>
        {
            _noticeForm = null;
            if (notice.Accepted)
            {
                if (_modalOpen)
                    QueueUpdateNotice(reply); // er is intussen een venster open: later opnieuw
                else
                    ShowUpdate(reply); // meteen ophalen, niet nog eens controleren
            }
        };
        _noticeForm = notice;
        notice.Show();
        notice.Activate();
    }

    private void ExitApp()
    {
        _tray.Visible = false;
        ExitThread();
    }

    private void ApplySettingsChange(AppConfig old, AppConfig now)
    {
        if (old.Settings.StartWithWindows != now.Settings.StartWithWindows ||
            old.Settings.RunAsAdministrator != now.Settings.RunAsAdministrator)
        {
            string? err = AutostartHelper.Apply(now.Settings.StartWithWindows, now.Settings.RunAsAdministrator);
            if (err != null)
                MessageBox.Show(Loc.F("Automatisch starten kon niet worden ingesteld:\n\n{0}", err),
                    "SnelMenu", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        // Only an administrator change needs a restart or a notice; autostart was already handled
        // above.
        if (old.Settings.RunAsAdministrator == now.Settings.RunAsAdministrator)
            return;

        bool elevatedNow = AdminHelper.IsElevated();
        if (now.Settings.RunAsAdministrator && !elevatedNow)
        {
            var r = MessageBox.Show(Loc.T("SnelMenu moet opnieuw starten om als administrator te draaien.\n\nNu herstarten?"),
                "SnelMenu", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (r == DialogResult.Yes)
            {
                // The mutex is released before relaunching so the elevated copy can acquire it.
                Program.ReleaseMutex();
                // This copy ends when the elevated one starts, or when UAC is declined and another copy
                // took the mutex meanwhile; otherwise it takes the mutex back and runs on.
                if (AdminHelper.RelaunchElevated("") || !Program.TakeBackMutex())
                {
                    ExitApp();
                    return;
                }
                Balloon(Loc.T("UAC is geweigerd: SnelMenu draait nog zonder administratorrechten."), ToolTipIcon.Warning);
            }
        }
        else if (!now.Settings.RunAsAdministrator && elevatedNow)
        {
            Balloon(Loc.T("SnelMenu draait nu nog als administrator; de wijziging geldt na een handmatige herstart."), ToolTipIcon.Info);
        }
    }

    private void StartWatcher()
    {
        try
        {
            _watcher?.Dispose();
            _watcher = null;
            string path = AppConfig.ConfigPath;
            string? dir = Path.GetDirectoryName(path);
            // The folder is created so that a config.json written later (by the splash box,
            // Configuratiebestand > Openen or by hand) is watched too.
            Directory.CreateDirectory(dir!);

            _watcher = new FileSystemWatcher(dir, Path.GetFileName(path))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size,
                EnableRaisingEvents = true
            };
            FileSystemEventHandler? handler = (_, _) => _ui.Post(_ =>
            {
                _reloadTimer.Stop();
                _reloadTimer.Start(); // debounce
            }, null);
            _watcher.Changed += handler;
            _watcher.Created += handler;
            // Renamed gets its own handler because its event uses a different delegate type; this
            // catches editors that save by renaming a temporary file.
            _watcher.Renamed += (_, _) => _ui.Post(_ => { _reloadTimer.Stop(); _reloadTimer.Start(); }, null);
        }
        catch { }
    }

    private void ReloadConfig()
    {
        // A reload is skipped, not postponed, while a modal window is open; the settings dialog
        // saves its own result afterwards.
        if (_modalOpen) return; // tijdens een modaal venster niet herladen
        ApplyReload(out string? error);
        if (error != null)
            Balloon(Loc.F("Configuratie niet herladen (fout in het bestand):\n{0}", error), ToolTipIcon.Error);
    }

    /// <summary>Herlaadt en past de configuratie meteen toe. Geeft <c>false</c> (en verandert niets)
    /// bij een fout in het configuratiebestand; de oude configuratie blijft dan in gebruik.</summary>
    private bool ApplyReload(out string? error)
    {
        // Stopped here so a debounce still pending does not reload a second time after a manual
        // reload.
        _reloadTimer.Stop();
        AppConfig c = AppConfig.Load(out error);
        if (error != null) return false;

        // The open popup is built on the old config, so it is closed before the config is swapped.
        if (_popup != null && !_popup.IsDisposed) _popup.Close();
        var old = _cfg;
        _cfg = c;
        Loc.Init(c.Settings.Language, null);
        IconProvider.ClearCache();
        ApplySettingsChange(old, c);
        return true;
    }

    /// <summary>Handmatige herlaad-actie (menu) met bevestiging/foutmelding in plaats van
    /// het balloon dat de automatische herlaad gebruikt.</summary>
    private void ReloadConfigManually()
    {
        if (_modalOpen)
        {
            MessageDialog.Show(null, "SnelMenu",
                Loc.T("Sluit eerst het openstaande venster (zoals Instellingen); daarna kan de configuratie worden herladen."),
                DialogKind.Warning);
            return;
        }
        if (ApplyReload(out string? error))
            MessageDialog.Show(null, "SnelMenu",
                Loc.T("De configuratie is herladen en toegepast."), DialogKind.Success);
        else
            MessageDialog.Show(null, "SnelMenu",
                Loc.F("De configuratie is niet herladen, want het bestand kon niet worden gelezen. " +
                      "De huidige configuratie blijft in gebruik.\n\n{0}", error!),
                DialogKind.Error);
    }

    private void OpenConfigFolder()
    {
        // The file is created first so Explorer has something to select.
        try { if (!File.Exists(AppConfig.ConfigPath)) _cfg.Save(); } catch { }
        WebLinks.RevealFile(AppConfig.ConfigPath); // selecteert het bestand in Verkenner
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _appCts.Cancel();
            _appCts.Dispose();
            _startupUpdateTimer.Dispose();
            _splashTimer.Dispose();
            _welcomeTimer.Dispose();
            _noticeTimer.Dispose();
            _reloadTimer.Dispose();
            _watcher?.Dispose();
            // Pas helemaal aan het eind: gebeurt het eerder, dan blijft het tray-icoon in de wacht
            // hangen tot je met de muis eroverheen gaat (Windows wist het pas bij sluiten).
            _tray.Visible = false;
            _tray.Dispose();
        }
        base.Dispose(disposing);
    }
}
