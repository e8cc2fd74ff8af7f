using System.Drawing.Drawing2D;

namespace SnelMenu;

/// <summary>
/// Icon grid: vertically scrolling, grouped, with a bar above each group.
/// All layout coordinates are kept in absolute (content) space; painting subtracts
/// the scroll offset. Captions are cut off with an ellipsis where they do not fit.
/// </summary>
sealed class IconGrid : Control
{
    sealed class Item
    {
        public string Name = "";
        public Bitmap? Image;
        public Rectangle Rect;                   // absolute content coordinates
        public bool Match = true;
    }

    sealed class Group
    {
        public string Name = "";
        public List<Item> Items = new();
        public Rectangle BarRect;                // absolute content coordinates
        public bool Visible;
        public int MatchCount;
    }

    readonly List<Group> _groups = new();
    readonly VScrollBar _scrollBar = new VScrollBar { Dock = DockStyle.Right };
    Font _bold = null!;

    Item? _selected, _hover;
    int _current = -1;       // index into VisibleGroups — the group whose name is on screen
    int _contentH;           // full content height

    int _pad, _tileW, _tileH, _gap, _barH, _iconPx, _iconTop;
    int? _dpi;

    // Mono lacks Control.DeviceDpi: the screen's DPI, read once
    new int DeviceDpi => _dpi ??= ScreenDpi();

    int ScreenDpi()
    {
        using var g = CreateGraphics();
        return (int)g.DpiX;
    }

    // fires while the list scrolls, so the title bar can name the on-screen group
    public event EventHandler? CurrentGroupChanged;

    // fires when a filter change hides or reveals a group
    public event EventHandler? VisibleGroupsChanged;

    public IconGrid()
    {
        // Double buffering with all painting in WM_PAINT avoids flicker. Selectable and TabStop
        // let the grid take keyboard focus.
        SetStyle(ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.UserPaint |
                 ControlStyles.OptimizedDoubleBuffer |
                 ControlStyles.ResizeRedraw |
                 ControlStyles.StandardClick |
                 ControlStyles.StandardDoubleClick |
                 ControlStyles.Selectable, true);
        TabStop = true;
        BackColor = SystemColors.Window;
        Controls.Add(_scrollBar);
        // Scrolling repaints and re-evaluates which group is on screen.
        _scrollBar.ValueChanged += (_, _) => { Invalidate(); UpdateCurrentGroup(); };
    }

    public event EventHandler? SelectionChanged;

    /// <summary>Fires on a double-click on an icon.</summary>
    public event EventHandler? ItemActivated;

    /// <param name="items">name + icon pairs, already in the order they should be shown.</param>
    public void AddGroup(string name, IEnumerable<(string name, Bitmap? image)> items)
    {
        var g = new Group { Name = name };
        foreach (var (n, im) in items)
            g.Items.Add(new Item { Name = n, Image = im });
        _groups.Add(g);
    }

    /// <summary>
    /// Runs the empty filter. A group with no icons has no match, so it stays hidden.
    /// </summary>
    public void Build() => ApplyFilter("");

    public string? SelectedName => _selected?.Name;

    /// <summary>Visible groups, in order: name and the number of icons matching the filter.</summary>
    public List<(string name, int count)> VisibleGroups() =>
        _groups.Where(g => g.Visible).Select(g => (g.Name, g.MatchCount)).ToList();

    /// <summary>Index into VisibleGroups() of the group whose name is on screen, or -1.</summary>
    public int CurrentGroup => _current;

