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

        // Een naam die niet in de tabel staat, geeft een leeg (doorzichtig) plaatje.
        using var blank = IconProvider.FromSpec("builtin:file")!;
        Assert.All(Enumerable.Range(0, blank.Width * blank.Height), i => Assert.Equal(0, blank.GetPixel(i % blank.Width, i / blank.Width).A));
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
