using System.Diagnostics;

namespace SnelMenu;

/// <summary>
/// Het tabblad Menu-indeling: de lijst met alle menu-items (de items van een submenu ingesprongen
/// eronder), de knoppenbalk en de velden van het geselecteerde item. Alles werkt op de werkkopie.
/// </summary>
internal sealed partial class SettingsForm
{
    /// <summary>Eén regel van de lijst: het item, de lijst waarin het staat, het submenu daarvan en de diepte.</summary>
    private sealed record Entry(MenuItemConfig Item, List<MenuItemConfig> Parent, MenuItemConfig? Owner, int Depth);

    // De vensterstijlen in de volgorde van de keuzelijst Venster.
    private static readonly ProcessWindowStyle[] Styles =
        [ProcessWindowStyle.Normal, ProcessWindowStyle.Minimized, ProcessWindowStyle.Maximized, ProcessWindowStyle.Hidden];

    private readonly ListView _list = new()
    {
        Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false,
        MultiSelect = true, HeaderStyle = ColumnHeaderStyle.None,
    };
    private readonly HashSet<MenuItemConfig> _selected = [];
    private List<Entry> _rows = [];
    private bool _showTargets = true;
    // True terwijl de lijst of de velden gevuld worden: dan geen wijzigingen terugschrijven.
    private bool _loading;

    private readonly TextBox _txtName = Box(), _txtDescription = Box(), _txtTarget = Box(), _txtArguments = Box(), _txtWorkDir = Box(), _txtIcon = Box();
    private readonly ComboBox _cmbWindow = new() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
    private readonly Label _lblHidden = Note(Loc.T("Let op: bij 'Verborgen' is het venster van het programma niet zichtbaar. " +
        "Je kunt het dan alleen nog via Taakbeheer (Ctrl+Shift+Esc) weer zien of afsluiten."));
    private readonly CheckBox _chkItemAdmin = Check(Loc.T("Als administrator uitvoeren"));
    private readonly CheckBox _chkBold = Check(Loc.T("Vetgedrukt in het menu"));
    /// <summary>De knoppen onder het icoonveld: icoon uit een bestand, ingebouwd icoon, bestand kiezen; ze lopen door op de volgende regel.</summary>
    private readonly FlowLayoutPanel _iconButtons = new() { AutoSize = true, WrapContents = true, Margin = Padding.Empty };
    private readonly PictureBox _preview = new() { Size = new Size(24, 24), SizeMode = PictureBoxSizeMode.CenterImage };
    private GroupBox _itemGroup = null!;
    // Velden voor elk item behalve een scheidingslijn, en velden die alleen een gewoon item heeft.
    private Control[] _commonFields = [], _runFields = [];

    /// <summary>Het enige geselecteerde item, of null bij geen of meerdere.</summary>
    internal MenuItemConfig? Current => _selected.Count == 1 ? _selected.First() : null;

