/*
 * Windows Forms dialogs for the update flow: a check dialog that asks the update website for a
 * newer version, downloads the installer and can start it; a changelog viewer; and a prompt that
 * offers a found update. UpdateForm runs one network operation at a time, guarded by _busy, and
 * each operation replaces _cts with a fresh source that closing the form cancels. Every operation
 * fetches a page through UpdateClient, parses it into a reply, and lets the reply's Kind decide
 * what the dialog shows next. UpdateNoticeForm and ChangelogForm share
 * ChangelogForm.ShowFromServerAsync for fetching the changelog. UpdateSettings builds the query
 * addresses that all of these requests use.
 */
using System.Diagnostics;

namespace SnelMenu;

/// <summary>
/// Version check dialog: asks the update website for a newer version, downloads the installer with progress
/// and offers to start it.
/// </summary>
internal sealed class UpdateForm : Form
{
    /// <summary>
    /// Called at construction to decide whether the warning row is shown, and again on every check,
    /// so a channel change made between checks reaches both the request address and the Settings
    /// button decision.
    /// </summary>
    private readonly Func<(bool Alpha, bool Beta)> _getChannels;
    private readonly Label _lblMessage;
    private readonly PictureBox _statusIcon;
    private readonly ProgressBar _bar;
    private readonly Label _lblPercent;
    private readonly Button _btnClose;
    private readonly Button _btnCheck;
    private readonly Button _btnDownload;
    private readonly Button _btnChangelog;
    private readonly Button _btnSettings;
    private readonly LinkLabel _lnkFolder;
    /// <summary>
    /// Each operation disposes the previous source before creating a new one; OnFormClosing cancels
    /// whichever source is current.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Set from a preloaded reply or a Download reply and cleared at the start of every check;
    /// DownloadAsync does nothing while it is null.
    /// </summary>
    private string? _downloadUrl;
    /// <summary>
    /// Blocks re-entry into the three operations, and the progress callbacks read it so that
    /// reports arriving after an operation ends leave the bar alone.
    /// </summary>
    private bool _busy;

    /// <summary>True when the downloaded installer was started and the dialog closed itself.</summary>
    public bool InstallerStarted { get; private set; }

    /// <summary>True when the user clicked the "Instellingen..." button. The caller opens the settings window
    /// after the dialog has closed.</summary>
    public bool OpenSettingsRequested { get; private set; }

