using Utility.Logging;

namespace Licensing
{
    /// <summary>
    /// The first step of the start: the log folder is set up before the crash handler, so that
    /// what it records has a place.
    /// </summary>
    internal static class LoggingBootstrapper
    {
        public static void Initialize() => Log.Init();
    }
}