    /// <summary>
    /// Hide or show icons whose name does not contain the text — dashes count as spaces.
    /// A group with no matches disappears, title and all.
    /// An empty text restores everything.
    /// </summary>
    public void ApplyFilter(string text)
    {
        // Dashes become spaces on both sides, so "foo bar" also finds "foo-bar". Text that is
        // empty after trimming matches every icon.
        var f = text.Trim().Replace('-', ' ');
        foreach (var g in _groups)
        {
            g.MatchCount = 0;
            foreach (var it in g.Items)
            {
                it.Match = f.Length == 0 ||
                           it.Name.Replace('-', ' ').Contains(f, StringComparison.OrdinalIgnoreCase);
                if (it.Match) g.MatchCount++;
            }
            g.Visible = g.MatchCount > 0;
        }
        // The selection is kept while its icon still matches. It is cleared, with an event, only
        // when the filter hides it.
        if (_selected != null && !_selected.Match) { _selected = null; SelectionChanged?.Invoke(this, EventArgs.Empty); }
        // Tile rectangles are about to move, so the old hover target no longer applies.
        _hover = null;
        // Layout must run before the scroll reset and the group test, because both read the new
        // content height and bar positions.
        LayoutItems();                      // clamps the scroll range and repositions the scroll bar
        // Setting Value raises ValueChanged, so it is skipped when already at the top.
        if (_scrollBar.Value != 0) _scrollBar.Value = 0;
        // Computed indexes start at 0, so -1 never matches one, and the next call always raises
        // CurrentGroupChanged after a filter, even when the same index is on screen.
        _current = -1;
        UpdateCurrentGroup();               // fires CurrentGroupChanged via the group test below
        VisibleGroupsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Scales a 96-DPI pixel size to the device. At 144 DPI (s = 1.5), 112 becomes 168.
    /// </summary>
    static int Scaled(float v, float s) => (int)Math.Round(v * s);

    void LayoutItems()
    {
        float s = DeviceDpi / 96f;
        _pad      = Scaled(10, s);
        _tileW    = Scaled(112, s);
        _tileH    = Scaled(92, s);
        _gap      = Scaled(4, s);
        _barH     = Scaled(28, s);
        _iconPx   = Scaled(40, s);
        _iconTop  = Scaled(10, s);

        // The bold font follows Font and is rebuilt on every layout. The previous one is disposed
        // first.
        _bold?.Dispose();
        _bold = new Font(Font, FontStyle.Bold);

        // At least one tile wide, so a narrow window still lays out a single column instead of
        // zero.
        int usable = Math.Max(_tileW, ClientSize.Width - _scrollBar.Width - 2 * _pad);
        // The added gap accounts for the missing gap after the last column. At 96 DPI with usable
        // 500: (500 + 4) / (112 + 4) = 4 columns.
        int cols = Math.Max(1, (usable + _gap) / (_tileW + _gap));

        int y = _pad;
        foreach (var g in _groups)
        {
            if (!g.Visible) continue;
            g.BarRect = new Rectangle(_pad, y, usable, _barH);
            y += _barH + _gap;

            int n = 0;
            foreach (var it in g.Items)
            {
                if (!it.Match) continue;
                int row = n / cols, col = n % cols;
                it.Rect = new Rectangle(_pad + col * (_tileW + _gap), y + row * (_tileH + _gap), _tileW, _tileH);
                n++;
            }
            // Ceiling division: 5 matches in 4 columns need 2 rows.
            int rows = (n + cols - 1) / cols;
            y += rows * (_tileH + _gap) + _pad;
        }
        _contentH = y;

        // Maximum must be grabbable. The scrollbar's range ends at Maximum - LargeChange + 1,
        // so with LargeChange equal to the view the bottom of the content lines up with the
        // bottom of the window.
        int view = Math.Max(1, ClientSize.Height);
        // Half a tile, so arrow-button clicks move the list in half rows.
        _scrollBar.SmallChange = Math.Max(1, _tileH / 2);
        _scrollBar.Maximum     = Math.Max(0, _contentH - 1);
        _scrollBar.LargeChange = view;
        _scrollBar.Enabled     = _contentH > view;
        // With contentH 1000 and a 400 px view, Maximum is 999 and the reachable range ends at 999
        // - 400 + 1 = 600, so Value may not exceed contentH - view.
        _scrollBar.Value = Math.Clamp(_scrollBar.Value, 0, Math.Max(0, _contentH - view));

        Invalidate();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        // Before the handle exists, OnHandleCreated does the first layout.
        if (IsHandleCreated) LayoutItems();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        LayoutItems();
    }

    // ---- scrolling ---------------------------------------------------------

    int ScrollY => _scrollBar.Value;

    void SetScroll(int value)
    {
        int max = Math.Max(0, _contentH - Math.Max(1, ClientSize.Height));
        _scrollBar.Value = Math.Clamp(value, 0, max);
    }

    public void ScrollToGroup(int visibleIndex)
    {
        var vis = _groups.Where(g => g.Visible).ToList();
        if (visibleIndex < 0 || visibleIndex >= vis.Count) return;
        // Leaves one gap of margin above the bar.
        SetScroll(vis[visibleIndex].BarRect.Top - _gap);
    }

    void UpdateCurrentGroup()
    {
        int idx = 0, i = 0;
        foreach (var g in _groups.Where(g => g.Visible))
        {
            // A group becomes current once its bar top is within one bar height below the scroll
            // position. Starting idx at 0 keeps the first visible group current at the top.
            if (g.BarRect.Top <= ScrollY + _barH) idx = i;   // last group whose header has reached the top
            i++;
        }
        if (i == 0) idx = -1;   // no visible group, so none is current
        if (idx == _current) return;
        _current = idx;
        CurrentGroupChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        base.OnMouseWheel(e);
        // One wheel notch (delta 120) moves three SmallChanges, about 1.5 tile heights. A positive
        // delta scrolls up.
        SetScroll(ScrollY - (int)(e.Delta / 120.0 * 3 * _scrollBar.SmallChange));
    }

    void EnsureVisible(Item it)
    {
        int view = ClientSize.Height;
        // Scrolling up leaves a bar height plus two gaps above the tile, so a group bar sitting
        // over the first row stays in view.
        if (it.Rect.Top - ScrollY < 0)                 SetScroll(it.Rect.Top - _barH - 2 * _gap);
        else if (it.Rect.Bottom - ScrollY > view)      SetScroll(it.Rect.Bottom - view + _gap);
    }

    /// <summary>Select (and scroll to) the icon with this exact name. Returns false if no visible icon has it.</summary>
    public bool SelectByName(string name)
    {
        // Groups and icons are searched in display order, so the first case-insensitive match
        // wins. Hidden icons are never selected.
        foreach (var g in _groups)
            foreach (var it in g.Items)
                if (it.Match && it.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    Select(it);
                    return true;
                }
        return false;
    }

    void Select(Item? it)
    {
        // Reselecting the same icon neither scrolls nor raises SelectionChanged.
        if (ReferenceEquals(_selected, it)) return;
        _selected = it;
        if (it != null) EnsureVisible(it);
        Invalidate();
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Flat list in display order (group, then icon). Left/Right and Home/End walk it across row
    /// and group boundaries.
    /// </summary>
    List<Item> VisibleItems() => _groups.Where(g => g.Visible).SelectMany(g => g.Items.Where(i => i.Match)).ToList();

    /// <summary>Pre-select the first visible icon so arrow keys have a place to start. No-op if one already has the cursor.</summary>
    public void SelectFirstIfNone()
    {
        if (_selected != null) return;
        var items = VisibleItems();
        if (items.Count > 0) Select(items[0]);
    }

    // ---- hit testing -------------------------------------------------------

    Item? HitTest(Point p)
    {
        // Converts the window point to content space, where the rectangles are kept.
        int ay = p.Y + ScrollY;
        foreach (var g in _groups)
        {
            if (!g.Visible) continue;
            foreach (var it in g.Items)
                if (it.Match && it.Rect.Contains(p.X, ay))
                    return it;
        }
        return null; // group bars and title areas are not clickable items
    }

    // ---- mouse -------------------------------------------------------------

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        Focus();
        if (e.Button == MouseButtons.Left)
            Select(HitTest(e.Location) ?? _selected);   // empty space does not deselect
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        base.OnMouseDoubleClick(e);
        // The event carries no item. Handlers read SelectedName, which the preceding mouse-down
        // set to this icon.
        if (e.Button == MouseButtons.Left && HitTest(e.Location) != null)
            ItemActivated?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        var it = HitTest(e.Location);
        // The tooltip and repaint are updated only when the hovered icon changes, not on every
        // mouse move.
        if (ReferenceEquals(it, _hover)) return;
        _hover = it;
        _tip.SetToolTip(this, it?.Name ?? "");
        Invalidate();
    }

    readonly ToolTip _tip = new ToolTip { UseAnimation = false, UseFading = false };

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        if (_hover != null) { _hover = null; Invalidate(); }
    }

