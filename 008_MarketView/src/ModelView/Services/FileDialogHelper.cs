/*
 * Turns a folder path into a custom place entry that Win32 open and save file dialogs accept.
 */
using Microsoft.Win32;
using System.IO;

namespace ModelView.Services
{
    public static class FileDialogHelper
    {
        public static FileDialogCustomPlace GetCustomPlace(string path)
        {
            var tmpDir = new DirectoryInfo(path);
            return new FileDialogCustomPlace(path);
        }
    }
}
