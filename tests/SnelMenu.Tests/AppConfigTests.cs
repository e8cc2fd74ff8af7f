/*
 * Checks that AppConfig, pointed at a temporary root by TempConfig, starts from a five-entry
 * default menu, survives a save and reload with changed settings, and falls back to the same
 * defaults with an error text when the JSON cannot be read.
 */
namespace SnelMenu.Tests;

public class AppConfigTests
{
    [Fact]
    public void FirstStartGivesTheDefaultMenuAndSaveLoadKeepsIt()
    {
        using var temp = new TempConfig();
        Loc.Init("nl", null);
        // ConfigPath must lie under the temporary root, so that Load and Save never touch a real
        // configuration.
        Assert.StartsWith(temp.Root, AppConfig.ConfigPath);

        AppConfig cfg = AppConfig.Load(out string? error);
        Assert.Null(error);
        Assert.Equal(["Kladblok", "Rekenmachine", "Documenten", "", "Systeem"], cfg.Items.Select(i => i.Name));
        MenuItemConfig system = cfg.Items[4];
        Assert.Equal(ItemType.Submenu, system.Type);
        Assert.True(system.Items.Single(i => i.Name == "Opdrachtprompt (administrator)").RunAsAdministrator);

        cfg.Settings.ShowSplash = false;
        cfg.Items[0].WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;
        cfg.Save();
        string json = File.ReadAllText(AppConfig.ConfigPath);
        Assert.Contains("\"settings\"", json);
        // Item types are written as numbers in the saved JSON, and at least one item must come out
        // as type 2.
        Assert.Contains("\"type\": 2", json);

        AppConfig again = AppConfig.Load(out error);
        Assert.Null(error);
        Assert.False(again.Settings.ShowSplash);
        Assert.Equal(System.Diagnostics.ProcessWindowStyle.Maximized, again.Items[0].WindowStyle);
        // The submenu Systeem still has its three children after the round trip.
        Assert.Equal(3, again.Items[4].Items.Count);
    }

    [Fact]
    public void UnreadableFileGivesTheDefaultsAndTheError()
    {
        using var temp = new TempConfig();
        Directory.CreateDirectory(Path.GetDirectoryName(AppConfig.ConfigPath)!);
        // The JSON array is cut off after its opening bracket, so Load fails, reports the error
        // and still returns the five default items.
        File.WriteAllText(AppConfig.ConfigPath, "{ \"items\": [ ");
        AppConfig cfg = AppConfig.Load(out string? error);
        Assert.NotNull(error);
        Assert.Equal(5, cfg.Items.Count);
    }
}