    // ---- keyboard ----------------------------------------------------------

    // Keep arrows, Home/End and the paging keys here instead of letting the parent form take them as dialog keys.
    protected override bool IsInputKey(Keys keyData)
    {
        var key = keyData & Keys.KeyCode;
        if (key is Keys.Left or Keys.Right or Keys.Up or Keys.Down or Keys.Home or Keys.End or Keys.PageUp or Keys.PageDown)
            return true;
        return base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        var items = VisibleItems();
        // With nothing visible, the paging keys do nothing as well.
        if (items.Count == 0) return;

        if (e.KeyCode == Keys.PageUp)   { SetScroll(ScrollY - ClientSize.Height); e.Handled = true; return; }
        if (e.KeyCode == Keys.PageDown) { SetScroll(ScrollY + ClientSize.Height); e.Handled = true; return; }

        // The first navigation key only selects the first icon and does not move on from it.
        if (_selected == null || !items.Contains(_selected))
        {
            if (e.KeyCode is Keys.Left or Keys.Right or Keys.Up or Keys.Down or Keys.Home or Keys.End)
            {
                Select(items[0]); e.Handled = true;
            }
            return;
        }

        int idx = items.IndexOf(_selected);
        Item? next = null;
        switch (e.KeyCode)
        {
            case Keys.Left:  next = items[Math.Max(0, idx - 1)]; break;
            case Keys.Right: next = items[Math.Min(items.Count - 1, idx + 1)]; break;
            case Keys.Home:  next = items[0]; break;
            case Keys.End:   next = items[^1]; break;

            case Keys.Up:
            case Keys.Down:
            {
                var cur = _selected.Rect;
                bool up = e.KeyCode == Keys.Up;
                // nearest row strictly above/below; pick the icon closest to the current column
                var rowsAway = items.Where(x => up ? x.Rect.Top < cur.Top : x.Rect.Top > cur.Top).ToList();
                if (rowsAway.Count > 0)
                {
                    int rowTop = up ? rowsAway.Max(x => x.Rect.Top) : rowsAway.Min(x => x.Rect.Top);
                    // On equal column distance, OrderBy keeps list order, so the leftmost
                    // candidate wins.
                    next = rowsAway.Where(x => x.Rect.Top == rowTop)
                        .OrderBy(x => Math.Abs(x.Rect.Left - cur.Left)).First();
                }
                break;
            }
            default: return;
        }
        // The key is consumed even when Up/Down finds no row, so it does not move focus elsewhere.
        e.Handled = true;
        if (next != null) Select(next);
    }

