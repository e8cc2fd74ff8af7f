/*
 * Checks how UpdateClient.Parse turns a reply body into an UpdateReply of kind Text, Download or
 * Changelog, and which bodies it rejects with an UpdateException.
 */
namespace SnelMenu.Tests;

public class UpdateClientParseTests
{
    [Fact]
    public void ParseReadsTextDownloadAndChangelogReplies()
    {
        Loc.Init("nl", null);
        // The leading byte-order mark and space are skipped and the icon is upper-cased. The
        // message ends where the next "TEXT|" begins.
        UpdateReply text = UpdateClient.Parse("\uFEFF TEXT|chkmark|Je gebruikt de nieuwste versie.TEXT|INFO|rest");
        Assert.Equal((ReplyKind.Text, "CHKMARK", "Je gebruikt de nieuwste versie."), (text.Kind, text.Icon, text.Message));

        UpdateReply download = UpdateClient.Parse("DOWNLOAD|vreemd||setup.exe");
        // An unknown icon becomes INFO and an empty message gets a Dutch default. A relative link
        // is resolved against UpdateSettings.BaseUrl.
        Assert.Equal((ReplyKind.Download, "INFO", "Er is een nieuwe versie beschikbaar."), (download.Kind, download.Icon, download.Message));
        Assert.Equal(new Uri(new Uri(UpdateSettings.BaseUrl), "setup.exe").AbsoluteUri, download.Url);

        UpdateReply changelog = UpdateClient.Parse("CHANGELOG|");
        // An empty changelog also gets a default text.
        Assert.Equal((ReplyKind.Changelog, "Er is geen changelog informatie beschikbaar."), (changelog.Kind, changelog.Message));
    }

    /// <summary>
    /// A TEXT reply without a message is refused. A download link is refused for ftp, and for plain
    /// http as well.
    /// </summary>
    [Theory]
    [InlineData("", "Het antwoord was leeg.")]
    [InlineData("<html><body>Fout</body></html>", "Het antwoord was een webpagina.")]
    [InlineData("Onbekend antwoord", "Ontvangen: Onbekend antwoord")]
    [InlineData("TEXT|INFO|", "Ontvangen: TEXT|INFO|")]
    [InlineData("DOWNLOAD|INFO|Nieuw|ftp://host/setup.exe", "De update-website gaf een downloadlink die niet wordt ondersteund.")]
    [InlineData("DOWNLOAD|INFO|Nieuw|http://host/setup.exe", "De update-website gaf een downloadlink die niet wordt ondersteund.")]
    public void ParseRejectsWhatIsNoReply(string body, string expected)
    {
        Loc.Init("nl", null);
        UpdateException error = Assert.Throws<UpdateException>(() => UpdateClient.Parse(body));
        // EndsWith is used because the message may carry text before the reason.
        Assert.EndsWith(expected, error.Message);
    }
}
