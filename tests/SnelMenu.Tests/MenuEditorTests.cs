/*
 * Calls SettingsForm's list operations directly, without showing the form, and compares the result
 * through Shape. Shape writes the whole tree as one line of text. Find looks up items by name at
 * any depth of the working copy, so every name in a test must be unique.
 */
namespace SnelMenu.Tests;

/// <summary>De menu-editor (tabblad Menu-indeling) via de lijstbewerkingen van SettingsForm op de werkkopie.</summary>
public class MenuEditorTests
{
    /// <summary>
    /// xunit makes a new instance for each test, so every test starts with Dutch texts such as
    /// "Nieuw submenu" and "(kopie)".
    /// </summary>
    public MenuEditorTests() => Loc.Init("nl", null);

    private static SettingsForm Editor(params MenuItemConfig[] items)
    {
        var cfg = new AppConfig();
        cfg.Items.AddRange(items);
        return new SettingsForm(cfg, 0);
    }

    private static MenuItemConfig Item(string name) => new() { Name = name };

    private static MenuItemConfig Sub(string name, params MenuItemConfig[] items) => new() { Type = ItemType.Submenu, Name = name, Items = [.. items] };

    /// <summary>De indeling als tekst: "-" is een scheidingslijn, een submenu toont zijn items tussen [].</summary>
    private static string Shape(List<MenuItemConfig> items) => string.Join(" ", items.Select(i => i.Type switch
    {
        ItemType.Separator => "-",
        ItemType.Submenu => i.Name + "[" + Shape(i.Items) + "]",
        _ => i.Name,
    }));

    private static MenuItemConfig[] Find(SettingsForm f, params string[] names)
    {
        // All walks the tree depth-first and lists each item before its children. Single throws
        // when a name is missing or occurs twice.
        IEnumerable<MenuItemConfig> All(List<MenuItemConfig> l) => l.SelectMany(i => All(i.Items).Prepend(i));
        return names.Select(n => All(f.Result.Items).Single(i => i.Name == n)).ToArray();
    }

    [Fact]
    public void EditingTheMenuChangesOnlyTheWorkingCopy()
    {
        var original = new AppConfig { Items = { Item("A"), Item("B") } };
        using var f = new SettingsForm(original, 0);
        f.SelectItems(Find(f, "A"));
        f.AddItem();
        f.Current!.Name = "N";
        f.Current.Target = "notepad.exe";
        f.AddSeparator();
        f.AddSubmenu();
        f.AddItem();
        f.Current!.Name = "M";
        f.SelectItems(Find(f, "A"));
        f.CloneSelected();
        // Each addition lands after the current item: N after A, then the separator, then the
        // submenu. The next AddItem goes inside the new submenu as M. The clone of A appears right
        // after A.
        Assert.Equal("A A (kopie) N - Nieuw submenu[M] B", Shape(f.Result.Items));

        f.SelectItems(Find(f, "A (kopie)", "M"));
        f.DeleteSelected();
        Assert.Equal("A N - Nieuw submenu[] B", Shape(f.Result.Items));
        Assert.Equal("notepad.exe", Find(f, "N")[0].Target);
        // The config passed in still reads "A B", so only the form's working copy was edited.
        Assert.Equal("A B", Shape(original.Items));
    }

    [Fact]
    public void SeveralItemsGoIntoTheSubmenuAboveAndOutAgainInOrder()
    {
        using var f = Editor(Sub("S", Item("x")), Item("a"), Item("b"), Item("c"));
        f.SelectItems(Find(f, "a", "b"));
        // MoveIn puts a and b, in their order, at the end of S, the submenu just above them;
        // MoveOut puts them back right after S.
        f.MoveIn();
        Assert.Equal("S[x a b] c", Shape(f.Result.Items));
        f.MoveOut();
        Assert.Equal("S[x] a b c", Shape(f.Result.Items));
    }

    [Fact]
    public void SeveralItemsMoveEachWithinTheirListAndABlockAtTheEdgeStays()
    {
        using var f = Editor(Item("a"), Item("b"), Item("c"), Item("d"), Sub("S", Item("x"), Item("y")));
        f.SelectItems(Find(f, "b", "d", "x"));
        f.MoveUp();
        // Each selected item moves within its own list. b passes a and d passes c, while x is
        // already first in S and stays there.
        Assert.Equal("b a d c S[x y]", Shape(f.Result.Items));
        f.MoveUp();
        // b is now at the top and stays put, while d still passes a.
        Assert.Equal("b d a c S[x y]", Shape(f.Result.Items));
        f.MoveDown();
        // b and d move down one place together past a, and x passes y.
        Assert.Equal("a b d c S[y x]", Shape(f.Result.Items));
    }

    [Fact]
    public void DeletingASubmenuCountsEverythingInIt()
    {
        using var f = Editor(Item("a"), Sub("S", Item("x"), Sub("T", Item("y"), Item("z"))), Item("b"));
        f.SelectItems(Find(f, "a"));
        // A single plain item gets the singular question. With S, x and b selected, x lies inside
        // S, so only 2 items are counted, and the note counts S's 4 descendants: x, T, y and z.
        Assert.Equal("Weet je zeker dat je dit item wilt verwijderen?", f.DeleteQuestion());
        f.SelectItems(Find(f, "S", "x", "b"));
        Assert.Equal("Weet je zeker dat je de 2 geselecteerde items wilt verwijderen?" +
                     "\n\nLet op: een submenu wordt samen met alles erin verwijderd (4 onderliggende item(s)).", f.DeleteQuestion());
        f.DeleteSelected();
        Assert.Equal("a", Shape(f.Result.Items));
    }
}