    /// <summary>
    /// Repaint so the selection outline switches between its focused and unfocused colours.
    /// </summary>
    protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
    protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

    // ---- paint -------------------------------------------------------------

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        g.Clear(BackColor);
        g.SmoothingMode = SmoothingMode.AntiAlias;

        int sy = ScrollY;
        var clip = e.ClipRectangle;
        foreach (var grp in _groups)
        {
            if (!grp.Visible) continue;

            var bar = Offset(grp.BarRect, sy);
            // Bars and tiles outside the clip rectangle are skipped.
            if (bar.Bottom >= clip.Top && bar.Top <= clip.Bottom)
                DrawBar(g, grp, bar);

            foreach (var it in grp.Items)
            {
                if (!it.Match) continue;
                var r = Offset(it.Rect, sy);
                if (r.Bottom < clip.Top || r.Top > clip.Bottom) continue;
                DrawItem(g, it, r);
            }
        }
    }

    static Rectangle Offset(Rectangle r, int sy) => new Rectangle(r.X, r.Y - sy, r.Width, r.Height);

    void DrawBar(Graphics g, Group grp, Rectangle bar)
    {
        using var bg = new SolidBrush(Color.FromArgb(229, 229, 229));
        g.FillRectangle(bg, bar);
        float s = DeviceDpi / 96f;
        var label = new Rectangle(bar.Left + Scaled(10, s), bar.Top, bar.Width - Scaled(20, s), bar.Height);
        TextRenderer.DrawText(g, Loc.T(grp.Name), _bold ?? Font, label,
            Color.FromArgb(70, 70, 70),
            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis |
            TextFormatFlags.NoPrefix);
        TextRenderer.DrawText(g, grp.MatchCount.ToString(), Font, label, Color.FromArgb(120, 120, 120),
            TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
    }

    void DrawItem(Graphics g, Item it, Rectangle r)
    {
        bool sel = ReferenceEquals(it, _selected);
        bool hov = ReferenceEquals(it, _hover);
        if (sel || hov)
        {
            using var path = Rounded(r, Scaled(4, DeviceDpi / 96f));
            using var fill = new SolidBrush(sel ? Color.FromArgb(205, 232, 255) : Color.FromArgb(233, 243, 252));
            g.FillPath(fill, path);
            if (sel)
            {
                using var pen = new Pen(Focused ? Color.FromArgb(0, 120, 215) : Color.FromArgb(153, 209, 255));
                g.DrawPath(pen, path);
            }
        }

        int iy = r.Top + _iconTop;
        if (it.Image != null)
            g.DrawImage(it.Image, r.Left + (r.Width - _iconPx) / 2, iy, _iconPx, _iconPx);

        int ty = iy + _iconPx + Scaled(4, DeviceDpi / 96f);
        // At 96 DPI the caption starts 54 px below the tile top, leaving 92 - 54 - 2 = 36 px. The
        // minimum of 1 keeps the rectangle non-empty on tiny tiles.
        var text = new Rectangle(r.Left + 2, ty, r.Width - 4, Math.Max(1, r.Bottom - ty - 2));
        TextRenderer.DrawText(g, it.Name, Font, text, SystemColors.ControlText,
            TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.EndEllipsis |
            TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
    }

    static GraphicsPath Rounded(Rectangle r, int radius)
    {
        // The diameter is at least 1, so AddArc never gets a zero-size box.
        int d = Math.Max(1, radius * 2);
        var p = new GraphicsPath();
        p.AddArc(r.Left, r.Top, d, d, 180, 90);
        // The -1 keeps the right and bottom arcs inside the tile, so the outline pen stays within
        // its bounds.
        p.AddArc(r.Right - d - 1, r.Top, d, d, 270, 90);
        p.AddArc(r.Right - d - 1, r.Bottom - d - 1, d, d, 0, 90);
        p.AddArc(r.Left, r.Bottom - d - 1, d, d, 90, 90);
        p.CloseFigure();
        return p;
    }

    protected override void Dispose(bool disposing)
    {
        // The scrollbar is a child control and is disposed by the base class.
        if (disposing) { _tip.Dispose(); _bold?.Dispose(); }
        base.Dispose(disposing);
    }
}
