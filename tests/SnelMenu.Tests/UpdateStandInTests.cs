/*
 * Runs UpdateClient against a local UpdateServer that reads a temporary two-line releases file.
 * The two checks give a text reply and then a download, the download keeps the served file name,
 * and a request for a missing file must raise UpdateException.
 */
using SnelMenu.Stubs;

namespace SnelMenu.Tests;

public class UpdateStandInTests
{
    [Fact]
    public async Task UpdateClientChecksAndDownloadsFromTheStandIn()
    {
        string releases = Path.GetTempFileName();
        File.WriteAllText(releases, "33 | 3.3 | stable | SnelMenu-Setup.exe | Nu. | Now.\n34 | 3.4 beta | beta | SnelMenu-Setup.exe | Test. | Test.\n");
        using var server = new UpdateServer(0, releases);
        Environment.SetEnvironmentVariable("SNELMENU_UPDATE_URL", server.BaseUrl);
        try
        {
            var current = UpdateClient.Parse(await UpdateClient.GetPageAsync(UpdateSettings.CheckUrl(false, false), null, default));
            Assert.Equal((ReplyKind.Text, "CHKMARK"), (current.Kind, current.Icon));

            var newer = UpdateClient.Parse(await UpdateClient.GetPageAsync(UpdateSettings.CheckUrl(false, true), null, default));
            Assert.Equal(ReplyKind.Download, newer.Kind);

            string file = await UpdateClient.DownloadAsync(newer.Url!, null, default);
            Assert.Equal("SnelMenu-Setup.exe", Path.GetFileName(file));

            // Resolving a relative name against the download URL keeps the same host and
            // directory, so the request fails only because the file is absent.
            string missing = new Uri(new Uri(newer.Url!), "missing.exe").AbsoluteUri;
            await Assert.ThrowsAsync<UpdateException>(() => UpdateClient.DownloadAsync(missing, null, default));
        }
        finally
        {
            // Clearing the variable and deleting the temporary file here runs even when an
            // assertion throws.
            Environment.SetEnvironmentVariable("SNELMENU_UPDATE_URL", null);
            File.Delete(releases);
        }
    }
}
