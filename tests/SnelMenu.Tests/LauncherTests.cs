/*
 * Checks that Launcher.Run starts a target with its arguments in its working folder, and that it
 * returns a Dutch message instead of throwing when the target is missing or cannot be started.
 */
using System.Diagnostics;

namespace SnelMenu.Tests;

public class LauncherTests
{
    [Fact]
    public void RunStartsTheTargetWithItsArgumentsInItsWorkingFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "snelmenu-run-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string script = Path.Combine(dir, "doel.sh");
        // The script writes its arguments to uit.txt in its current folder, so that one file
        // proves both the arguments and the working directory.
        File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"$(pwd)/uit.txt\"\n");
        // chmod makes the script executable, so this test needs a Unix system.
        Process.Start("chmod", "+x \"" + script + "\"")!.WaitForExit();

        string? error = Launcher.Run(new MenuItemConfig { Name = "Doel", Target = script, Arguments = "een twee", WorkingDirectory = dir });

        Assert.Null(error);
        string output = Path.Combine(dir, "uit.txt");
        // The script may not be done when Run returns, so the test waits up to 50 × 100 ms = 5 s
        // for the output file.
        for (int i = 0; i < 50 && !File.Exists(output); i++) Thread.Sleep(100);
        Assert.Equal("een twee", File.ReadAllText(output).Trim());
    }

    [Fact]
    public void RunReportsAMissingTargetAndAFailedStart()
    {
        Loc.Init("nl", null);
        Assert.Equal("Dit menu-item heeft geen doel (target) ingesteld.", Launcher.Run(new MenuItemConfig { Name = "Leeg" }));
        string? error = Launcher.Run(new MenuItemConfig { Name = "Weg", Target = "/bestaat/niet.exe" });
        // The message quotes the item name, and the target path follows after a blank line.
        Assert.StartsWith("\"Weg\" kon niet worden geopend:\n\n/bestaat/niet.exe", error);
    }
}