    // preloaded = an update is already known (the download starts when the dialog is shown),
    // autoCheck = check right when the dialog opens.
    public UpdateForm(Func<(bool Alpha, bool Beta)> getChannels, UpdateReply? preloaded = null, bool autoCheck = false)
    {
        _getChannels = getChannels;

        // All coordinates below are in 96-DPI units; Dpi scaling enlarges them on high-DPI
        // screens.
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        Text = Loc.T("Versiecontrole");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Icon = Program.AppIcon;
        Font = SystemFonts.MessageBoxFont!;

        var picIcon = new PictureBox
        {
            Image = Program.LogoBitmap(),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(64, 64),
            Location = new Point(20, 20),
        };

        var lblVersion = new Label
        {
            Text = Loc.F("De versie die je nu gebruikt is {0}.", BuildInfo.VersionDisplay),
            AutoSize = true,
            Location = new Point(100, 24),
        };

        _statusIcon = new PictureBox
        {
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(28, 28),
            Location = new Point(100, 58),
        };

        _lblMessage = new Label
        {
            AutoSize = false,
            Size = new Size(380, 90),
            Location = new Point(136, 62),
        };

        _lnkFolder = new LinkLabel
        {
            AutoSize = false,
            Location = new Point(136, 100),
            Size = new Size(370, 36),
            LinkColor = Color.FromArgb(0, 102, 204),
            ActiveLinkColor = Color.FromArgb(0, 70, 150),
            VisitedLinkColor = Color.FromArgb(0, 102, 204),
            LinkBehavior = LinkBehavior.HoverUnderline,
            Visible = false,
        };
        _lnkFolder.LinkClicked += (_, _) =>
        {
            if (_lnkFolder.Tag is string file) WebLinks.RevealFile(file);
        };

        // These values only decide whether the warning row exists; when it is added, every row
        // below it moves down by 32.
        var channels = getChannels();
        // Running vertical position. Without the warning the bar sits at 158, the buttons at 196
        // and the client height is 196 + 44 = 240; with the warning these become 190, 228 and 272.
        var y0 = 158;

        Label? warning = null;
        if (channels.Alpha || channels.Beta)
        {
            warning = new Label
            {
                Text = UpdateSettings.UnstableWarning,
                ForeColor = UpdateSettings.WarningColor,
                AutoSize = false,
                Location = new Point(20, y0),
                Size = new Size(480, 20),
            };
            y0 += 32;
        }

        _bar = new ProgressBar
        {
            Location = new Point(20, y0),
            Size = new Size(424, 16),
            Minimum = 0,
            Maximum = 100,
        };

        // Placed 2 pixels above the bar so the 20-pixel-high text lines up with the 16-pixel-high
        // bar.
        _lblPercent = new Label
        {
            Text = "0%",
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(450, y0 - 2),
            Size = new Size(56, 20),
        };

        y0 += 38;

        _btnClose = MakeButton(Loc.T("Sluiten"), 20, 90, y0);
        // Clicking it ends the dialog with Cancel, which starts the closing path that cancels any
        // running operation.
        _btnClose.DialogResult = DialogResult.Cancel;
        _btnCheck = MakeButton(Loc.T("Controleren"), 118, 110, y0);
        _btnCheck.Click += async (_, _) => await CheckAsync();
        _btnDownload = MakeButton(Loc.T("Download"), 236, 100, y0);
        _btnDownload.Click += async (_, _) => await DownloadAsync();
        _btnChangelog = MakeButton(Loc.T("Changelog"), 344, 100, y0);
        _btnChangelog.Click += async (_, _) => await ShowChangelogAsync();
        // Shares the Download button's position; in the code paths shown, at most one of the two
        // is visible at any time.
        _btnSettings = MakeButton(Loc.T("Instellingen..."), 236, 130, y0);
        _btnSettings.Click += (_, _) =>
        {
            // Hand control back to the caller, which shows the full settings window (no re-entrancy into a worker).
            OpenSettingsRequested = true;
            Close();
        };
        _btnDownload.Visible = false;
        _btnChangelog.Visible = false;
        _btnSettings.Visible = false;

        // Height is the button row plus the 30-pixel button height plus a 14-pixel bottom margin.
        ClientSize = new Size(520, y0 + 30 + 14);

        // With an already-known update the dialog is the point, so it comes up on top right away.
        TopMost = preloaded is not null;

        Controls.AddRange([picIcon, lblVersion, _statusIcon, _lblMessage, _lnkFolder, _bar, _lblPercent, _btnClose, _btnCheck, _btnDownload, _btnChangelog, _btnSettings]);
        if (warning is not null) Controls.Add(warning);

        // Enter runs a check; the _busy guard ignores the key while an operation is running.
        AcceptButton = _btnCheck;
        CancelButton = _btnClose;

        // A preloaded reply without a Url falls through to the plain start state below.
        if (preloaded?.Url is not null)
        {
            SetMessage(preloaded.Icon, preloaded.Message);
            _downloadUrl = preloaded.Url;
            ShowNewVersionButtons(true);
            // Starting from Shown means the download, and the question box it opens, only run once
            // the window is visible and can own that box.
            Shown += async (_, _) => await DownloadAsync();
        }
        else
        {
            SetMessage("INFO", Loc.T("Klik op 'Controleren' om te bekijken of er een nieuwere versie beschikbaar is."));
            if (autoCheck) Shown += async (_, _) => await CheckAsync();
        }
    }

