/*
 * Draws a focusable round button with a white question mark on a blue fill that darkens while the
 * pointer is over it. A dotted ring is added while it has keyboard focus. Mouse enter and leave
 * set _hover and repaint, and focus changes repaint so OnPaint can add or drop the ring. Enter and
 * Space are claimed as input keys and raise Click, just as a mouse click would.
 */
namespace SnelMenu;

// Ronde cirkel met een '?' erin, net als hoort bij Fluent Design bij Win11 voor een hulp/toelichtingsknop (precies: dialogen/popouts). Gewone vaste pixelmaten.
sealed class HelpButton : Control
{
    /// <summary>
    /// Set only by mouse enter and leave; OnPaint reads it to pick the darker fill.
    /// </summary>
    bool _hover;
    public HelpButton()
    {
        // SupportsTransparentBackColor must be on before the next line, because WinForms throws an
        // ArgumentException when BackColor is set to Transparent without it.
        SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
        BackColor = Color.Transparent;
        Size = new Size(32, 32);
        Cursor = Cursors.Hand;
        TabStop = true;
    }

    protected override void OnMouseEnter(EventArgs e) { _hover = true; Invalidate(); base.OnMouseEnter(e); }
    protected override void OnMouseLeave(EventArgs e) { _hover = false; Invalidate(); base.OnMouseLeave(e); }
    protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
    protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Marking the key handled stops it from being processed further once Click has fired.
        if (e.KeyCode is Keys.Enter or Keys.Space) { OnClick(EventArgs.Empty); e.Handled = true; }
        base.OnKeyDown(e);
    }
    /// <summary>
    /// Without this, the form's dialog-key handling can take Enter (for example, for an accept
    /// button) before OnKeyDown ever sees it.
    /// </summary>
    protected override bool IsInputKey(Keys keyData) => keyData is Keys.Enter or Keys.Space || base.IsInputKey(keyData);

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        // A 1.5 px inset each side gives a 29×29 circle on the 32 px control. This leaves room for
        // the focus ring, which is drawn from 0.5 to 31.5, so neither edge is clipped.
        RectangleF rect = new(1.5f, 1.5f, Width - 3f, Height - 3f);
        using (SolidBrush bg = new(_hover ? Color.FromArgb(0, 90, 170) : Color.FromArgb(0, 120, 212)))
            g.FillEllipse(bg, rect);
        if (Focused)
            using (Pen pen = new(SystemColors.ControlText) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                g.DrawEllipse(pen, 0.5f, 0.5f, Width - 1f, Height - 1f);

        // Net Fluent: Segoe UI Black, niet vetgedrukt (Bold) van een ander lettertype
        float fontSize = Height * 0.68f;
        // The installed font families are checked on every paint, and Segoe UI Bold is used if
        // Segoe UI Black is missing. At 32 px the glyph size is 32 × 0.68 = 21.76 px.
        bool hasBlack = FontFamily.Families.Any(f => f.Name == "Segoe UI Black");
        using Font font = hasBlack
            ? new Font("Segoe UI Black", fontSize, FontStyle.Regular, GraphicsUnit.Pixel)
            : new Font("Segoe UI", fontSize, FontStyle.Bold, GraphicsUnit.Pixel);
        using StringFormat fmt = new() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        // The layout box is 2 px taller than the control, so the vertically centred glyph sits 1
        // px lower than the true centre.
        g.DrawString("?", font, Brushes.White, new RectangleF(0, 0, Width, Height + 2), fmt);
    }
}
