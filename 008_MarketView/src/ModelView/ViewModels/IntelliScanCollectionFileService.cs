using BusinessServer;
using MarketView;
using System;
using System.Collections.Generic;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace ModelView.ViewModels
{
    internal static class IntelliScanCollectionFileService
    {
        /// <summary>
        /// Returns null when the requested file is not the one already open; otherwise true unless
        /// unsaved changes exist and the user declines to reopen.
        /// </summary>
        internal static bool? CanOpenFile(String fileToOpen, String fileName, String name, bool isDirty)
        {
            if (fileName != fileToOpen) return null;

            if (isDirty)
                return MessageBox.Show(string.Format(UiStrings.ReopenIntelliScanPrompt, name, name), name, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
            else
                return true;
        }

        internal static ModelView.Services.FileDialogResult ShowFileOpenDialog()
        {
            // Only the scan filter carries the scan extension; the all-files filter matches
            // everything. FileFilter takes an extension that begins with '.' (the dialog adds the
            // '*'): the folder and the "*.iscan" and "*.*" patterns passed here before made its
            // constructor throw, so the scan filter takes IntelliScanManager's extension.
            FileFilter intelliScanFileDialogFilter = new FileFilter(UiStrings.IntelliScanFiles, DataMgr.Paths.IntelliScanExtension);
            FileFilter allFilesFileDialogFilter = new FileFilter(UiStrings.AllFiles, ".*");
            List<FileFilter> fileDialogFilters = new List<FileFilter>();
            fileDialogFilters.Add(intelliScanFileDialogFilter);
            fileDialogFilters.Add(allFilesFileDialogFilter);
            // The dialog opens on the scan filter, with no initial file name.
            return new FileDialogPresenter().ShowOpenDialog(fileDialogFilters, intelliScanFileDialogFilter, null, ModelView.Services.FileDialogHelper.GetCustomPlace(DataMgr.Paths.IntelliscansDefaultDirectory.Trim()));
        }

        internal static ModelView.Services.FileDialogResult ShowFileSaveDialog(String name)
        {
            FileFilter intelliScanFileDialogFilter = new FileFilter(UiStrings.IntelliScanFiles, DataMgr.Paths.IntelliScanExtension);
            FileFilter allFilesFileDialogFilter = new FileFilter(UiStrings.AllFiles, ".*");
            List<FileFilter> fileDialogFilters = new List<FileFilter>();
            fileDialogFilters.Add(intelliScanFileDialogFilter);
            fileDialogFilters.Add(allFilesFileDialogFilter);

            // The default save location comes from the same custom-place lookup used by the open
            // dialog.
            // The directory is trimmed here, so it must not be null when this runs.
            var intelliScanDefaultSavePath = ModelView.Services.FileDialogHelper.GetCustomPlace(DataMgr.Paths.IntelliscansDefaultDirectory.Trim());
            return new FileDialogPresenter().ShowSaveDialog(fileDialogFilters, intelliScanFileDialogFilter, name, intelliScanDefaultSavePath);
        }
    }
}