    private static Button MakeButton(string text, int x, int width, int y) => new()
    {
        Text = text,
        Location = new Point(x, y),
        Size = new Size(width, 30),
    };

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Cancelling makes the pending await throw; the worker's filtered catch then swallows the
        // exception, and the IsDisposed checks stop later UI updates.
        _cts?.Cancel();
        base.OnFormClosing(e);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _cts?.Dispose();
            // SetMessage creates a new bitmap on every call, so the form owns the last one and
            // frees it here.
            _statusIcon.Image?.Dispose();
        }
        base.Dispose(disposing);
    }

    // The worker below awaits network I/O and then talks to the UI straight away (the dialog lives on the message
    // thread), so a close mid-update would otherwise hit a disposed control (ObjectDisposedException on the message
    // thread). The network I/O itself honours cancellation, these skip the not-yet-started final interaction.
    private void SetMessage(string icon, string text)
    {
        if (IsDisposed) return;
        // The new image is assigned before the old one is disposed, so the control never holds a
        // disposed bitmap.
        var old = _statusIcon.Image;
        _statusIcon.Image = MakeStatusBitmap(icon);
        old?.Dispose();
        // The height is restored because DownloadAsync shrinks the label to 40 to make room for
        // the folder link.
        _lblMessage.Height = 90;
        _lblMessage.Text = text;
    }

    private void SetPercent(int percent)
    {
        if (IsDisposed) return;
        // ProgressBar.Value throws outside Minimum..Maximum, so a report of 150 is shown as 100.
        percent = Math.Clamp(percent, 0, 100);
        // This switches the bar back from the Marquee style that an unknown-length download sets.
        _bar.Style = ProgressBarStyle.Continuous;
        _bar.Value = percent;
        _lblPercent.Text = percent + "%";
    }

    private void SetBusy(bool busy)
    {
        if (IsDisposed) return;
        // The Close button is never disabled, so the user can always close the dialog, which
        // cancels the work.
        _busy = busy;
        _btnCheck.Enabled = !busy;
        _btnDownload.Enabled = !busy;
        _btnChangelog.Enabled = !busy;
        _btnSettings.Enabled = !busy;
    }

    private void ShowNewVersionButtons(bool visible)
    {
        _btnDownload.Visible = visible;
        _btnChangelog.Visible = visible;
    }

    /// <summary>
    /// Any icon string other than these two shows the information icon.
    /// </summary>
    private static Bitmap MakeStatusBitmap(string icon) => icon switch
    {
        "ERROR" => SystemIcons.Error.ToBitmap(),
        "CHKMARK" => MessageDialog.MakeCheckBitmap(32),
        _ => SystemIcons.Information.ToBitmap(),
    };

    /// <summary>
    /// For example, 5,242,880 bytes gives "5.0 MB". The format follows the current culture, so the
    /// decimal separator can be a comma.
    /// </summary>
    private static string Mb(long bytes) => (bytes / (1024.0 * 1024.0)).ToString("0.0") + " MB";

    private async Task CheckAsync()
    {
        // Re-entry can come from the Enter key or a Shown handler while another operation is
        // running.
        if (_busy) return;

        SetBusy(true);
        _lnkFolder.Visible = false;
        ShowNewVersionButtons(false);
        _btnSettings.Visible = false;
        // Cleared so that Download cannot reuse the address from an earlier reply.
        _downloadUrl = null;
        SetPercent(0);
        SetMessage("INFO", Loc.T("Verbinding maken met de update-website..."));

        _cts?.Dispose();
        _cts = new CancellationTokenSource();
        var ct = _cts.Token;

        // Only a cancellation of this operation's own token is ignored silently; any other
        // OperationCanceledException reaches the general handler and is shown as an error.
        try
        {
            var (alpha, beta) = _getChannels();
            // Progress<T> is created on the UI thread, so its callback runs there and can touch
            // controls.
            var progress = new Progress<int>(p => { if (_busy) SetPercent(p); });
            var reply = UpdateClient.Parse(await UpdateClient.GetPageAsync(UpdateSettings.CheckUrl(alpha, beta), progress, ct));
            SetPercent(100); // late reports are ignored once the window is no longer busy
            switch (reply.Kind)
            {
                case ReplyKind.Text:
                    SetMessage(reply.Icon, reply.Message);
                    // An error text resets the bar and hides the Settings button; any other text
                    // counts as a finished check.
                    if (reply.Icon == "ERROR")
                    {
                        SetPercent(0);
                        break;
                    }
                    var ch = _getChannels();
                    // The button appears only while at least one of the alpha and beta channels is
                    // off; with both on it stays hidden.
                    _btnSettings.Visible = !ch.Alpha || !ch.Beta;
                    break;
                case ReplyKind.Download:
                    SetMessage(reply.Icon, reply.Message);
                    _downloadUrl = reply.Url;
                    ShowNewVersionButtons(true);
                    break;
                // Reached for a Changelog reply and for any other kind besides Text and Download.
                default:
                    SetPercent(0);
                    SetMessage("ERROR", Loc.T("De update-website gaf een onverwacht antwoord (een changelog in plaats van een versiemelding)."));
                    break;
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // new check started, or window closed
        }
        catch (UpdateException ex)
        {
            SetPercent(0);
            SetMessage("ERROR", ex.Message);
        }
        catch (Exception ex)
        {
            SetPercent(0);
            SetMessage("ERROR", Loc.F("Onverwachte fout:\n{0}", ex.Message));
        }
        finally
        {
            // Runs on every path. SetBusy returns early on a disposed form, so a close in the
            // middle of an operation causes no UI access here.
            SetBusy(false);
        }
    }

    private async Task ShowChangelogAsync()
    {
        if (_busy) return;

        SetBusy(true);
        // Unlike a check, this leaves the download buttons and _downloadUrl as they were, so a
        // known update stays downloadable after viewing the changelog.
        _lnkFolder.Visible = false;
        SetPercent(0);

        _cts?.Dispose();
        _cts = new CancellationTokenSource();
        var ct = _cts.Token;

        try
        {
            var progress = new Progress<int>(p => { if (_busy) SetPercent(p); });
            var reply = UpdateClient.Parse(await UpdateClient.GetPageAsync(UpdateSettings.ChangelogUrl(), progress, ct));
            SetPercent(100); // late reports are ignored once the window is no longer busy
            if (reply.Kind == ReplyKind.Changelog)
            {
                // The viewer copies TopMost so it does not open behind this dialog when the dialog
                // is topmost. ShowDialog blocks inside the try, so _busy stays true until the
                // viewer closes.
                using var dlg = new ChangelogForm(reply.Message) { TopMost = TopMost };
                dlg.ShowDialog(this);
            }
            else
            {
                if (reply.Kind == ReplyKind.Text)
                {
                    // A text reply replaces the status message, so any update notice shown earlier
                    // is overwritten.
                    if (reply.Icon == "ERROR") SetPercent(0);
                    SetMessage(reply.Icon, reply.Message);
                }
                else
                {
                    SetPercent(0);
                    SetMessage("ERROR", Loc.T("De update-website gaf een onverwacht antwoord bij het ophalen van de changelog."));
                }
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // new check started, or window closed
        }
        catch (UpdateException ex)
        {
            SetPercent(0);
            SetMessage("ERROR", ex.Message);
        }
        catch (Exception ex)
        {
            SetPercent(0);
            SetMessage("ERROR", Loc.F("Onverwachte fout:\n{0}", ex.Message));
        }
        finally
        {
            SetBusy(false);
        }
    }

    private async Task DownloadAsync()
    {
        if (_busy || _downloadUrl is null) return;

        SetBusy(true);
        _lnkFolder.Visible = false;
        SetPercent(0);
        SetMessage("INFO", Loc.T("De installer wordt gedownload..."));

        _cts?.Dispose();
        _cts = new CancellationTokenSource();
        var ct = _cts.Token;

        try
        {
            // A Total of zero or less means the size is unknown, so the bar switches to Marquee
            // and only the received amount is shown.
            var progress = new Progress<(long Received, long Total)>(p =>
            {
                if (IsDisposed || !_busy) return;
                if (p.Total > 0)
                {
                    // The product is computed in long before dividing, so large files do not
                    // overflow. For example, 3,145,728 received of 10,485,760 gives 30%.
                    SetPercent((int)(p.Received * 100 / p.Total));
                    // The text is written directly instead of through SetMessage, so no new icon
                    // bitmap is made on every report.
                    _lblMessage.Text = Loc.F("De installer wordt gedownload: {0} van {1}", Mb(p.Received), Mb(p.Total));
                }
                else
                {
                    _bar.Style = ProgressBarStyle.Marquee;
                    _lblMessage.Text = Loc.F("De installer wordt gedownload: {0}", Mb(p.Received));
                }
            });

            var file = await UpdateClient.DownloadAsync(_downloadUrl, progress, ct);
            // The download can finish just as the form closes; returning here skips all later UI
            // work, and the finally block does nothing on a disposed form.
            if (IsDisposed) return;

            SetPercent(100);
            SetMessage("CHKMARK", Loc.T("De download is voltooid."));

            var title = Loc.T("Download voltooid");
            var text = Loc.T("De download is voltooid.\n\nWil je de installer nu uitvoeren? SnelMenu wordt dan afgesloten, zodat de installatie kan worden voltooid.");
            // The question is modal to this dialog, and disposal is checked again after it returns
            // before the form is touched.
            var run = MessageDialog.Show(this, title, text, DialogKind.Question, true) == DialogResult.Yes;

            if (IsDisposed) return;
            if (run)
            {
                // The installer start runs while _busy is still true, so no other operation can
                // begin during the closing delay.
                await StartInstallerAsync(file);
            }
            else
            {
                SetMessage("CHKMARK", Loc.T("Download voltooid. De installer is niet gestart. Klik op de link om de map met het bestand te openen:"));
                // Shrinking the label leaves room for the link directly below it: 62 + 40 + 2 puts
                // the link at a top of 104.
                _lblMessage.Height = 40;
                _lnkFolder.Top = _lblMessage.Bottom + 2;
                _lnkFolder.Text = file;
                // The Tag holds the path that the LinkClicked handler reads.
                _lnkFolder.Tag = file;
                _lnkFolder.Visible = true;
                // The link's area overlaps the message label's default 90-pixel height, so it is
                // brought to the front to stay clickable.
                _lnkFolder.BringToFront();
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // new check started, or window closed
        }
        catch (UpdateException ex)
        {
            SetPercent(0);
            SetMessage("ERROR", ex.Message);
        }
        catch (Exception ex)
        {
            SetPercent(0);
            SetMessage("ERROR", Loc.F("Onverwachte fout:\n{0}", ex.Message));
        }
        finally
        {
            SetBusy(false);
        }
    }

    private async Task StartInstallerAsync(string file)
    {
        SetMessage("INFO", Loc.T("Download gereed. De installer wordt gestart..."));
        try
        {
            // Example: a portable install in C:\Apps\X\ gives /DIR="C:\Apps\X" /LANG=dutch. The
            // trailing slash is trimmed because it would otherwise sit just before the closing
            // quote, which standard Windows command-line parsing reads as an escaped quote.
            var args = "";
            if (ConfigStorage.Mode == StorageMode.Portable)
                args = $"/DIR=\"{ConfigStorage.ExeFolder.TrimEnd('\\', '/')}\"";
            args += (args.Length > 0 ? " " : "") + "/LANG=" + (Loc.IsEnglish ? "english" : "dutch");
            var psi = new ProcessStartInfo(file, args)
            {
                UseShellExecute = true,
                WorkingDirectory = Path.GetDirectoryName(file),
            };
            // Only the returned Process handle is disposed; the installer process keeps running.
            Process.Start(psi)?.Dispose();
        }
        catch (System.ComponentModel.Win32Exception w32) when (w32.NativeErrorCode == 1223)
        {
            // Windows' UAC elevation prompt was cancelled by the user: not an error, just let them retry.
            SetPercent(0);
            SetMessage("ERROR", Loc.T("Het starten van de installer is geannuleerd. Klik op 'Download' om het opnieuw te proberen."));
            return;
        }
        catch (Exception ex)
        {
            SetPercent(0);
            SetMessage("ERROR", Loc.F("De installer kon niet worden gestart:\n{0}\n\nHet bestand staat in:\n{1}", ex.Message, file));
            return;
        }

        // Set only after a successful start, so the caller can rely on it to mean the installer is
        // running.
        InstallerStarted = true;

        SetMessage("CHKMARK", Loc.T("De installer is gestart. SnelMenu wordt nu afgesloten, zodat de installatie kan worden voltooid."));
        // The pause keeps the final message readable before the dialog closes itself; the form may
        // have been closed by the user in the meantime.
        await Task.Delay(1500);
        if (!IsDisposed) Close();
    }
}

/// <summary>Shows the server's changelog text in a roomy window.</summary>
internal sealed class ChangelogForm : Form
{
    /// <summary>Fetch and show the changelog over the given owner window.
    /// Errors just show a message dialog, no UI left behind.</summary>
    public static async Task ShowFromServerAsync(Form owner, CancellationToken ct)
    {
        string? problem = null;
        string? log = null;
        try
        {
            // No progress reporter is passed, so this fetch shows no progress.
            var reply = UpdateClient.Parse(await UpdateClient.GetPageAsync(UpdateSettings.ChangelogUrl(), null, ct));
            if (reply.Kind == ReplyKind.Changelog) log = reply.Message;
            else if (reply.Kind == ReplyKind.Text) problem = reply.Message;
            else problem = Loc.T("De update-website gaf een onverwacht antwoord bij het ophalen van de changelog.");
        }
        catch (OperationCanceledException)
        {
            // Unlike UpdateForm, any cancellation here ends silently, whatever its source.
            return; // owner/app is closing
        }
        catch (UpdateException ex)
        {
            problem = ex.Message;
        }
        catch (Exception ex)
        {
            problem = Loc.F("Onverwachte fout:\n{0}", ex.Message);
        }

        // Nothing is shown over an owner that closed while the fetch was running.
        if (owner.IsDisposed) return;
        if (log is not null)
        {
            using var dlg = new ChangelogForm(log) { TopMost = owner.TopMost };
            dlg.ShowDialog(owner);
        }
        else
        {
            // Falls back to a general message when neither a changelog nor a problem text was set.
            MessageDialog.Show(owner, Loc.T("Changelog"), problem ?? Loc.T("De changelog kon niet worden opgehaald."),
                DialogKind.Error, false);
        }
    }

    public ChangelogForm(string text)
    {
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        Text = Loc.T("Changelog");
        Icon = Program.AppIcon;
        Font = SystemFonts.MessageBoxFont!;
        MinimizeBox = false;
        MaximizeBox = true;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(600, 440);
        MinimumSize = new Size(380, 260);

        // Existing CRLF pairs are first collapsed to LF, so the second replace does not turn them
        // into CR CR LF. The monospaced font keeps column-aligned changelog text lined up.
        var box = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            Dock = DockStyle.Fill,
            BackColor = SystemColors.Window,
            Font = new Font("Consolas", 10f),
            // Normalise the line endings to CRLF for the edit control.
            Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n"),
            Margin = new Padding(12, 12, 12, 6),
            TabStop = false,
        };

        var close = new Button
        {
            Text = Loc.T("Sluiten"),
            DialogResult = DialogResult.OK,
            AutoSize = true,
            MinimumSize = new Size(90, 30),
            Anchor = AnchorStyles.Right,
            Margin = new Padding(12, 6, 12, 12),
        };

        // Row 0 takes all remaining height for the text, and row 1 sizes itself to the button, so
        // the text area grows as the window is resized.
        var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2 };
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        layout.Controls.Add(box, 0, 0);
        layout.Controls.Add(close, 0, 1);
        Controls.Add(layout);

        // Both Enter and Escape close the viewer.
        AcceptButton = close;
        CancelButton = close;

        // Start with the caret at the top, no text selected.
        Shown += (_, _) => box.Select(0, 0);
    }
}

