/*
 * Checks that AutostartHelper.Apply writes the per-user Run value SnelMenu and removes it again,
 * returning null on success. It also checks that SyncRunValueSilently removes that value when a
 * config.json beside the executable marks portable mode.
 */
using Microsoft.Win32;

namespace SnelMenu.Tests;

public class AutostartTests
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    [Fact]
    public void ApplySetsAndRemovesTheRunValue()
    {
        using var saved = new SavedRegistryValues(RunKey, "SnelMenu");
        Assert.Null(AutostartHelper.Apply(true, false));
        // The stored command is the executable path in quotes, so a path with spaces stays one
        // command.
        Assert.Equal("\"" + Application.ExecutablePath + "\"", Run());
        Assert.Null(AutostartHelper.Apply(false, false));
        Assert.Null(Run());
    }

    [Fact]
    public void TheSyncAtStartRemovesTheRunValueInPortableMode()
    {
        using var saved = new SavedRegistryValues(RunKey, "SnelMenu");
        Assert.Null(AutostartHelper.Apply(true, false));
        // Een config.json naast de exe betekent draagbaar.
        string portable = Path.Combine(ConfigStorage.ExeFolder, "config.json");
        File.WriteAllText(portable, "{}");
        // The portable marker is deleted in finally, so a failing sync cannot leave the executable
        // folder in portable mode for later tests.
        try { AutostartHelper.SyncRunValueSilently(true, false); }
        finally { File.Delete(portable); }
        // Autostart was asked for with true, yet portable mode removes the value.
        Assert.Null(Run());
    }

    private static string? Run()
    {
        using RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKey);
        return key?.GetValue("SnelMenu") as string;
    }
}
