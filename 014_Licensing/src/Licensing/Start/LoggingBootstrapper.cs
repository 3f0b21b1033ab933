using System;
using Utility;
using Utility.Logging;

namespace Licensing
{
    /// <summary>
    /// The first step of the start: the log level from the command line ("/LogLevel:Debug").
    /// </summary>
    internal static class LoggingBootstrapper
    {
        public static void Initialize()
        {
            if (Enum.TryParse(CommandLine.GetParam("LogLevel"), true, out Log.Level level))
            {
                Log.SetLogLevel(level);
            }
        }
    }
}