/// <summary>
/// Update notice: the user can download the found update now or postpone it.
/// </summary>
internal sealed class UpdateNoticeForm : Form
{
    /// <summary>
    /// False unless the Download button was clicked; closing through the title bar or with Escape
    /// leaves it false.
    /// </summary>
    public bool Accepted { get; private set; }

    private readonly Button _btnChangelog;
    // The changelog fetch can be in flight when the user accepts or closes; cancel it on close so the
    // disposed form and its fetch do not touch the UI.
    private readonly CancellationTokenSource _cts = new();

    public UpdateNoticeForm(string versionLine)
    {
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        Text = Loc.T("SnelMenu - Update beschikbaar");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = true;
        TopMost = true;
        StartPosition = FormStartPosition.CenterScreen;
        Icon = Program.AppIcon;
        Font = SystemFonts.MessageBoxFont!;
        ClientSize = new Size(450, 176);

        var picIcon = new PictureBox
        {
            Image = Program.LogoBitmap(),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(48, 48),
            Location = new Point(20, 20),
        };

        var lblTitle = new Label
        {
            Text = Loc.T("Er is een update voor SnelMenu beschikbaar"),
            Font = new Font(Font.FontFamily, 11f, FontStyle.Bold),
            AutoSize = false,
            Location = new Point(84, 20),
            Size = new Size(350, 24),
        };

        var lblVersion = new Label
        {
            Text = versionLine,
            AutoSize = false,
            Location = new Point(84, 50),
            Size = new Size(350, 44),
        };

        var lblAsk = new Label
        {
            Text = Loc.T("Wil je de nieuwe versie nu downloaden?"),
            AutoSize = false,
            Location = new Point(84, 100),
            Size = new Size(350, 20),
        };

        var btnYes = new Button { Text = Loc.T("Downloaden"), Location = new Point(224, 132), Size = new Size(110, 30) };
        btnYes.Click += (_, _) => { Accepted = true; Close(); };

        var btnNo = new Button { Text = Loc.T("Later"), Location = new Point(342, 132), Size = new Size(90, 30) };
        btnNo.Click += (_, _) => { Accepted = false; Close(); };

        _btnChangelog = new Button { Text = Loc.T("Changelog"), Location = new Point(84, 132), Size = new Size(110, 30) };
        // The button stays disabled during the fetch, so repeated clicks cannot start overlapping
        // fetches or open several viewers.
        _btnChangelog.Click += async (_, _) =>
        {
            _btnChangelog.Enabled = false;
            try { await ChangelogForm.ShowFromServerAsync(this, _cts.Token); }
            finally { if (!IsDisposed) _btnChangelog.Enabled = true; }
        };

        Controls.AddRange([picIcon, lblTitle, lblVersion, lblAsk, _btnChangelog, btnYes, btnNo]);
        // Enter and Escape both pick "Later", so a stray key press never starts a download.
        AcceptButton = btnNo;
        CancelButton = btnNo;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Cancelling makes a pending changelog fetch return without showing anything over the
        // closing form.
        _cts.Cancel();
        base.OnFormClosing(e);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) _cts.Dispose();
        base.Dispose(disposing);
    }
}

