using System;

namespace Utility.Logging
{
    public static class LogExtensions
    {
        public static void Log(this Exception exception, string message) => Logging.Log.Error(exception, message);

        /// <summary>
        /// Logs the warning and hands the value on, so a return can carry its reason.
        /// </summary>
        public static T WithWarning<T>(this T value, string message)
        {
            Logging.Log.Warning(message);
            return value;
        }

        public static T WithError<T>(this T value, Exception exception, string message)
        {
            Logging.Log.Error(exception, message);
            return value;
        }
    }
}
