namespace SnelMenu.Tests;

public class BuiltInIconTests
{
    [Fact]
    public void AChoiceIsStoredAsBuiltInAndDrawnAsAnImage()
    {
        Loc.Init("nl", null);
        using var form = new BuiltInIconForm("builtin:chevron-down");
        form.Show();
        Application.DoEvents();
        Assert.Equal("chevron-down", form.SelectedName);   // het huidige icoon is voorgeselecteerd

        string spec = IconProvider.BuiltInSpec(form.SelectedName!);
        Assert.Equal("builtin:chevron-down", spec);
        Assert.Null(IconProvider.BuiltInName(@"C:\iconen\pijl.ico"));
        using var image = IconProvider.FromSpec(spec);
        Assert.Equal(SystemInformation.SmallIconSize, image!.Size);

        // Elke naam in de kiezer heeft een teken.
        Assert.All(IconCategories.All.SelectMany(c => c.Icons), name => Assert.True(IconGlyphs.Table.ContainsKey(name), name));
    }

    [Fact]
    public void SearchKeepsMatchingNamesAndDashesCountAsSpaces()
    {
        Loc.Init("nl", null);
        using var form = new BuiltInIconForm("");
        form.Show();
        Assert.Equal(14, form._grid.VisibleGroups().Count);
        int all = form._grid.VisibleGroups().Sum(g => g.count);

        form._search.Text = "CHEVRON";
        Assert.Equal([("Pijlen en navigatie", 12)], form._grid.VisibleGroups());
        form._search.Text = "chevron down";
        Assert.Equal([("Pijlen en navigatie", 3)], form._grid.VisibleGroups());
        form._search.Text = "";
        Assert.Equal(all, form._grid.VisibleGroups().Sum(g => g.count));
        Assert.Equal(IconCategories.All.Sum(c => c.Icons.Length), all);
    }
}