/// <summary>Shared update settings.</summary>
internal static class UpdateSettings
{
    /// <summary>
    /// An environment variable can replace the base address. Every builder below appends its
    /// parameters with '&amp;', so the base must already contain a query string.
    /// </summary>
    public static string BaseUrl => Environment.GetEnvironmentVariable("SNELMENU_UPDATE_URL") ?? "https://www.updates.example/notemplate.php?p=11";
    public const string AuthorPageUrl = "https://www.updates.example/?p=59";

    /// <summary>
    /// Both values are sent unchanged as query parameters in the check and changelog requests.
    /// </summary>
    public const int ProgId = 3;
    public const int VersionId = 33;

    /// <summary>
    /// The current language code is added as a query parameter; DocumentationUrlFor adds an anchor
    /// after it, so " #faq " becomes "...#faq".
    /// </summary>
    public static string DocumentationUrl => "https://www.updates.example/?p=59&sub=documentatie&lang=" + Loc.Language;

    // Documentation page with an optional anchor; an empty anchor keeps the general page.
    public static string DocumentationUrlFor(string anchor) =>
        string.IsNullOrWhiteSpace(anchor) ? DocumentationUrl : DocumentationUrl + "#" + anchor.Trim().TrimStart('#');

    /// <summary>
    /// Shown in UpdateForm's warning row when the alpha or beta channel is on.
    /// </summary>
    public static string UnstableWarning => Loc.T("Let op: alpha- en beta-versies zijn testversies en kunnen onstabiel zijn.");

    /// <summary>
    /// Example: alpha on, beta off, English gives the base address +
    /// "&amp;progid=3&amp;actie=versiecontrole&amp;versie=33&amp;alpha=1&amp;taal=en". When both
    /// channels are on, beta comes before alpha.
    /// </summary>
    public static string CheckUrl(bool alpha, bool beta) =>
        $"{BaseUrl}&progid={ProgId}&actie=versiecontrole&versie={VersionId}" +
        (beta ? "&beta=1" : "") + (alpha ? "&alpha=1" : "") + LanguageParam;

    public static string ChangelogUrl() =>
        $"{BaseUrl}&progid={ProgId}&actie=changelog&versie={VersionId}" + LanguageParam;

    /// <summary>
    /// Dutch is the default, so no parameter is added for it.
    /// </summary>
    public static string LanguageParam => Loc.IsEnglish ? "&taal=en" : "";

    public static readonly Color WarningColor = Color.FromArgb(176, 96, 0);
    public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);
}
