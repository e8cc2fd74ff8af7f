using System.Diagnostics;
using System.Net;

namespace SnelMenu;

// Kleine aanvullingen voor .NET Framework 4.8, dat deze onderdelen van nieuwere .NET-versies mist.

/// <summary>Wat nieuwere .NET-versies voor Windows Forms zelf genereren.</summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}

internal static class NetShims
{
    extension(Environment)
    {
        /// <summary>Milliseconden sinds een vast moment, zonder de overloop van TickCount na 24,9 dagen.</summary>
        public static long TickCount64 => Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
    }

    extension(HttpRequestException ex)
    {
        /// <summary>Op .NET Framework draagt een HttpRequestException nooit een statuscode mee.</summary>
        public HttpStatusCode? StatusCode => null;
    }
}
