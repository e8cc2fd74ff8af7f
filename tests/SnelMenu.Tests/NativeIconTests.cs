/*
 * Checks that IconProvider.FromSpec reads an icon from the program's own executable through a
 * "path,index" spec, and from a plain .ico file written from the embedded SnelMenu.app.ico
 * resource.
 */
namespace SnelMenu.Tests;

public class NativeIconTests
{
    [Fact]
    public void IconsComeFromTheProgramsExeAndFromAnIcoFile()
    {
        using var started = new Bitmap(1, 1); // GDI+ runs, as in the program

        string exe = typeof(Program).Assembly.Location;
        using var image = IconProvider.FromSpec(exe + ",0");
        Assert.NotNull(image);
        // A centre pixel that is not fully transparent shows that real icon content was drawn.
        Assert.NotEqual(0, image!.GetPixel(image.Width / 2, image.Height / 2).A);

        string ico = Path.Combine(Path.GetTempPath(), "snelmenu-tests-app.ico");
        using (var resource = typeof(Program).Assembly.GetManifestResourceStream("SnelMenu.app.ico")!)
        using (var file = File.Create(ico))
            resource.CopyTo(file);
        using var fromIco = IconProvider.FromSpec(ico);
        // The icon read from the .ico file comes out at the small-icon size.
        Assert.Equal(SystemInformation.SmallIconSize, fromIco!.Size);
        File.Delete(ico);
    }
}
