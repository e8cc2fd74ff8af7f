/*
 * Checks the picker for built-in icons. The spec passed in preselects its name, and the image
 * drawn for that name has the small-icon size. Every name listed in IconCategories must have a
 * glyph, and the search box filters the grid group by group.
 */
using static SnelMenu.Tests.FormControls;

namespace SnelMenu.Tests;

public class BuiltInIconTests
{
    [Fact]
    public void TheCurrentIconIsPreselectedAndEveryNameIsDrawn()
    {
        Loc.Init("nl", null);
        using var form = new BuiltInIconForm("builtin:chevron-down");
        form.Show();
        // DoEvents lets the shown form handle its pending messages before the selection is read.
        Application.DoEvents();
        Assert.Equal("chevron-down", form.SelectedName);

        using var image = IconProvider.FromSpec(IconProvider.BuiltInSpec(form.SelectedName!));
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
        TextBox search = All(form).OfType<TextBox>().Single();
        IconGrid grid = All(form).OfType<IconGrid>().Single();
        // With an empty search all 14 categories are visible, and their total count is kept to
        // compare with after the search is cleared.
        Assert.Equal(14, grid.VisibleGroups().Count);
        int all = grid.VisibleGroups().Sum(g => g.count);

        search.Text = "CHEVRON";
        // Search ignores case: "CHEVRON" leaves 12 names, all in one group.
        Assert.Equal([("Pijlen en navigatie", 12)], grid.VisibleGroups());
        search.Text = "chevron down";
        // The dash in a name such as chevron-down matches the space in the query, which narrows
        // the group to 3 names.
        Assert.Equal([("Pijlen en navigatie", 3)], grid.VisibleGroups());
        search.Text = "geen icoon heet zo";
        // When nothing matches there are no groups, and CurrentGroup is -1.
        Assert.Equal((0, -1), (grid.VisibleGroups().Count, grid.CurrentGroup));
        search.Text = "";
        Assert.Equal(all, grid.VisibleGroups().Sum(g => g.count));
        Assert.Equal(IconCategories.All.Sum(c => c.Icons.Length), all);
    }
}
