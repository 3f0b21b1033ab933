using System;

namespace MarketView
{
    /// <summary>
    /// Writes the UI's handled errors and warnings to the application log.
    /// </summary>
    internal static class ErrorLogger
    {
        internal static void Log(Exception exception) => Utility.Logging.Log.Error(exception);
        internal static void Log(Exception exception, string format, params object[] args) => Utility.Logging.Log.Error(exception, format, args);
        internal static void Error(Exception exception, string format, params object[] args) => Utility.Logging.Log.Error(exception, format, args);
        internal static void LogError(Exception exception, string message) => Utility.Logging.Log.Error(exception, message);
        internal static void Call(Exception exception, string message) => Utility.Logging.Log.Error(exception, message);
        internal static void Warn(string message) => Utility.Logging.Log.Warning(message);
    }
}
