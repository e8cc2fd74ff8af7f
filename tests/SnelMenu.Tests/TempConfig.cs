[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SnelMenu.Tests;

/// <summary>Zet de configmap van SnelMenu (via XDG_CONFIG_HOME) op een lege tijdelijke map.</summary>
internal sealed class TempConfig : IDisposable
{
    private readonly string? _old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    public string Root { get; } = Path.Combine(Path.GetTempPath(), "snelmenu-test-" + Guid.NewGuid().ToString("N"));

    public TempConfig()
    {
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _old);
        try { Directory.Delete(Root, true); } catch { }
    }
}
