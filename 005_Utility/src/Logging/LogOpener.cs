namespace Utility.Logging
{
    /// <summary>
    /// A LogTimer at Info level that also writes an entry when the block opens.
    /// </summary>
    public class LogOpener : LogTimer
    {
        public LogOpener(string name) : base(name, Log.Level.Info)
        {
            Log.Info(name);
        }
    }
}
