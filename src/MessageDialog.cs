using System.Drawing.Drawing2D;

namespace SnelMenu;

/// <summary>
/// Klein modaal meldingsvenster in de stijl van de rest van SnelMenu: een icoon per soort
/// melding, de tekst en OK- of Ja/Nee-knoppen.
/// </summary>
internal static class MessageDialog
{
    /// <summary>
    /// Toont de melding. Zonder eigenaar staat het venster bovenop, midden op het scherm. Ja/Nee
    /// kunnen een eigen tekst krijgen (bijvoorbeeld "Map openen" / "Sluiten").
    /// </summary>
    public static DialogResult Show(IWin32Window? owner, string title, string text, DialogKind kind, bool yesNo = false,
        string? yesText = null, string? noText = null)
    {
        using var form = new Form
        {
            AutoScaleDimensions = new SizeF(96f, 96f),
            AutoScaleMode = AutoScaleMode.Dpi,
            Text = title,
            FormBorderStyle = FormBorderStyle.FixedDialog,
            MaximizeBox = false,
            MinimizeBox = false,
            ShowInTaskbar = false,
            TopMost = owner == null,
            StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
            Icon = Program.AppIcon,
            Font = SystemFonts.MessageBoxFont!,
            // Het venster groeit mee met de (afgebroken) tekst.
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = new Padding(16),
        };

        using Bitmap image = kind switch
        {
            DialogKind.Success => MakeCheckBitmap(32),
            DialogKind.Question => SystemIcons.Question.ToBitmap(),
            DialogKind.Warning => SystemIcons.Warning.ToBitmap(),
            DialogKind.Error => SystemIcons.Error.ToBitmap(),
            _ => SystemIcons.Information.ToBitmap(),
        };
        var picture = new PictureBox
        {
            Image = image,
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(32, 32),
            Margin = new Padding(0, 0, 14, 0),
        };
        var label = new Label
        {
            Text = text,
            AutoSize = true,
            MaximumSize = new Size(420, 0),
            Margin = new Padding(0, 8, 0, 0),
        };

        var buttons = new FlowLayoutPanel
        {
            WrapContents = false,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Anchor = AnchorStyles.Right,
            Margin = new Padding(0, 18, 0, 0),
        };
        if (yesNo)
        {
            // Ja eerst, zodat die de focus krijgt en Enter "Ja" betekent.
            Button yes = MakeButton(yesText ?? Loc.T("Ja"), DialogResult.Yes);
            Button no = MakeButton(noText ?? Loc.T("Nee"), DialogResult.No);
            buttons.Controls.AddRange([yes, no]);
            form.AcceptButton = yes;
            form.CancelButton = no;
        }
        else
        {
            Button ok = MakeButton(Loc.T("OK"), DialogResult.OK);
            buttons.Controls.Add(ok);
            form.AcceptButton = ok;
            form.CancelButton = ok;
        }

        var table = IconLayout(picture, label, buttons);
        table.SetColumn(buttons, 0);
        table.SetColumnSpan(buttons, 2);
        form.Controls.Add(table);

        return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
    }

    private static Button MakeButton(string text, DialogResult result) => new()
    {
        Text = text,
        DialogResult = result,
        AutoSize = true,
        MinimumSize = new Size(90, 30),
        Margin = new Padding(8, 0, 0, 0),
    };

    /// <summary>Icoon links, tekst rechts en daaronder de knoppen: de indeling van de kleine vensters.</summary>
    internal static TableLayoutPanel IconLayout(Control icon, Control text, Control bottom)
    {
        var table = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            ColumnCount = 2,
            RowCount = 2,
        };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.Controls.Add(icon, 0, 0);
        table.Controls.Add(text, 1, 0);
        table.Controls.Add(bottom, 1, 1);
        return table;
    }

    /// <summary>Groen rondje met een wit vinkje (size x size), voor geslaagde acties.</summary>
    public static Bitmap MakeCheckBitmap(int size)
    {
        var bmp = new Bitmap(size, size);
        using Graphics g = Graphics.FromImage(bmp);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using (var fill = new SolidBrush(Color.FromArgb(16, 137, 62)))
            g.FillEllipse(fill, 0.5f, 0.5f, size - 1f, size - 1f);
        using var pen = new Pen(Color.White, Math.Max(1.5f, size / 9f))
        {
            StartCap = LineCap.Round,
            EndCap = LineCap.Round,
            LineJoin = LineJoin.Round,
        };
        g.DrawLines(pen,
        [
            new PointF(size * 0.28f, size * 0.52f),
            new PointF(size * 0.44f, size * 0.68f),
            new PointF(size * 0.73f, size * 0.35f),
        ]);
        return bmp;
    }
}
