namespace SnelMenu;

/// <summary>
/// Het instellingenvenster, deel opslag: de opslaglocatie van config.json (verplaatsen gebeurt direct)
/// en back-up / herstel van de werkkopie.
/// </summary>
internal sealed partial class SettingsForm
{
    private readonly Label _lblStorage = Note("");
    /// <summary>Staat onder "Automatisch starten" in de draagbare modus, waarin die optie uit staat.</summary>
    private readonly Label _lblPortableNote = Note(Loc.T("Niet beschikbaar bij een draagbare installatie: het pad naar SnelMenu verandert per computer of USB-stick."));

    /// <summary>De groep "Opslaglocatie van de instellingen" op het tabblad Programma-instellingen.</summary>
    private GroupBox BuildStorageGroup()
    {
        var move = new Button { Text = Loc.T("Verplaatsen..."), AutoSize = true };
        move.Click += (_, _) => MoveStorage();
        return Group(Loc.T("Opslaglocatie van de instellingen"),
            Note(Loc.T("Standaard staat het configuratiebestand in je gebruikersprofiel. Draagbaar gebruik betekent: config.json staat in dezelfde map als SnelMenu.exe. " +
                 "Verplaatsen gebeurt direct; niet-opgeslagen wijzigingen in dit venster worden bij Opslaan naar de nieuwe plek geschreven.")),
            _lblStorage, move);
    }

    /// <summary>Toont waar de instellingen nu staan; draagbaar kan automatisch starten niet en staat het uit.</summary>
    private void ShowStorage()
    {
        StorageMode mode = ConfigStorage.Mode;
        string name = mode switch
        {
            StorageMode.Portable => Loc.T("draagbaar (in dezelfde map als het programma)"),
            StorageMode.Custom => Loc.T("eigen map"),
            _ => Loc.T("standaard (gebruikersprofiel)"),
        };
        _lblStorage.Text = Loc.F("Nu opgeslagen: {0}\n{1}", name, AppConfig.ConfigPath);
        _chkStartWithWindows.Enabled = mode != StorageMode.Portable;
        if (mode == StorageMode.Portable) _chkStartWithWindows.Checked = false;
        _lblPortableNote.Visible = mode == StorageMode.Portable;
    }

    private void MoveStorage()
    {
        using var dlg = new StorageLocationForm();
        if (dlg.ShowDialog(this) != DialogResult.OK) return;
        string title = Loc.T("Opslaglocatie");
        string target = Path.Combine(ConfigStorage.FolderFor(dlg.Mode, dlg.Folder), "config.json");
        if (ConfigStorage.SamePath(target, AppConfig.ConfigPath))
        {
            MessageDialog.Show(this, title, Loc.T("De instellingen staan al op die plek."), DialogKind.Info);
            return;
        }
        if (File.Exists(target) && MessageDialog.Show(this, title,
                Loc.F("Op de nieuwe plek staat al een configuratiebestand:\n{0}\n\nOverschrijven met je huidige instellingen?", target),
                DialogKind.Question, yesNo: true) != DialogResult.Yes)
            return;
        string? error = ConfigStorage.Move(dlg.Mode, dlg.Folder);
        ShowStorage();
        if (error != null)
            MessageDialog.Show(this, title, Loc.F("Verplaatsen is niet gelukt. Alles staat nog op de oude plek.\n\n{0}", error), DialogKind.Error);
        else
            ShowDone(title, Loc.F("De instellingen zijn verplaatst naar:\n{0}", target), target);
    }

    /// <summary>De knop "Back-up / herstel" linksonder; zijn menu opent erboven.</summary>
    private Button BuildBackupButton()
    {
        var button = new Button { Text = Loc.T("Back-up / herstel  ▲"), AutoSize = true, MinimumSize = new Size(0, 30) };
        var menu = new ContextMenuStrip();
        menu.Items.Add(Loc.T("Instellingen exporteren (back-up maken)..."), null, (_, _) => Export());
        menu.Items.Add(Loc.T("Instellingen inladen (herstellen)..."), null, (_, _) => Import());
        button.Click += (_, _) => menu.Show(button, Point.Empty, ToolStripDropDownDirection.AboveRight);
        Disposed += (_, _) => menu.Dispose();
        return button;
    }

    private void Export()
    {
        using var dlg = new SaveFileDialog { Title = Loc.T("Instellingen exporteren"), Filter = Loc.T("SnelMenu-instellingen (*.json)|*.json|Alle bestanden (*.*)|*.*"), DefaultExt = "json" };
        if (dlg.ShowDialog(this) != DialogResult.OK) return;
        string? error = ExportTo(dlg.FileName);
        if (error != null)
            MessageDialog.Show(this, Loc.T("Exporteren mislukt"), Loc.F("De instellingen konden niet worden opgeslagen:\n{0}", error), DialogKind.Error);
        else
            ShowDone(Loc.T("Exporteren"), Loc.F("De instellingen zijn geëxporteerd naar:\n{0}", dlg.FileName), dlg.FileName);
    }

    private void Import()
    {
        using var dlg = new OpenFileDialog { Title = Loc.T("Instellingen inladen"), Filter = Loc.T("SnelMenu-instellingen (*.json)|*.json|Alle bestanden (*.*)|*.*") };
        if (dlg.ShowDialog(this) != DialogResult.OK) return;
        string? error = ImportFrom(dlg.FileName);
        if (error != null)
            MessageDialog.Show(this, Loc.T("Inladen mislukt"), Loc.F("Het bestand kon niet worden gelezen:\n{0}\n\n{1}", dlg.FileName, error), DialogKind.Error);
        else
            MessageDialog.Show(this, Loc.T("Inladen"), Loc.F("De instellingen zijn ingeladen uit:\n{0}\n\nKlik na het sluiten van deze melding op Opslaan om ze te gebruiken of op Annuleren om ze te verwerpen.", dlg.FileName), DialogKind.Success);
    }

    /// <summary>Schrijft de werkkopie, met wat er in de velden staat, naar een bestand. Geeft de fout of null.</summary>
    internal string? ExportTo(string path)
    {
        ApplyControls();
        try
        {
            File.WriteAllText(path, _work.ToJson());
            return null;
        }
        catch (Exception ex) { return ex.Message; }
    }

    /// <summary>Leest een bestand in de werkkopie (pas na Opslaan in gebruik). Geeft de fout of null; bij een fout verandert niets.</summary>
    internal string? ImportFrom(string path)
    {
        AppConfig loaded;
        try { loaded = AppConfig.Parse(File.ReadAllText(path)); }
        catch (Exception ex) { return ex.Message; }
        _work.Settings = loaded.Settings;
        _work.Items = loaded.Items;
        LoadControls();
        RefreshList();
        return null;
    }

    /// <summary>Melding na een geslaagde actie, met de knoppen Map openen (selecteert het bestand) en Sluiten.</summary>
    private void ShowDone(string title, string text, string file)
    {
        if (MessageDialog.Show(this, title, text, DialogKind.Success, true, Loc.T("Map openen"), Loc.T("Sluiten")) == DialogResult.Yes)
            WebLinks.RevealFile(file);
    }
}
