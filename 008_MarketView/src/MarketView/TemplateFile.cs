using System.IO;
using BusinessServer;

namespace MarketView
{
    /// <summary>
    /// Reads a template or custom view file through the template manager.
    /// </summary>
    internal static class TemplateFile
    {
        /// <summary>
        /// The template in the file; a relative path is taken from the given folder.
        /// </summary>
        internal static DataModel.Template ReadTemplateOrView(string directory, string path) =>
            TemplateManager.Instance.LoadUserTemplate(Path.Combine(directory, path));

        /// <summary>
        /// True when the path names an existing file.
        /// </summary>
        internal static bool IsFile(this string path) => File.Exists(path);
    }
}
