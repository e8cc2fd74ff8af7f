/*
 * Checks that CrashLog.HandleUi passes the exception to UiError subscribers and writes a Dutch
 * header, the exception type and its message into a log file under the temporary root.
 */
namespace SnelMenu.Tests;

public class CrashLogTests
{
    [Fact]
    public void AUiErrorIsLoggedAndReportedWhileSnelMenuKeepsRunning()
    {
        using var temp = new TempConfig();
        Exception? reported = null;
        Action<Exception> handler = ex => reported = ex;
        CrashLog.UiError += handler;
        try
        {
            var error = new InvalidOperationException("kapot");
            CrashLog.HandleUi(error);
            Assert.Same(error, reported);
            Assert.StartsWith(temp.Root, CrashLog.FilePath);
            string log = File.ReadAllText(CrashLog.FilePath);
            Assert.Contains("Fout in de gebruikersinterface", log);
            Assert.Contains("InvalidOperationException: kapot", log);
        }
        finally { CrashLog.UiError -= handler; }
    }
}
