using ModelView.Properties;

namespace ModelView.Models
{
    /// <summary>
    /// The application's shared state, created once by the start (ApplicationHost) and shut down
    /// when the application exits.
    /// </summary>
    public sealed class ApplicationContext
    {
        private ApplicationContext()
        {
        }

        public static ApplicationContext Instance { get; } = new ApplicationContext();

        /// <summary>
        /// Set by Shutdown; long-running work checks it to stop early.
        /// </summary>
        public static bool IsShuttingDown { get; private set; }

        /// <summary>
        /// Marks the application as shutting down and saves the user's settings.
        /// </summary>
        public static void Shutdown()
        {
            IsShuttingDown = true;
            Settings.Default.Save();
        }
    }
}
