// Stand-in for the update website (UpdateSettings.BaseUrl): answers SnelMenu's version check and changelog
// requests from a releases file (read at each request) and serves the setup stand-in next to it.
// Run: mono UpdateServer.exe PORT RELEASES-FILE   (port 0 picks a free one); prints the base URL to use.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SnelMenu.Stubs;

public sealed class UpdateServer : IDisposable
{
    private const string ProgId = "3";
    private readonly HttpListener _listener = new();
    private readonly string _releasesFile;
    private readonly string _origin;

    public string BaseUrl => _origin + "/notemplate.php?p=11";

    public UpdateServer(int port, string releasesFile)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        _releasesFile = releasesFile;
        _origin = "http://127.0.0.1:" + port;
        _listener.Prefixes.Add(_origin + "/");
        _listener.Start();
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        var server = new UpdateServer(int.Parse(args[0]), args[1]);
        Console.WriteLine(server.BaseUrl);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Dispose() => _listener.Close();

    private record struct Release(int Id, string Version, string Channel, string Installer, string NotesNl, string NotesEn);

    private Release[] ReadReleases() => File.ReadAllLines(_releasesFile)
        .Where(line => line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
        .Select(line => line.Split('|').Select(f => f.Trim().Replace("\\n", "\n")).ToArray())
        .Where(f => f.Length == 6 && int.TryParse(f[0], out _))
        .Select(f => new Release(int.Parse(f[0]), f[1], f[2], f[3], f[4], f[5]))
        .OrderByDescending(r => r.Id)
        .ToArray();

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch { return; }
            try { Answer(context.Request, context.Response); }
            catch (Exception ex) { Console.Error.WriteLine(ex); context.Response.StatusCode = 500; }
            finally { context.Response.Close(); }
        }
    }

    private void Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        var releases = ReadReleases();
        string path = request.Url.AbsolutePath;
        if (path.StartsWith("/download/"))
        {
            string name = Uri.UnescapeDataString(path.Substring("/download/".Length));
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            if (!releases.Any(r => r.Installer == name) || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            response.ContentType = "application/octet-stream";
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "\"");
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            return;
        }

        var q = request.QueryString;
        bool en = q["taal"] == "en";
        string reply;
        if (path != "/notemplate.php" || q["progid"] != ProgId)
            reply = "TEXT|ERROR|" + (en ? "Unknown program." : "Onbekend programma.");
        else if (q["actie"] == "versiecontrole")
        {
            int.TryParse(q["versie"], out int current);
            var newest = releases.FirstOrDefault(r => r.Channel == "stable"
                || (r.Channel == "beta" && q["beta"] == "1") || (r.Channel == "alpha" && q["alpha"] == "1"));
            if (newest.Id <= current) // also when no release counts (Id 0)
                reply = "TEXT|CHKMARK|" + (en ? "You are using the newest version." : "Je gebruikt de nieuwste versie.");
            else
                reply = "DOWNLOAD|INFO|"
                    + (en ? $"SnelMenu {newest.Version} ({newest.Channel}) is available.\n{newest.NotesEn}"
                          : $"SnelMenu {newest.Version} ({newest.Channel}) is beschikbaar.\n{newest.NotesNl}")
                    + "|" + _origin + "/download/" + Uri.EscapeDataString(newest.Installer);
        }
        else if (q["actie"] == "changelog")
            reply = "CHANGELOG|" + string.Join("\n\n", releases.Select(r =>
                $"{r.Version} ({r.Channel})\n" + (en ? r.NotesEn : r.NotesNl)));
        else
            reply = "TEXT|ERROR|" + (en ? "Unknown request." : "Onbekende vraag.");

        byte[] body = Encoding.UTF8.GetBytes(reply);
        response.ContentType = "text/plain; charset=utf-8";
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }
}
