using Microsoft.Win32;

namespace SnelMenu.Tests;

public class AutostartTests
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    [Fact]
    public void ApplySetsAndRemovesTheRunValue()
    {
        using var saved = new SavedRegistryValues(RunKey, "SnelMenu");
        string? Run()
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKey);
            return key?.GetValue("SnelMenu") as string;
        }

        Assert.Null(AutostartHelper.Apply(true, false));
        Assert.Equal("\"" + Application.ExecutablePath + "\"", Run());
        Assert.Null(AutostartHelper.Apply(false, false));
        Assert.Null(Run());
    }
}
