using System.IO;

namespace Utility
{
    public static class FileUtils
    {
        /// <summary>
        /// Clears the read-only and hidden flags of an existing file, so that it can be written.
        /// </summary>
        public static void CheckFileAttributes(string filePath)
        {
            if (!File.Exists(filePath)) return;

            var attributes = File.GetAttributes(filePath);
            var blocking = FileAttributes.ReadOnly | FileAttributes.Hidden;
            if ((attributes & blocking) != 0)
            {
                File.SetAttributes(filePath, attributes & ~blocking);
            }
        }
    }
}
