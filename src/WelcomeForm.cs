/*
 * Builds the always-on-top dialog shown after first start, telling the user that the icon sits in
 * the notification area and how to keep it visible. The constructor does all the work: it sets the
 * form's properties, stacks a versioned heading and a body text in a flow panel, and places that
 * panel, the logo and the OK button in a two-column table that the auto-sizing form wraps around.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SnelMenu;

/// <summary>
/// Uitleg na de eerste start: het icoon zit niet op het bureaublad, maar in het systeemvak
/// rechtsonder — eventueel verborgen onder het Verkenner-pijltje.
/// </summary>
internal sealed class WelcomeForm : Form
{
    public WelcomeForm()
    {
        // Declaring a 96 DPI design scale with Dpi mode lets WinForms scale the fixed pixel sizes
        // below, such as the 56x56 logo and the 380 wrap width, on higher-DPI screens.
        AutoScaleDimensions = new SizeF(96F, 96F);   // vaste schaal
        AutoScaleMode       = AutoScaleMode.Dpi;
        Text            = "SnelMenu";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox     = false;
        MinimizeBox     = false;
        ShowInTaskbar   = true;
        TopMost         = true;
        StartPosition   = FormStartPosition.CenterScreen;
        Icon            = Program.AppIcon;
        Font            = SystemFonts.MessageBoxFont;

        // No ClientSize is set; the form takes its size from the table plus the 20-pixel padding.
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Padding = new Padding(20);

        var logo = new PictureBox
        {
            Image    = Program.LogoBitmap(),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size     = new Size(56, 56),
            Margin   = new Padding(0, 0, 16, 0)
        };

        // A MaximumSize of 380 wide and 0 high makes the label wrap at 380 pixels and grow
        // downward as far as the text needs.
        var heading = new Label
        {
            Text      = Loc.F("SnelMenu {0} draait nu in het systeemvak", BuildInfo.VersionDisplay),
            Font      = new Font(Font.FontFamily, 11F, FontStyle.Bold),
            AutoSize  = true,
            MaximumSize = new Size(380, 0),
            Margin    = new Padding(0, 0, 0, 10)
        };
        var body = new Label
        {
            Text      = Loc.T("Je vindt het icoon rechtsonder in het systeemvak, naast de klok. Klik erop voor je menu.\r\n\r\nZie je het niet? Klik op het pijltje voor verborgen pictogrammen en sleep het SnelMenu-icoon naar de taakbalk, dan blijft het altijd zichtbaar."),
            AutoSize  = true,
            MaximumSize = new Size(380, 0),
            Margin    = Padding.Empty
        };
        var okButton = new Button
        {
            Text  = Loc.T("OK"),
            AutoSize = true,
            MinimumSize = new Size(90, 30),
            Anchor    = AnchorStyles.Right,
            Margin    = new Padding(0, 16, 0, 0)
        };
        okButton.Click += (_, _) => Close();

        var text = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            WrapContents  = false,
            AutoSize      = true,
            AutoSizeMode  = AutoSizeMode.GrowAndShrink,
            Margin        = Padding.Empty
        };
        text.Controls.Add(heading);
        text.Controls.Add(body);

        // Row 0 holds the logo and text, and row 1 holds only the button under the text column,
        // where its Right anchor lines it up with the text's right edge.
        var table = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            ColumnCount = 2,
            RowCount = 2
        };
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        table.Controls.Add(logo, 0, 0);
        table.Controls.Add(text, 1, 0);
        table.Controls.Add(okButton, 1, 1);

        Controls.Add(table);

        // Using the same button for both lets Enter and Escape each close the dialog.
        AcceptButton = okButton;
        CancelButton = okButton;
    }
}
