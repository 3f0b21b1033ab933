using System;
using System.Diagnostics;

namespace Utility.Logging
{
    /// <summary>
    /// Writes how long the block took, at the given level, when disposed.
    /// </summary>
    public class LogTimer : IDisposable
    {
        readonly string name;
        readonly Log.Level level;
        readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public LogTimer(string name, Log.Level level)
        {
            this.name = name;
            this.level = level;
        }

        public void Dispose() => Log.Entry(level, null, "{0} took {1} ms", name, stopwatch.ElapsedMilliseconds);
    }
}
