/*
 * Builds a PopupMenuForm from a three-item config and checks the tray menu's texts, submenus and
 * images. It then clicks the first item and waits until the run callback receives that same config
 * object.
 */
namespace SnelMenu.Tests;

public class PopupMenuTests
{
    /// <summary>
    /// Separators become "-", so a whole menu can be compared as one string array.
    /// </summary>
    private static string[] Texts(ToolStripItemCollection items) =>
        items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text).ToArray();

    [Fact]
    public void TheTrayMenuShowsTheItemsAndFixedEntriesAndRunsTheChosenItem()
    {
        Loc.Init("nl", null);
        var script = new MenuItemConfig { Name = "Script", Target = "/bin/sh" };
        var cfg = new AppConfig
        {
            Items =
            {
                script,
                new MenuItemConfig { Type = ItemType.Submenu, Name = "Sub", Icon = "builtin:gear", Items = { new MenuItemConfig { Name = "Binnen" } } },
                new MenuItemConfig { Type = ItemType.Submenu, Name = "Leeg" },
            },
        };
        MenuItemConfig? ran = null;
        Action none = () => { };
        // Only the first callback records which item ran; the eight others are empty actions.
        using var popup = new PopupMenuForm(cfg, i => ran = i, none, none, none, none, none, none, none, none);
        ToolStripItemCollection items = popup.TrayMenu.Items;

        Assert.Equal(["Script", "Sub", "Leeg", "-", "Instellingen...", "Configuratiebestand", "Controleren op updates...",
            "Documentatie", "Over SnelMenu", "-", "Afsluiten"], Texts(items));
        // items[5] is the Configuratiebestand entry, which has three sub-entries of its own.
        Assert.Equal(["Openen", "Openen in map", "Herladen"], Texts(((ToolStripMenuItem)items[5]).DropDownItems));
        var sub = (ToolStripMenuItem)items[1];
        Assert.NotNull(sub.Image);
        // Script has no Icon set, yet it still gets an image, as does Sub with builtin:gear.
        Assert.NotNull(items[0].Image);
        Assert.Equal(["Binnen"], Texts(sub.DropDownItems));
        // A submenu without items shows a single "(leeg)" entry.
        Assert.Equal(["(leeg)"], Texts(((ToolStripMenuItem)items[2]).DropDownItems));

        popup.ShowAt(new Point(100, 100));
        items[0].PerformClick();
        // The click may be handled through the message loop, so the test pumps it for up to 100 ×
        // 20 ms = 2 s until ran is set.
        for (int i = 0; i < 100 && ran == null; i++)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.Same(script, ran);
        // Once an item has run, the popup is either disposed or hidden.
        Assert.True(popup.IsDisposed || !popup.Visible);
    }
}