    private void BuildMenuPage()
    {
        var targets = Tool("◉", Loc.T("Doelen/commando's in de lijst tonen of verbergen"), () =>
        {
            _showTargets = !_showTargets;
            SizeColumns();
        });
        targets.CheckOnClick = targets.Checked = true;
        var toolbar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
        toolbar.Items.AddRange(
        [
            Tool("+", Loc.T("Item toevoegen (in het geselecteerde submenu, anders direct eronder)"), AddItem),
            Tool("—", Loc.T("Scheidingslijn toevoegen"), AddSeparator),
            Tool("▤", Loc.T("Submenu toevoegen"), AddSubmenu),
            Tool("❐", Loc.T("Geselecteerd item klonen (kopie direct eronder)"), CloneSelected),
            Tool("✕", Loc.T("Verwijderen (houd Ctrl of Shift ingedrukt om meerdere items te selecteren)"), DeleteClicked),
            new ToolStripSeparator(),
            Tool("▲", Loc.T("Omhoog (ook meerdere geselecteerde items tegelijk)"), MoveUp),
            Tool("▼", Loc.T("Omlaag (ook meerdere geselecteerde items tegelijk)"), MoveDown),
            Tool("◀", Loc.T("Uit het submenu halen (een niveau omhoog; ook voor meerdere items)"), MoveOut),
            Tool("▶", Loc.T("In het submenu erboven plaatsen (ook voor meerdere items)"), MoveIn),
            new ToolStripSeparator(),
            targets,
        ]);

        _list.Columns.Add("");
        _list.Columns.Add("");
        _list.Resize += (_, _) => SizeColumns();
        _list.SelectedIndexChanged += (_, _) =>
        {
            if (_loading) return;
            _selected.Clear();
            foreach (int i in _list.SelectedIndices) _selected.Add(_rows[i].Item);
            ShowSelection();
        };
        var left = new Panel { Dock = DockStyle.Fill, Margin = Padding.Empty };
        left.Controls.Add(_list);
        left.Controls.Add(toolbar);

        _cmbWindow.Items.AddRange([Loc.T("Normaal"), Loc.T("Geminimaliseerd"), Loc.T("Gemaximaliseerd"), Loc.T("Verborgen")]);
        _lblHidden.ForeColor = UpdateSettings.WarningColor;
        Label hint = Note(Loc.T("Zo ziet het icoon er in het menu uit."));
        _lblHidden.MaximumSize = hint.MaximumSize = new Size(300, 0);
        _iconButtons.Controls.Add(Push(Loc.T("Icoon kiezen..."), ChooseIcon));
        _iconButtons.Controls.Add(Push(Loc.T("Ingebouwde iconen..."), ChooseBuiltInIcon));
        _iconButtons.Controls.Add(Push(Loc.T("Bladeren..."), () => BrowseFile(_txtIcon, Loc.T("Kies een icoon"),
            Loc.T("Iconen en afbeeldingen|*.ico;*.png;*.bmp;*.jpg;*.exe;*.dll|Alle bestanden|*.*"))));
        TableLayoutPanel targetRow = FillRow(_txtTarget, Push(Loc.T("Bestand..."), () => BrowseFile(_txtTarget, Loc.T("Kies een programma of bestand"))), Push(Loc.T("Map..."), () => BrowseFolder(_txtTarget)));
        TableLayoutPanel workRow = FillRow(_txtWorkDir, Push(Loc.T("Bladeren..."), () => BrowseFolder(_txtWorkDir)));
        _commonFields = [_txtName, _txtDescription, _chkBold, _txtIcon, _iconButtons];
        _runFields = [targetRow, _txtArguments, workRow, _cmbWindow, _chkItemAdmin];

        _txtName.TextChanged += (_, _) => Edit(i => i.Name = _txtName.Text);
        _txtDescription.TextChanged += (_, _) => Edit(i => i.Description = _txtDescription.Text);
        _txtTarget.TextChanged += (_, _) => Edit(i => i.Target = _txtTarget.Text, iconChanged: true);
        _txtArguments.TextChanged += (_, _) => Edit(i => i.Arguments = _txtArguments.Text);
        _txtWorkDir.TextChanged += (_, _) => Edit(i => i.WorkingDirectory = _txtWorkDir.Text);
        _cmbWindow.SelectedIndexChanged += (_, _) =>
        {
            _lblHidden.Visible = _cmbWindow.SelectedIndex == 3;
            Edit(i => i.WindowStyle = Styles[_cmbWindow.SelectedIndex]);
        };
        _chkItemAdmin.CheckedChanged += (_, _) => Edit(i => i.RunAsAdministrator = _chkItemAdmin.Checked);
        _chkBold.CheckedChanged += (_, _) => Edit(i => i.Bold = _chkBold.Checked);
        _txtIcon.TextChanged += (_, _) => Edit(i => i.Icon = _txtIcon.Text.Trim(), iconChanged: true);

        var grid = Table(2);
        grid.Dock = DockStyle.Fill;
        grid.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 100);
        int row = 0;
        void Add(string? label, Control field)
        {
            if (label != null) grid.Controls.Add(Note(label), 0, row);
            grid.Controls.Add(field, 1, row++);
        }
        Add(Loc.T("Naam:"), _txtName);
        Add(Loc.T("Beschrijving:"), _txtDescription);
        Add(Loc.T("Doel:"), targetRow);
        Add(Loc.T("Argumenten:"), _txtArguments);
        Add(Loc.T("Werkmap:"), workRow);
        Add(Loc.T("Venster:"), _cmbWindow);
        Add(null, _lblHidden);
        Add(null, _chkItemAdmin);
        Add(null, _chkBold);
        Add(Loc.T("Icoon:"), _txtIcon);
        Add(null, _iconButtons);
        Add(null, Row(_preview, hint));

