/*
 * Checks for updates by fetching a text page from the update website, decoding it and parsing it
 * into an UpdateReply, and downloads the installer it points to. GetPageAsync and DownloadAsync
 * share one HttpClient and stream the body in chunks while reporting progress. Every failure
 * leaves them as an UpdateException: HTTP status codes go through DescribeStatus and other
 * exceptions through Translate. Parse reads the text in one of three formats, and its DOWNLOAD
 * link goes through ResolveDownloadUrl before DownloadAsync fetches it into a fixed temp folder.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;

namespace SnelMenu;

/// <summary>
/// De update-check zelf: een pagina van de update-website ophalen en het antwoord
/// uitlezen. Het antwoord is platte tekst, geen JSON. Daaruit wordt afgelezen of er
/// een nieuwe versie is, wat er veranderd is en waar het installatieprogramma te halen
/// is. Daarnaast het downloaden van dat installatieprogramma.
/// </summary>
internal static class UpdateClient
{
    /// <summary>
    /// Upper limit of 1 MiB on the page body; reading stops with an UpdateException as soon as the
    /// buffered length passes it, so an endless or oversized response cannot fill memory.
    /// </summary>
    private const int MaxPageBytes = 1048576;

    // Eén HttpClient voor het hele programma.
    private static readonly HttpClient Http = CreateClient();

    /// <summary>
    /// Every request carries a User-Agent of the product name and BuildInfo.Version, and the
    /// timeout from UpdateSettings applies to each whole request.
    /// </summary>
    private static HttpClient CreateClient() => new HttpClient
    {
        Timeout = UpdateSettings.RequestTimeout,
        DefaultRequestHeaders = { UserAgent = { new ProductInfoHeaderValue("SnelMenu", BuildInfo.Version) } },
    };

    /// <summary>Een pagina van de update-website ophalen, als tekst.</summary>
    public static async Task<string> GetPageAsync(string url, IProgress<int>? progress, CancellationToken ct)
    {
        try
        {
            // Progress runs from 5 before the request, to 40 once headers arrive, to 100 at the
            // end; with a known length, 1000 of 2000 bytes read reports 40 + 60·1000/2000 = 70.
            progress?.Report(5);
            // ResponseHeadersRead returns once headers arrive, so the size limit below is checked
            // during streaming rather than after buffering everything.
            using var resp = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
            if (!resp.IsSuccessStatusCode)
                throw new UpdateException(DescribeStatus(resp.StatusCode));

            progress?.Report(40);
            // ContentLength is -1 when the header is missing; then only the 40 and 100 steps are
            // reported.
            long total = resp.Content.Headers.ContentLength ?? -1;

            using var ms = new MemoryStream();
            using var stream = await resp.Content.ReadAsStreamAsync(ct);
            var buf = new byte[8192];
            int read;
            while ((read = await stream.ReadAsync(buf, ct)) > 0)
            {
                ms.Write(buf, 0, read);
                if (ms.Length > MaxPageBytes)
                    throw new UpdateException(
                        Loc.T("Het antwoord van de update-website is onverwacht groot."));
                if (total > 0)
                    progress?.Report(40 + (int)(60 * ms.Length / total));
            }
            progress?.Report(100);

            // The charset from Content-Type, if any, is passed on so Decode can try it first.
            return Decode(ms.ToArray(), resp.Content.Headers.ContentType?.CharSet);
        }
        catch (UpdateException) { throw; }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch (Exception ex) { throw Translate(ex); }
    }

    /// <summary>
    /// Tries the declared charset first, with surrounding quotes removed. An unknown name throws
    /// ArgumentException and falls through to strict UTF-8, and if that finds invalid bytes,
    /// Latin1, which never fails.
    /// </summary>
    private static string Decode(byte[] bytes, string? charset)
    {
        if (!string.IsNullOrWhiteSpace(charset))
        {
            try { return Encoding.GetEncoding(charset.Trim('"')).GetString(bytes); }
            catch (ArgumentException) { /* onbekende codering: raden */ }
        }
        try
        {
            return new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true).GetString(bytes);
        }
        catch (DecoderFallbackException)
        {
            // Faalt de utf-8-controle, dan is de pagina bijvoorbeeld in het oude
            // Windows-1252 geschreven; latin1 kan elk byte weergeven.
            return Encoding.Latin1.GetString(bytes);
        }
    }

    /// <summary>
    /// Het antwoord van de website omzetten naar een <see cref="UpdateReply"/>. Het antwoord
    /// bevat een woord voor het soort antwoord, gevolgd door een splitser "|". Bij TEXT volgen
    /// het pictogram, de splitser en de tekst; bij DOWNLOAD het pictogram, de splitser, de
    /// tekst, de splitser en de link. Al het andere is de changelog.
    /// </summary>
    public static UpdateReply Parse(string body)
    {
        // A UTF-8 byte order mark survives GetString as U+FEFF, so it is stripped before trimming.
        body = body.TrimStart('\uFEFF').Trim();

        // Het woord vóór de eerste splitser "|" kiest hoe de rest wordt gelezen.
        var marker = Token.Match(body);
        // The regex may match anywhere in the body; any text before the first TEXT|, DOWNLOAD| or
        // CHANGELOG| is ignored, and a body without one is an error.
        if (!marker.Success)
            throw Unexpected(body);
        string type = marker.Groups[1].Value;
        var rest = body[(marker.Index + marker.Length)..];

        switch (type)
        {
            case "TEXT":
            {
                int sep = rest.IndexOf('|');
                if (sep < 0)
                    throw Unexpected(body);
                string icon = NormalizeIcon(rest[..sep]);
                string message = rest[(sep + 1)..];
                // Alles vanaf een volgende "TEXT|" hoort niet meer bij de melding.
                int token = message.IndexOf("TEXT|", StringComparison.Ordinal);
                // A repeated "TEXT|" cuts the message short; at position 0 it is kept, so a
                // message that itself starts with it is not emptied.
                if (token > 0)
                    message = message[..token];
                message = message.Trim();
                if (message.Length == 0)
                    throw Unexpected(body);
                return new(ReplyKind.Text, icon, message, null);
            }

            case "DOWNLOAD":
            {
                // The first '|' ends the icon and the last '|' starts the link, so the message may
                // contain '|': for "INFO|a|b|setup.exe" the icon is INFO, the message "a|b" and
                // the link "setup.exe". Fewer than two separators is an error.
                int icon = rest.IndexOf('|');
                int link = rest.LastIndexOf('|');
                if (icon < 0 || link <= icon)
                    throw Unexpected(body);
                string message = rest[(icon + 1)..link].Trim();
                string url = ResolveDownloadUrl(rest[(link + 1)..].Trim());
                // An empty message is allowed here and replaced by a default text, unlike TEXT,
                // where it is an error.
                if (message.Length == 0)
                    message = Loc.T("Er is een nieuwe versie beschikbaar.");
                return new(ReplyKind.Download, NormalizeIcon(rest[..icon]), message, url);
            }

            // CHANGELOG ends up here; the whole remainder is the text and the icon is always INFO.
            default:
                string text = rest.Trim();
                if (text.Length == 0)
                    text = Loc.T("Er is geen changelog informatie beschikbaar.");
                return new(ReplyKind.Changelog, "INFO", text, null);
        }
    }

    /// <summary>
    /// Case-insensitive: " error " becomes ERROR, and any unknown value falls back to INFO.
    /// </summary>
    private static string NormalizeIcon(string icon)
    {
        icon = icon.Trim().ToUpperInvariant();
        return icon is "ERROR" or "CHKMARK" or "INFO" ? icon : "INFO";
    }

    private static string ResolveDownloadUrl(string raw)
    {
        // An empty or unparsable link throws an UpdateException directly.
        if (raw.Length == 0 || !Uri.TryCreate(raw, UriKind.RelativeOrAbsolute, out var uri))
            throw new UpdateException(Loc.T("De update-website gaf een ongeldige downloadlink."));
        // A relative link such as "setup.exe" is resolved against UpdateSettings.BaseUrl.
        if (!uri.IsAbsoluteUri)
            uri = new Uri(new Uri(UpdateSettings.BaseUrl), uri);
        // Het installatieprogramma komt over https; http alleen als de update-website zelf (een
        // instelling die naar een testserver wijst) al over http loopt.
        if (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != new Uri(UpdateSettings.BaseUrl).Scheme)
            throw new UpdateException(Loc.T("De update-website gaf een downloadlink die niet wordt ondersteund."));
        // The absolute form is returned so DownloadAsync receives a complete URL.
        return uri.AbsoluteUri;
    }

    /// <summary>
    /// Builds the error for an unreadable reply: a fixed prefix plus a short hint, namely empty,
    /// HTML-like when both '&lt;' and '&gt;' occur, or the body itself.
    /// </summary>
    private static UpdateException Unexpected(string body)
    {
        string prefix = Loc.T("De update-website gaf een onverwacht antwoord, waardoor niet bekend is of er een nieuwe versie is.");
        var clean = body.Trim();
        if (clean.Length == 0)
            return new UpdateException(Loc.F("{0}\n\nHet antwoord was leeg.", prefix));
        // Een HTML-pagina in plaats van de antwoordtekst.
        if (clean.Contains('<') && clean.Contains('>'))
            return new UpdateException(Loc.F("{0}\n\nHet antwoord was een webpagina.", prefix));

        // Whitespace runs collapse to one space and the body is cut to 200 characters plus "..."
        // to keep the message readable.
        clean = Regex.Replace(clean, @"\s+", " ");
        if (clean.Length > 200)
            clean = clean[..200] + "...";
        return new UpdateException(Loc.F("{0}\n\nOntvangen: {1}", prefix, clean));
    }

    /// <summary>
    /// Arms are tried in order, so 502, 503 and 504 get the "temporarily unreachable" text before
    /// the general &gt;= 500 arm; anything else, such as 400, shows both the number and the enum
    /// name.
    /// </summary>
    private static string DescribeStatus(HttpStatusCode code) => (int)code switch
    {
        404 => Loc.T("De pagina op de update-website is niet gevonden (fout 404)."),
        401 or 403 => Loc.F("De update-website weigert de toegang (fout {0}).", (int)code),
        408 or 502 or 503 or 504 => Loc.F("De update-website is tijdelijk niet bereikbaar (fout {0}). Probeer het later opnieuw.", (int)code),
        >= 500 => Loc.F("De update-website meldt een serverfout (fout {0}). Probeer het later opnieuw.", (int)code),
        _ => Loc.F("De update-website gaf een onverwachte foutcode ({0}, {1}).", (int)code, code),
    };

    /// <summary>
    /// Order matters: a HttpRequestException with a status code is handled first, then one caused
    /// by an AuthenticationException, then every other one as a connection failure. A cancellation
    /// that reaches here is the HttpClient timeout, since callers rethrow cancellations requested
    /// through their own token.
    /// </summary>
    private static UpdateException Translate(Exception ex) => ex switch
    {
        UpdateException u => u,
        HttpRequestException h when h.StatusCode is { } code
            => new UpdateException(DescribeStatus(code)),
        HttpRequestException when ex.InnerException is AuthenticationException
            => new UpdateException(Loc.T("De beveiligde verbinding (https) met de update-website kon niet worden opgezet. "
               + "Controleer of de datum en tijd op je computer kloppen.")),
        HttpRequestException
            => new UpdateException(Loc.T("Kan geen verbinding maken met de update-website. "
               + "Controleer je internetverbinding en probeer het later opnieuw.")),
        OperationCanceledException
            => new UpdateException(Loc.T("De update-website reageerde niet op tijd. Probeer het later opnieuw.")),
        IOException or UnauthorizedAccessException
            => new UpdateException(Loc.F("Het bestand kon niet worden opgeslagen:\n{0}", ex.Message)),
        _ => new UpdateException(Loc.F("Er ging iets mis bij het raadplegen van de update-website:\n{0}", ex.Message)),
    };

    // Het woord dat het soort antwoord aangeeft, gevolgd door de splitser.
    private static readonly Regex Token =
        new(@"(TEXT|DOWNLOAD|CHANGELOG)\|", RegexOptions.CultureInvariant);

    /// <summary>
    /// Het installatieprogramma downloaden naar de map voor tijdelijke bestanden. Staan
    /// er nog oude bestanden in die map, dan worden die eerst verwijderd. Geeft het pad terug.
    /// </summary>
    public static async Task<string> DownloadAsync(string url, IProgress<(long done, long total)>? progress, CancellationToken ct)
    {
        // Stays null until the target name is known, so the catch block deletes only a file this
        // call created.
        string? target = null;
        try
        {
            string dir = Path.Combine(Path.GetTempPath(), "SnelMenu-update");
            Directory.CreateDirectory(dir);
            // Files from earlier runs are removed first; one that cannot be deleted is skipped and
            // the download continues.
            foreach (var stale in Directory.GetFiles(dir))
            {
                try { File.Delete(stale); }
                catch { /* nog in gebruik, komt bij de volgende keer vanzelf goed */ }
            }

            using var resp = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
            if (!resp.IsSuccessStatusCode)
                throw new UpdateException(DescribeStatus(resp.StatusCode));

            var media = resp.Content.Headers.ContentType?.MediaType;
            if (media != null && media.StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                throw new UpdateException(Loc.T("De downloadlink gaf een webpagina in plaats van het installatiebestand."));

            target = Path.Combine(dir, FileNameFor(resp, url));
            long total = resp.Content.Headers.ContentLength ?? -1;

            using (var src = await resp.Content.ReadAsStreamAsync(ct))
            using (var dst = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.None, 81920, useAsync: true))
            {
                var buf = new byte[81920];
                long done = 0;
                int read;
                while ((read = await src.ReadAsync(buf, ct)) > 0)
                {
                    await dst.WriteAsync(buf.AsMemory(0, read), ct);
                    done += read;
                    // total is -1 when the server sends no length; done is the running byte count.
                    progress?.Report((done, total));
                }
            }

            // Alleen nog een laatste controle: een .exe, geen HTML-foutpagina.
            var head = new byte[2];
            // The file is reopened only after the write stream is disposed, so every byte is on
            // disk before the check.
            using (var fs = File.OpenRead(target))
            {
                // A file shorter than two bytes fails the check as well.
                if (fs.Read(head, 0, 2) != 2 || head[0] != 'M' || head[1] != 'Z')
                    throw new UpdateException(Loc.T("Het gedownloade bestand is geen geldig installatieprogramma."));
            }
            return target;
        }
        catch (Exception ex)
        {
            // The partial or rejected file is deleted, and errors while deleting are ignored so
            // the original exception is reported.
            if (target != null)
                try { File.Delete(target); } catch { }
            if (ex is UpdateException) throw;
            // Cancellations the caller requested pass through unchanged; others, such as the
            // client timeout, are translated.
            if (ex is OperationCanceledException && ct.IsCancellationRequested) throw;
            throw Translate(ex);
        }
    }

    private static string FileNameFor(HttpResponseMessage resp, string url)
    {
        // The RFC 5987 FileNameStar wins over FileName; quotes and whitespace are removed.
        var name = (resp.Content.Headers.ContentDisposition?.FileNameStar
                 ?? resp.Content.Headers.ContentDisposition?.FileName)
                ?.Trim().Trim('"');
        if (string.IsNullOrWhiteSpace(name))
            name = Path.GetFileName((resp.RequestMessage?.RequestUri ?? new Uri(url)).LocalPath);
        foreach (var c in Path.GetInvalidFileNameChars())
            name = name.Replace(c, '_');
        // Anything that does not end in .exe, such as "installer.msi" or an empty name, is
        // replaced by a fixed name, so the saved file always has that extension.
        if (!name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            name = "SnelMenu-Setup.exe";
        return name;
    }
}
