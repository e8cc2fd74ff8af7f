namespace SnelMenu;

/// <summary>
/// Keuze van de opslaglocatie: standaard, draagbaar (naast SnelMenu.exe) of een andere map.
/// Het verplaatsen zelf doet de aanroeper met <see cref="ConfigStorage.Move"/>.
/// </summary>
internal sealed class StorageLocationForm : Form
{
    private readonly RadioButton _rbStandard = Radio(Loc.T("Standaard: in mijn gebruikersprofiel (AppData)"));
    private readonly RadioButton _rbPortable = Radio(Loc.T("Draagbaar: in dezelfde map als SnelMenu.exe"));
    private readonly RadioButton _rbCustom = Radio(Loc.T("Andere map:"));
    private readonly TextBox _txtFolder = new() { Width = 380 };

    /// <summary>De gekozen modus; geldig na Verplaatsen (DialogResult.OK).</summary>
    public StorageMode Mode => _rbPortable.Checked ? StorageMode.Portable : _rbCustom.Checked ? StorageMode.Custom : StorageMode.Standard;
    /// <summary>De gekozen map bij <see cref="StorageMode.Custom"/>.</summary>
    public string Folder => _txtFolder.Text.Trim();

    public StorageLocationForm()
    {
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        Text = Loc.T("Opslaglocatie van de instellingen");
        Icon = Program.AppIcon;
        Font = SystemFonts.MessageBoxFont!;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Padding = new Padding(12);

        // Draagbaar kan alleen als er in de map van het programma geschreven kan worden.
        bool portableOk = ConfigStorage.CanWrite(ConfigStorage.ExeFolder);
        _rbPortable.Enabled = portableOk;
        StorageMode mode = ConfigStorage.Mode;
        (mode switch { StorageMode.Portable => _rbPortable, StorageMode.Custom => _rbCustom, _ => _rbStandard }).Checked = true;
        if (mode == StorageMode.Custom) _txtFolder.Text = ConfigStorage.ConfigFolder;
        _txtFolder.TextChanged += (_, _) => _rbCustom.Checked = true;

        var browse = new Button { Text = Loc.T("Bladeren..."), AutoSize = true };
        browse.Click += (_, _) => Browse();
        var ok = new Button { Text = Loc.T("Verplaatsen"), AutoSize = true, MinimumSize = new Size(90, 30) };
        ok.Click += (_, _) => Confirm();
        var cancel = new Button { Text = Loc.T("Annuleren"), AutoSize = true, MinimumSize = new Size(90, 30), DialogResult = DialogResult.Cancel };
        AcceptButton = ok;
        CancelButton = cancel;
        var buttons = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right, Margin = new Padding(0, 12, 0, 0) };
        buttons.Controls.AddRange([ok, cancel]);
        var folderRow = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(20, 0, 0, 0) };
        folderRow.Controls.AddRange([_txtFolder, browse]);

        var table = new TableLayoutPanel { AutoSize = true, ColumnCount = 1, Dock = DockStyle.Fill };
        table.Controls.AddRange(
        [
            Note(Loc.T("Kies waar SnelMenu zijn configuratiebestand (config.json) bewaart. Het bestaande bestand wordt naar de nieuwe plek verplaatst."), 0),
            _rbStandard, Note(Loc.T("Aanbevolen voor een normale installatie."), 20),
            _rbPortable, Note(portableOk
                ? Loc.T("Handig voor een USB-stick of een eigen map: alles blijft bij elkaar. Je hebt in zo'n map wel schrijfrechten nodig.")
                : Loc.T("Niet beschikbaar: je hebt geen schrijfrechten in de programmamap (bijvoorbeeld Program Files). Start SnelMenu als administrator of kies een andere optie."), 20),
            _rbCustom, folderRow, Note(Loc.T("Bijvoorbeeld een map in OneDrive of op een andere schijf."), 20),
            buttons,
        ]);
        Controls.Add(table);
    }

    private void Browse()
    {
        using var dlg = new FolderBrowserDialog { Description = Loc.T("Kies de map voor het configuratiebestand"), SelectedPath = Folder };
        if (dlg.ShowDialog(this) == DialogResult.OK) _txtFolder.Text = dlg.SelectedPath;
    }

    private void Confirm()
    {
        if (Mode == StorageMode.Custom && !IsFullPath(Folder))
        {
            MessageDialog.Show(this, Text, Loc.T("Geef een volledig pad op, bijvoorbeeld D:\\Instellingen\\SnelMenu."), DialogKind.Warning);
            _txtFolder.Focus();
            return;
        }
        DialogResult = DialogResult.OK;
    }

    /// <summary>Een volledig pad: "C:\..." of "\\server\share" (niet "C:map" of "\map"); onder Mono op Linux "/...".</summary>
    private static bool IsFullPath(string path)
    {
        try
        {
            string root = Path.GetPathRoot(path) ?? "";
            return root.Length > 2 || (root == "/" && Path.DirectorySeparatorChar == '/');
        }
        catch (ArgumentException) { return false; }
    }

    private static RadioButton Radio(string text) => new() { Text = text, AutoSize = true, Margin = new Padding(3, 8, 3, 0) };

    private static Label Note(string text, int indent) => new()
    {
        Text = text,
        AutoSize = true,
        MaximumSize = new Size(480, 0),
        Margin = new Padding(indent, 2, 3, 4),
    };
}