        var page = Table(2);
        page.Dock = DockStyle.Fill;
        page.AutoSize = false;
        page.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 42);
        page.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 58);
        page.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        page.Controls.Add(left, 0, 0);
        page.Controls.Add(_itemGroup = Group(Loc.T("Geselecteerd item"), grid), 1, 0);
        _menuPage.Padding = new Padding(6);
        _menuPage.Controls.Add(page);
        RefreshList();
    }

    // --- De bewerkingen op de lijst (zonder vragen; de knoppen vragen eerst waar nodig) ---

    /// <summary>Selecteert precies deze items en toont de lijst opnieuw.</summary>
    internal void SelectItems(params MenuItemConfig[] items)
    {
        _selected.Clear();
        _selected.UnionWith(items);
        RefreshList();
    }

    internal void AddItem() => Insert(new MenuItemConfig { Name = Loc.T("Nieuw item") }, intoSubmenu: true);

    internal void AddSeparator() => Insert(new MenuItemConfig { Type = ItemType.Separator });

    internal void AddSubmenu() => Insert(new MenuItemConfig { Type = ItemType.Submenu, Name = Loc.T("Nieuw submenu") });

    /// <summary>Een kopie van het geselecteerde item (met alles erin) direct eronder.</summary>
    internal void CloneSelected()
    {
        if (Current is not { } item) return;
        MenuItemConfig copy = new AppConfig { Items = { item } }.Clone().Items[0];
        if (copy.Type != ItemType.Separator) copy.Name += Loc.T(" (kopie)");
        List<MenuItemConfig> parent = EntryOf(item).Parent;
        parent.Insert(parent.IndexOf(item) + 1, copy);
        SelectItems(copy);
    }

    /// <summary>De vraag vóór het verwijderen, met het aantal items dat in de submenu's meegaat.</summary>
    internal string DeleteQuestion()
    {
        List<Entry> top = TopSelected();
        int nested = top.Sum(r => Count(r.Item.Items));
        string text = top.Count == 1
            ? Loc.T("Weet je zeker dat je dit item wilt verwijderen?")
            : Loc.F("Weet je zeker dat je de {0} geselecteerde items wilt verwijderen?", top.Count);
        return nested == 0 ? text : text + Loc.F("\n\nLet op: een submenu wordt samen met alles erin verwijderd ({0} onderliggende item(s)).", nested);
    }

    /// <summary>Verwijdert de geselecteerde items; daarna is de regel op hun plek geselecteerd.</summary>
    internal void DeleteSelected()
    {
        List<Entry> top = TopSelected();
        if (top.Count == 0) return;
        int first = _rows.IndexOf(top[0]);
        foreach (Entry r in top) r.Parent.Remove(r.Item);
        List<Entry> rest = Flatten(_work.Items, null, 0).ToList();
        SelectItems(rest.Count == 0 ? [] : [rest[Math.Min(first, rest.Count - 1)].Item]);
    }

    internal void MoveUp() => Shift(-1);

    internal void MoveDown() => Shift(1);

    /// <summary>Zet de geselecteerde items direct onder het submenu waar ze in staan.</summary>
    internal void MoveOut()
    {
        // Van onder naar boven, zodat items uit hetzelfde submenu hun volgorde houden.
        foreach (Entry r in Enumerable.Reverse(TopSelected()))
        {
            if (r.Owner == null) continue;
            List<MenuItemConfig> outer = EntryOf(r.Owner).Parent;
            r.Parent.Remove(r.Item);
            outer.Insert(outer.IndexOf(r.Owner) + 1, r.Item);
        }
        RefreshList();
    }

    /// <summary>Zet elk geselecteerd item achteraan in het submenu direct erboven (als dat er is en zelf niet geselecteerd is).</summary>
    internal void MoveIn()
    {
        foreach (Entry r in TopSelected())
        {
            int i = r.Parent.IndexOf(r.Item);
            if (i == 0 || r.Parent[i - 1] is not { Type: ItemType.Submenu } sub || _selected.Contains(sub)) continue;
            r.Parent.RemoveAt(i);
            sub.Items.Add(r.Item);
        }
        RefreshList();
    }

    /// <summary>Een nieuw item: in het geselecteerde submenu (als dat mag), anders direct onder de selectie, anders onderaan.</summary>
    private void Insert(MenuItemConfig item, bool intoSubmenu = false)
    {
        Entry? last = SelectedEntries().LastOrDefault();
        if (intoSubmenu && Current is { Type: ItemType.Submenu } sub) sub.Items.Add(item);
        else if (last != null) last.Parent.Insert(last.Parent.IndexOf(last.Item) + 1, item);
        else _work.Items.Add(item);
        SelectItems(item);
    }

    /// <summary>Schuift elk geselecteerd item een plek op binnen zijn eigen lijst; een blok aan de rand blijft staan.</summary>
    private void Shift(int step)
    {
        foreach (List<MenuItemConfig> list in _rows.Select(r => r.Item.Items).Prepend(_work.Items))
            for (int k = 0; k < list.Count; k++)
            {
                int i = step < 0 ? k : list.Count - 1 - k, j = i + step;
                if (j >= 0 && j < list.Count && _selected.Contains(list[i]) && !_selected.Contains(list[j]))
                    (list[i], list[j]) = (list[j], list[i]);
            }
        RefreshList();
    }

    private IEnumerable<Entry> SelectedEntries() => _rows.Where(r => _selected.Contains(r.Item));

    /// <summary>De geselecteerde regels zonder die in een geselecteerd submenu (die gaan met dat submenu mee).</summary>
    private List<Entry> TopSelected() => SelectedEntries().Where(r => !Owners(r).Any(_selected.Contains)).ToList();

    private IEnumerable<MenuItemConfig> Owners(Entry entry)
    {
        for (MenuItemConfig? o = entry.Owner; o != null; o = EntryOf(o).Owner) yield return o;
    }

    private Entry EntryOf(MenuItemConfig item) => _rows.First(r => r.Item == item);

    private static int Count(List<MenuItemConfig> items) => items.Sum(i => 1 + Count(i.Items));

    private static IEnumerable<Entry> Flatten(List<MenuItemConfig> list, MenuItemConfig? owner, int depth) =>
        list.SelectMany(i => Flatten(i.Items, i, depth + 1).Prepend(new Entry(i, list, owner, depth)));

    // --- De lijst en de velden tonen ---

    /// <summary>Bouwt de lijst opnieuw op uit de werkkopie en houdt de selectie vast.</summary>
    private void RefreshList()
    {
        _rows = Flatten(_work.Items, null, 0).ToList();
        _selected.IntersectWith(_rows.Select(r => r.Item));
        _loading = true;
        _list.BeginUpdate();
        _list.Items.Clear();
        foreach (Entry r in _rows)
            _list.Items.Add(new ListViewItem(Texts(r)) { Selected = _selected.Contains(r.Item) });
        _list.EndUpdate();
        _loading = false;
        int first = _rows.FindIndex(r => _selected.Contains(r.Item));
        if (first >= 0) _list.EnsureVisible(first);
        ShowSelection();
    }

    /// <summary>Naam (ingesprongen per niveau) en doel van een regel.</summary>
    private static string[] Texts(Entry r)
    {
        string indent = new(' ', r.Depth * 5);
        MenuItemConfig item = r.Item;
        if (item.Type == ItemType.Separator) return [indent + new string('─', 10), ""];
        string name = item.Name.Trim().Length > 0 ? item.Name : Loc.T("(naamloos)");
        return [indent + name, item.Type == ItemType.Submenu ? Loc.T("(submenu)") : item.Target];
    }

    private void SizeColumns()
    {
        int width = Math.Max(0, _list.ClientSize.Width - 4);
        _list.Columns[0].Width = _showTargets ? width * 11 / 20 : width;
        _list.Columns[1].Width = _showTargets ? width - _list.Columns[0].Width : 0;
    }

    /// <summary>Zet het geselecteerde item in de velden; bij geen of meerdere items zijn ze uitgeschakeld.</summary>
    private void ShowSelection()
    {
        MenuItemConfig? item = Current;
        _itemGroup.Text = _selected.Count > 1 ? Loc.F("{0} items geselecteerd", _selected.Count) : Loc.T("Geselecteerd item");
        _loading = true;
        _txtName.Text = item?.Name ?? "";
        _txtDescription.Text = item?.Description ?? "";
        _txtTarget.Text = item?.Target ?? "";
        _txtArguments.Text = item?.Arguments ?? "";
        _txtWorkDir.Text = item?.WorkingDirectory ?? "";
        _cmbWindow.SelectedIndex = Math.Max(0, Array.IndexOf(Styles, item?.WindowStyle ?? ProcessWindowStyle.Normal));
        _chkItemAdmin.Checked = item?.RunAsAdministrator == true;
        _chkBold.Checked = item?.Bold == true;
        _txtIcon.Text = item?.Icon ?? "";
        _loading = false;
        foreach (Control c in _commonFields) c.Enabled = item != null && item.Type != ItemType.Separator;
        foreach (Control c in _runFields) c.Enabled = item?.Type == ItemType.Item;
        UpdatePreview();
    }

    /// <summary>Schrijft een veld terug in het geselecteerde item en werkt zijn regel in de lijst bij.</summary>
    private void Edit(Action<MenuItemConfig> apply, bool iconChanged = false)
    {
        if (_loading || Current is not { } item) return;
        apply(item);
        string[] texts = Texts(EntryOf(item));
        ListViewItem line = _list.Items[_rows.FindIndex(r => r.Item == item)];
        line.Text = texts[0];
        line.SubItems[1].Text = texts[1];
        if (iconChanged) UpdatePreview();
    }

    /// <summary>Tekent het icoon zoals het menu het toont; steeds een eigen afbeelding (die van IconProvider blijft in diens cache).</summary>
    private void UpdatePreview()
    {
        Image? old = _preview.Image;
        _preview.Image = null;
        old?.Dispose();
        if (Current is not { Type: not ItemType.Separator } item) return;
        try
        {
            _preview.Image = item.Icon.Trim().Length > 0 ? IconProvider.FromSpec(item.Icon.Trim())
                : IconProvider.GetMenuImage(item) is { } cached ? new Bitmap(cached) : null;
        }
        catch { /* geen bruikbaar icoon: geen voorbeeld */ }
    }

    // --- De knoppen ---

    private void DeleteClicked()
    {
        if (_selected.Count == 0) return;
        if (_chkConfirmDelete.Checked
            && MessageDialog.Show(this, Loc.T("Verwijderen"), DeleteQuestion(), DialogKind.Question, yesNo: true) != DialogResult.Yes)
            return;
        DeleteSelected();
    }

    private void BrowseFile(TextBox box, string title, string filter = "")
    {
        using var dlg = new OpenFileDialog { Title = title, Filter = filter };
        if (dlg.ShowDialog(this) == DialogResult.OK) box.Text = dlg.FileName;
    }

    private void BrowseFolder(TextBox box)
    {
        using var dlg = new FolderBrowserDialog { Description = Loc.T("Kies een map") };
        if (dlg.ShowDialog(this) == DialogResult.OK) box.Text = dlg.SelectedPath;
    }

    /// <summary>Opent de iconenkiezer op het huidige icoonbestand (of het doel); de keuze wordt het icoon.</summary>
    private void ChooseIcon()
    {
        if (Current is not { } item) return;
        var (file, index) = IconProvider.SplitIndex(item.Icon.Trim());
        if (file.Length == 0 || IconProvider.BuiltInName(file) != null) file = IconProvider.ResolveTarget(item.Target) ?? "";
        using var picker = new IconPickerForm(file, index);
        if (picker.ShowDialog(this) == DialogResult.OK && picker.SelectedSpec is { } spec) _txtIcon.Text = spec;
    }

    /// <summary>Opent de kiezer voor ingebouwde iconen; de keuze wordt het icoon als "builtin:naam".</summary>
    private void ChooseBuiltInIcon()
    {
        if (Current is null) return;
        using var picker = new BuiltInIconForm(_txtIcon.Text);
        if (picker.ShowDialog(this) == DialogResult.OK && picker.SelectedName is { } name) _txtIcon.Text = IconProvider.BuiltInSpec(name);
    }

    private static TextBox Box() => new() { Anchor = AnchorStyles.Left | AnchorStyles.Right };

    private static Button Push(string text, Action click)
    {
        var b = new Button { Text = text, AutoSize = true };
        b.Click += (_, _) => click();
        return b;
    }

    private static ToolStripButton Tool(string glyph, string tip, Action click)
    {
        var b = new ToolStripButton(glyph) { ToolTipText = tip, DisplayStyle = ToolStripItemDisplayStyle.Text };
        b.Click += (_, _) => click();
        return b;
    }

    /// <summary>Een regel waarvan het eerste element de breedte opvult.</summary>
    private static TableLayoutPanel FillRow(params Control[] cells)
    {
        TableLayoutPanel t = Row(cells);
        t.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 100);
        return t;
    }
}
