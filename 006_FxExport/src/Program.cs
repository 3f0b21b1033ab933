/*
 * Sets up logging with console output and no event log, runs one export pass, then logs the end.
 */
using Utility.Helpers;
using Utility.Logging;

namespace FxExport
{
    class Program
    {
        static void Main(string[] args)
        {
            Log.EventLogEnabled = false;
            Log.InitLog();
            Log.ApplicationStarted();
            Log.EnableConsoleOutput();

            var perform = new CustomForexExport();
            perform.Perform();

            Log.ApplicationEnded();
        }
    }
}
