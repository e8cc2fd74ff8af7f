// Stand-in for the SnelMenu setup program: appends the arguments it got (/LANG=..., /DIR=...) to the
// stand-ins' log ($SNELMENU_STUB_LOG, default /tmp/snelmenu-stubs.log) and ends.
using System;
using System.IO;

static class Installer
{
    static void Main(string[] args)
    {
        string log = Environment.GetEnvironmentVariable("SNELMENU_STUB_LOG") ?? "/tmp/snelmenu-stubs.log";
        File.AppendAllText(log, "SnelMenu-Setup.exe " + string.Join(" ", args) + Environment.NewLine);
    }
}
