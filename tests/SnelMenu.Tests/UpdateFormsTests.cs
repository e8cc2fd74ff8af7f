/*
 * Tests the update windows against the UpdateServer stub, which runs on a free local port. The
 * startup notice returns the user's choice, UpdateForm reports a downloaded file that is no
 * installer, and a check ends with a message and the progress bar at 100 or 0. The tests set the
 * process-wide SNELMENU_UPDATE_URL to the stub's address and clear it in finally.
 */
using SnelMenu.Stubs;
using static SnelMenu.Tests.FormControls;

namespace SnelMenu.Tests;

public class UpdateFormsTests
{
    [Theory]
    [InlineData("Downloaden", true)]
    [InlineData("Later", false)]
    public void TheStartupNoticeShowsTheVersionAndGivesTheChoice(string button, bool accepted)
    {
        Loc.Init("nl", null);
        UpdateReply reply = UpdateClient.Parse("DOWNLOAD|INFO|SnelMenu 3.5 is beschikbaar.\nMeer tekst.|setup.exe");
        // Only the first line of the reply message, the part before "\n", goes into the notice.
        using var notice = new UpdateNoticeForm(reply.Message.Split('\n')[0]);
        notice.Show();
        Assert.Contains(All(notice), c => c.Text == "SnelMenu 3.5 is beschikbaar.");

        All(notice).OfType<Button>().Single(b => b.Text == button).PerformClick();
        Assert.Equal(accepted, notice.Accepted);
        // Either button records the choice and hides the notice.
        Assert.False(notice.Visible);
    }

    [Fact]
    public void ADownloadThatIsNoInstallerKeepsItsMessage()
    {
        Loc.Init("nl", null);
        // A unique name keeps repeated runs from clashing in the shared output folder, which is
        // where the stub serves downloads from.
        string name = "geen-installer-" + Guid.NewGuid().ToString("N") + ".exe";
        string served = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        string releases = Path.GetTempFileName();
        File.WriteAllText(served, "<html>geen installer</html>");
        // The fields are id, version, channel, installer, Dutch notes and English notes. The
        // installer field must equal the file name, or the stub answers 404.
        File.WriteAllText(releases, $"40 | 4.0 | stable | {name} | Nieuw. | New.\n");
        using var server = new UpdateServer(0, releases);
        Environment.SetEnvironmentVariable("SNELMENU_UPDATE_URL", server.BaseUrl);
        try
        {
            UpdateReply reply = UpdateClient.Parse("DOWNLOAD|INFO|Nieuw.|download/" + name);
            using var form = new UpdateForm(() => (false, false), reply);
            // The HTML content fails the installer check, and the bar ends at 0.
            ShowUntilMessage(form, "Het gedownloade bestand is geen geldig installatieprogramma.", 0);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SNELMENU_UPDATE_URL", null);
            File.Delete(releases);
            File.Delete(served);
        }
    }

    [Theory]
    [InlineData("notemplate.php", "Je gebruikt de nieuwste versie.", 100)]
    [InlineData("andere.php", "Onbekend programma.", 0)]
    public void ACheckEndsWithTheBarFullOrAtZeroUnderAnError(string page, string message, int percent)
    {
        Loc.Init("nl", null);
        string releases = Path.GetTempFileName();
        using var server = new UpdateServer(0, releases);
        // With andere.php the stub answers "Onbekend programma.". With the empty releases file,
        // the real page finds no newer release than the current version and reports that the
        // newest version is in use.
        Environment.SetEnvironmentVariable("SNELMENU_UPDATE_URL", server.BaseUrl.Replace("notemplate.php", page));
        try
        {
            using var form = new UpdateForm(() => (false, false), autoCheck: true);
            ShowUntilMessage(form, message, percent);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SNELMENU_UPDATE_URL", null);
            File.Delete(releases);
        }
    }

    /// <summary>
    /// Toont het venster tot de melding er staat en laat late voortgangsmeldingen nog aankomen;
    /// de balk moet dan op <paramref name="percent"/> staan.
    /// </summary>
    private static void ShowUntilMessage(UpdateForm form, string message, int percent)
    {
        // The current context is kept so that finally can put it back for later tests.
        SynchronizationContext? xunitContext = SynchronizationContext.Current;
        try
        {
            // Zoals in Application.Run lopen voortzettingen en voortgangsmeldingen via de berichtenlus van het venster.
            SynchronizationContext.SetSynchronizationContext(new FormContext(form));
            form.Show();
            // The loop pumps messages for up to 500 × 20 ms = 10 s, until some control shows the
            // message.
            for (int i = 0; i < 500 && !All(form).Any(c => c.Text == message); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Then it pumps for 25 × 20 ms = 0.5 s more before the bar is read.
            for (int i = 0; i < 25; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.Contains(All(form), c => c.Text == message);
            Assert.Equal(percent, All(form).OfType<ProgressBar>().Single().Value);
        }
        finally { SynchronizationContext.SetSynchronizationContext(xunitContext); }
    }

    /// <summary>
    /// Post naar de thread van het venster. Mono's WindowsFormsSynchronizationContext post naar de thread
    /// waarop Windows Forms het eerst werd gebruikt, en xunit wisselt per test van thread.
    /// </summary>
    private sealed class FormContext(Control control) : SynchronizationContext
    {
        /// <summary>
        /// BeginInvoke queues the callback on the form's thread, where the DoEvents loops above run
        /// it.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => control.BeginInvoke(d, state);
    }
}
