/*
 * Moves the config between the standard folder and a custom folder through ConfigStorage.Move,
 * which returns null on success or a Dutch error text. It also round-trips the menu through
 * SettingsForm's export and import, which reject empty or foreign files. xunit makes a new
 * instance for each test, so each test gets its own TempConfig root.
 */
namespace SnelMenu.Tests;

/// <summary>Opslaglocatie verplaatsen en back-up / herstel; TempConfig zet de opslagwaarden in het register na elke test terug.</summary>
public sealed class StorageTests : IDisposable
{
    private readonly TempConfig _temp = new();

    public StorageTests() => Loc.Init("nl", null);

    /// <summary>
    /// xunit calls Dispose after each test.
    /// </summary>
    public void Dispose() => _temp.Dispose();

    [Fact]
    public void MoveToAnotherFolderAndBack()
    {
        // The file is saved first, so Move has a file to take along.
        AppConfig.CreateDefault().Save();
        string standard = AppConfig.ConfigPath;
        string folder = Path.Combine(_temp.Root, "elders");

        Assert.Null(ConfigStorage.Move(StorageMode.Custom, folder));
        Assert.Equal(StorageMode.Custom, ConfigStorage.Mode);
        Assert.Equal(Path.Combine(folder, "config.json"), AppConfig.ConfigPath);
        // Move takes the file away from the old location instead of leaving a copy behind.
        Assert.False(File.Exists(standard));
        // The moved file still loads with its five default items.
        Assert.Equal(5, AppConfig.Load(out _).Items.Count);

        Assert.Null(ConfigStorage.Move(StorageMode.Standard, null));
        Assert.Equal(standard, AppConfig.ConfigPath);
        Assert.True(File.Exists(standard));
        Assert.False(File.Exists(Path.Combine(folder, "config.json")));
    }

    [Fact]
    public void ExportThenImportBringsTheOldMenuBack()
    {
        using var form = new SettingsForm(AppConfig.CreateDefault(), 1);
        string backup = Path.Combine(_temp.Root, "backup.json");
        Assert.Null(form.ExportTo(backup));
        // After Clear, the five items that come back can only come from the backup file.
        form.Result.Items.Clear();

        Assert.Null(form.ImportFrom(backup));
        Assert.Equal(5, form.Result.Items.Count);
    }

    [Fact]
    public void UnwritableTargetFolderChangesNothing()
    {
        AppConfig.CreateDefault().Save();
        string standard = AppConfig.ConfigPath;
        // Onder een gewoon bestand kan geen map komen, ook niet als root.
        string target = Path.Combine(standard, "sub");

        // Move reports the folder it could not write to, the mode stays Standard and the config
        // file stays in place.
        Assert.Equal("Er kan niet worden geschreven in de map:\n" + target, ConfigStorage.Move(StorageMode.Custom, target));
        Assert.Equal(StorageMode.Standard, ConfigStorage.Mode);
        Assert.True(File.Exists(standard));
    }

    /// <summary>
    /// A blank file and valid JSON with neither "items" nor "settings" get different messages.
    /// </summary>
    [Theory]
    [InlineData(" ", "Het bestand is leeg.")]
    [InlineData("{ \"naam\": \"iets anders\" }", "Dit lijkt geen SnelMenu-instellingenbestand te zijn (er is geen onderdeel \"items\" of \"settings\" gevonden).")]
    public void ImportRefusesAnEmptyOrForeignFile(string content, string message)
    {
        using var form = new SettingsForm(AppConfig.CreateDefault(), 1);
        string file = Path.Combine(_temp.Root, "ander.json");
        File.WriteAllText(file, content);

        Assert.Equal(message, form.ImportFrom(file));
        // A refused import leaves all five items of the working copy in place.
        Assert.Equal(5, form.Result.Items.Count);
    }
}
