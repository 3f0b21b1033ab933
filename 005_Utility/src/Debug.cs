using System.Diagnostics;
using Utility.Logging;

namespace Utility
{
    public static class Debug
    {
        /// <summary>
        /// Under a debugger, logs from the given level on.
        /// </summary>
        public static void Setup(Log.Level level)
        {
            if (Debugger.IsAttached)
            {
                Log.SetLogLevel(level);
            }
        }

        public static void Error(System.Exception exception, string message) => Log.Error(exception, message);
    }
}
