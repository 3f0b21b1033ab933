using System;
using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// The views' log facade; every entry goes to the application log (Utility.Logging.Log). A
    /// message is written as it is, never used as a format string unless arguments are given.
    /// </summary>
    internal static class Logger
    {
        public static LogWriter Instance { get; } = new LogWriter();

        public static void Add(string message) => Utility.Logging.Log.Write(message);

        public static void Info(string message) => Utility.Logging.Log.Info("{0}", message);

        public static void Information(string message) => Info(message);

        public static void WriteLine(string message) => Utility.Logging.Log.Write(message);

        public static void TraceMessage(string message) => Utility.Logging.Log.Trace("{0}", message);

        public static void Log(Utility.Logging.Log.Level level, string message)
        {
            switch (level)
            {
                case Utility.Logging.Log.Level.Trace: Utility.Logging.Log.Trace("{0}", message); break;
                case Utility.Logging.Log.Level.Debug: Utility.Logging.Log.Diagnostics("{0}", message); break;
                case Utility.Logging.Log.Level.Warning: Utility.Logging.Log.Warning("{0}", message); break;
                case Utility.Logging.Log.Level.Error: Utility.Logging.Log.Error("{0}", message); break;
                default: Utility.Logging.Log.Info("{0}", message); break;
            }
        }

        public static void Log(Exception exception) => Utility.Logging.Log.Error(exception);

        public static void Log(Exception exception, string message) => Utility.Logging.Log.Error(exception, "{0}", message);

        public static void Error(string message) => Utility.Logging.Log.Error("{0}", message);

        public static void Error(Exception exception, string message, params object[] args) => Utility.Logging.Log.Error(exception, args.Length == 0 ? message?.Replace("{", "{{").Replace("}", "}}") : message, args);

        public static void Exception(string message) => Error(message);

        public static void Exception(Exception exception, string message) => Log(exception, message);

        public static void LogException(Exception exception, string message) => Log(exception, message);

        public static void LogError(string message, Exception exception) => Log(exception, message);

        public static void LogError(Exception exception, string message) => Log(exception, message);

        public static void TraceError(Exception exception, string message) => Log(exception, message);

        /// <summary>
        /// The same facade as an object, for callers that log through Logger.Instance.
        /// </summary>
        internal sealed class LogWriter
        {
            public void Info(string message) => Logger.Info(message);

            public void Exception(Exception exception, string message) => Logger.Log(exception, message);

            public void Log(Utility.Logging.Log.Level level, string message) => Logger.Log(level, message);
        }
    }
}
