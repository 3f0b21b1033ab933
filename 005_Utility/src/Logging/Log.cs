using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Utility.Logging
{
    /// <summary>
    /// Application log. Entries at or above AppLevel go to every log file opened with AddLog, in
    /// the folder set by Init, each named "NAME Log yyyy-MM-dd.txt", and to the console once
    /// EnableConsoleOutput is called.
    /// </summary>
    public static class Log
    {
        public enum Level
        {
            Trace,
            Debug,
            Info,
            Warning,
            Error
        }

        static readonly object sync = new object();
        static readonly Dictionary<string, StreamWriter> logs = new Dictionary<string, StreamWriter>(StringComparer.OrdinalIgnoreCase);
        static bool consoleOutput;
        [ThreadStatic] static string threadName;

        public static Level AppLevel { get; private set; } = Level.Info;

        public static bool EventLogEnabled { get; set; } = true;

        static string folder;
        static readonly string AppName = Reflection.GetApplicationMarketingName() ?? Process.GetCurrentProcess().ProcessName;

        public static void Init(string logFolder = null)
        {
            lock (sync)
            {
                folder = logFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName, "Logs");
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Init and a log named after the application.
        /// </summary>
        public static void InitLog()
        {
            Init();
            AddLog(AppName);
        }

        public static void AddLog(string name)
        {
            lock (sync)
            {
                if (folder == null)
                {
                    Init();
                }
                var path = Path.Combine(folder, $"{name} Log {DateTime.Now:yyyy-MM-dd}.txt");
                if (!logs.ContainsKey(path))
                {
                    var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    logs.Add(path, new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true });
                }
            }
        }

        public static void SetLogLevel(Level level) => AppLevel = level;

        public static void EnableConsoleOutput() => consoleOutput = true;

        public static void Trace(string format, params object[] args) => Entry(Level.Trace, null, format, args);
        public static void Diagnostics(string format, params object[] args) => Entry(Level.Debug, null, format, args);
        public static void Info(string format, params object[] args) => Entry(Level.Info, null, format, args);
        public static void Info(Exception exception, string format = null, params object[] args) => Entry(Level.Info, exception, format, args);
        public static void Warning(string format, params object[] args) => Entry(Level.Warning, null, format, args);
        public static void Warning(Exception exception, string format = null, params object[] args) => Entry(Level.Warning, exception, format, args);
        public static void Error(string format, params object[] args) => Entry(Level.Error, null, format, args);
        public static void Error(Exception exception, string format = null, params object[] args) => Entry(Level.Error, exception, format, args);
        public static void Message(string format, params object[] args) => Info(format, args);
        public static void Exception(Exception exception) => Error(exception);

        /// <summary>
        /// Writes the message whatever the level.
        /// </summary>
        public static void Write(string message) => WriteEntry(Level.Info, message);

        public static void MethodStart()
        {
            if (Level.Debug < AppLevel) return;
            var method = Reflection.CallingMethod(Reflection.CallerOption.Logging);
            Entry(Level.Debug, null, "Start {0}.{1}", method.DeclaringType?.Name, method.Name);
        }

        /// <summary>
        /// A trace entry that opens a logged step; LWE closes it with the calling method's name.
        /// </summary>
        public static void LW(string message) => Entry(Level.Trace, null, message);

        public static void LWE()
        {
            if (Level.Trace < AppLevel) return;
            var method = Reflection.CallingMethod(Reflection.CallerOption.Logging);
            Entry(Level.Trace, null, "End {0}.{1}", method.DeclaringType?.Name, method.Name);
        }

        public static void ApplicationStarted() => Write($"{AppName} {Reflection.GetApplicationVersion()} started");

        public static void ApplicationEnded() => Write($"{AppName} ended");

        /// <summary>
        /// Times the block until the returned timer is disposed.
        /// </summary>
        public static LogTimer StartTimer(string name, Level level) => new LogTimer(name, level);

        public static LogTimer StartTimer(string format, params object[] args) => new LogTimer(Format(format, args), Level.Debug);

        /// <summary>
        /// Names the current thread in log entries until the result is disposed; the previous name
        /// comes back then.
        /// </summary>
        public static IDisposable NamedThread(string name)
        {
            var previous = threadName;
            threadName = name;
            return new Restore(() => threadName = previous);
        }

        public static string GetLogThreadName() => threadName ?? Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString();

        /// <summary>
        /// Copies the lines of other log files, such as the setup's, into this log at the given
        /// level, and deletes the files afterwards if asked.
        /// </summary>
        public static void ReadLogsFromFile(string folder, string searchPattern, Level level, bool deleteAfterReading)
        {
            try
            {
                if (!Directory.Exists(folder)) return;

                foreach (var file in Directory.GetFiles(folder, searchPattern))
                {
                    Entry(level, null, "Contents of {0}:", file);
                    foreach (var line in File.ReadAllLines(file))
                    {
                        Entry(level, null, line);
                    }
                    if (deleteAfterReading)
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception e)
            {
                Warning(e, "Cannot read logs from {0}", folder);
            }
        }

        public static void PurgeOlderThan(TimeSpan age)
        {
            if (folder != null)
            {
                FileJanitor.CleanUpFiles(folder, "* Log *.txt", (int)age.TotalDays, false);
            }
        }

        public static void Flush()
        {
            lock (sync)
            {
                foreach (var log in logs.Values) log.Flush();
                if (consoleOutput) Console.Out.Flush();
            }
        }

        public static void Shutdown()
        {
            lock (sync)
            {
                foreach (var log in logs.Values) log.Dispose();
                logs.Clear();
            }
        }

        internal static void Entry(Level level, Exception exception, string format, params object[] args)
        {
            if (level < AppLevel) return;

            var message = Format(format, args);
            if (exception != null)
            {
                message = message + Environment.NewLine + exception;
            }
            WriteEntry(level, message);

            if (level == Level.Error && EventLogEnabled)
            {
                try
                {
                    EventLog.WriteEntry(AppName, message, EventLogEntryType.Error);
                }
                catch
                {
                    // The event log is optional: no source, no rights or no event log at all.
                }
            }
        }

        static string Format(string format, object[] args) => args == null || args.Length == 0 ? format ?? string.Empty : string.Format(format, args);

        static void WriteEntry(Level level, string message)
        {
            var text = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level,-7} [{GetLogThreadName()}] {message}";
            lock (sync)
            {
                foreach (var log in logs.Values) log.WriteLine(text);
                if (consoleOutput) Console.WriteLine(text);
            }
        }

        sealed class Restore : IDisposable
        {
            readonly Action action;
            public Restore(Action action) => this.action = action;
            public void Dispose() => action();
        }
    }
}
