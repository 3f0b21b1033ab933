using System.IO;

namespace Utility
{
    public static class FileName
    {
        /// <summary>
        /// The path itself when no such file exists, else the first free "name (n).ext" beside it.
        /// </summary>
        public static string MakeUnique(string path)
        {
            var folder = Path.GetDirectoryName(path);
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            var unique = path;
            for (var n = 1; File.Exists(unique); n++)
            {
                unique = Path.Combine(folder, $"{name} ({n}){extension}");
            }
            return unique;
        }
    }
}
