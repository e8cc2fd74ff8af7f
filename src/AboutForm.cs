namespace SnelMenu;

/// <summary>
/// Het venster "Over SnelMenu": versie, builddatum, maker, gebruikte onderdelen, de plek van
/// het configuratiebestand en de rechten waarmee SnelMenu draait.
/// </summary>
internal sealed class AboutForm : Form
{
    public AboutForm()
    {
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        Text = Loc.F("Over {0}", "SnelMenu");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Icon = Program.AppIcon;
        Font = SystemFonts.MessageBoxFont!;
        // Het venster past zich aan de inhoud aan (een lang configuratiepad breekt af).
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Padding = new Padding(20);

        var logo = new PictureBox
        {
            Image = Program.LogoBitmap(),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(64, 64),
            Margin = new Padding(0, 0, 16, 0),
        };

        var description = new Label
        {
            Text = Loc.T("Snelmenu in de systray om programma's, bestanden en mappen te openen."),
            AutoSize = true,
            MaximumSize = new Size(460, 0),
            Margin = new Padding(0, 0, 0, 14),
        };

        var rows = new TableLayoutPanel
        {
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            ColumnCount = 2,
            Margin = Padding.Empty,
        };
        rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

        string built = File.GetLastWriteTime(typeof(AboutForm).Assembly.Location).ToShortDateString();
        AddRow(rows, Loc.T("Versie:"), Value(BuildInfo.VersionDisplay));
        AddRow(rows, Loc.T("Gemaakt op:"), Value(built));
        AddRow(rows, Loc.T("Gemaakt door:"), Link(UpdateSettings.AuthorPageUrl, () => WebLinks.Open(UpdateSettings.AuthorPageUrl)));
        AddRow(rows, Loc.T("Met behulp van:"), Value(".NET Framework, Windows Forms, System.Text.Json"));
        AddRow(rows, Loc.T("Configuratie:"), Link(AppConfig.ConfigPath, () => WebLinks.RevealFile(AppConfig.ConfigPath)));
        AddRow(rows, Loc.T("Rechten:"), Value(AdminHelper.IsElevated() ? Loc.T("administrator") : Loc.T("standaard gebruiker")));

        var close = new Button
        {
            Text = Loc.T("Sluiten"),
            DialogResult = DialogResult.OK,
            AutoSize = true,
            MinimumSize = new Size(90, 30),
            Anchor = AnchorStyles.Right,
            Margin = new Padding(0, 18, 0, 0),
        };

        var text = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = Padding.Empty,
        };
        text.Controls.AddRange([description, rows]);

        Controls.Add(MessageDialog.IconLayout(logo, text, close));

        AcceptButton = close;
        CancelButton = close;
    }

    private static void AddRow(TableLayoutPanel rows, string label, Control value)
    {
        rows.Controls.Add(new Label { Text = label, AutoSize = true, Margin = new Padding(0, 2, 12, 6) });
        rows.Controls.Add(value);
    }

    private static Label Value(string text) =>
        new() { Text = text, AutoSize = true, MaximumSize = new Size(400, 0), Margin = new Padding(0, 2, 0, 6) };

    private static LinkLabel Link(string text, Action onClick)
    {
        var link = new LinkLabel { Text = text, AutoSize = true, MaximumSize = new Size(400, 0), Margin = new Padding(0, 2, 0, 6) };
        link.LinkClicked += (_, _) => onClick();
        return link;
    }
}
