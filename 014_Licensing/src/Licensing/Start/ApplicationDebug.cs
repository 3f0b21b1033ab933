using System.Diagnostics;
using Utility.Logging;

namespace Licensing
{
    /// <summary>
    /// Sends what the code writes with Trace and Debug to the application log.
    /// </summary>
    internal static class ApplicationDebug
    {
        public static void AddLogSink() => Trace.Listeners.Add(new LogSink());

        private sealed class LogSink : TraceListener
        {
            public override void Write(string message) => Log.Trace(message);

            public override void WriteLine(string message) => Log.Trace(message);
        }
    }
}
