using System.IO;

namespace Licensing
{
    /// <summary>
    /// Folders the start reads from.
    /// </summary>
    internal sealed class ApplicationPaths
    {
        public static ApplicationPaths Current { get; } = new ApplicationPaths();

        /// <summary>
        /// Where the setup leaves its "Setup Log" files: the user's temporary folder.
        /// </summary>
        public string SetupLogFolder => Path.GetTempPath();
    }
}
