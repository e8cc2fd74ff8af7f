namespace SnelMenu.Tests;

public class NativeIconTests
{
    [Fact]
    public void IconsComeFromTheProgramsExeAndFromAnIcoFile()
    {
        using var started = new Bitmap(1, 1); // GDI+ runs, as in the program

        string exe = typeof(Program).Assembly.Location;
        Assert.Equal(1u, NativeMethods.ExtractIconEx(exe, -1, null, null, 0));
        using var image = IconProvider.FromSpec(exe + ",0");
        Assert.NotNull(image);
        Assert.NotEqual(0, image!.GetPixel(image.Width / 2, image.Height / 2).A);

        string ico = Path.Combine(Path.GetTempPath(), "snelmenu-tests-app.ico");
        using (var resource = typeof(Program).Assembly.GetManifestResourceStream("SnelMenu.app.ico")!)
        using (var file = File.Create(ico))
            resource.CopyTo(file);
        Assert.Equal(1u, NativeMethods.ExtractIconEx(ico, -1, null, null, 0));
        var large = new IntPtr[1];
        Assert.Equal(1u, NativeMethods.ExtractIconEx(ico, 0, large, null, 1));
        using (var icon = Icon.FromHandle(large[0]))
            Assert.Equal(32, icon.Width);
        Assert.True(NativeMethods.DestroyIcon(large[0]));
    }
}
