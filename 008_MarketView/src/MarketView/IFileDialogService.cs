/*
 * Declares open and save file dialogs that take a set of filters, a default filter, a starting
 * path and a custom place, and each return a FileDialogResult.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using ModelView.Services;

namespace MarketView
{
    internal interface IFileDialogService
    {
        FileDialogResult ShowOpenDialog(IEnumerable<FileFilter> filters, FileFilter defaultFilter, string initialPath, FileDialogCustomPlace customPlace);
        FileDialogResult ShowSaveDialog(IEnumerable<FileFilter> filters, FileFilter defaultFilter, string initialPath, FileDialogCustomPlace customPlace);
    }
}
