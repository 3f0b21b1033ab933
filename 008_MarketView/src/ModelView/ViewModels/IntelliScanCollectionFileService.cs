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
            // Only the scan filter carries the directory and the *.iscan pattern; the all-files
            // filter matches everything.
            FileFilter intelliScanFileDialogFilter = new FileFilter(UiStrings.IntelliScanFiles, GlobalSettings.UserIntelliScanDefinitionsDirectory.Trim(), "*.iscan", Global.GetCustomPlace(GlobalSettings.UserClimateDefinitionsDirectory.Trim()));
            FileFilter allFilesFileDialogFilter = new FileFilter(UiStrings.AllFiles, "*.*");
            List<FileFilter> fileDialogFilters = new List<FileFilter>();
            fileDialogFilters.Add(intelliScanFileDialogFilter);
            fileDialogFilters.Add(allFilesFileDialogFilter);
            // The dialog opens on the scan filter, with no initial file name.
            return new FileDialogPresenter().GetFileToOpen(fileDialogFilters, intelliScanFileDialogFilter, null, ModelView.Services.FileDialogHelper.GetCustomPlace(GlobalSettings.UserClimateDefinitionsDirectory.Trim()));
        }

        internal static ModelView.Services.FileDialogResult ShowFileSaveDialog(String name)
        {
            // The directory is trimmed here, so it must not be null when this runs.
            FileFilter intelliScanFileDialogFilter = new FileFilter(UiStrings.IntelliScanFiles, GlobalSettings.UserIntelliScanDefinitionsDirectory.Trim() ?? "");
            FileFilter allFilesFileDialogFilter = new FileFilter(UiStrings.AllFiles, "*.*");
            List<FileFilter> fileDialogFilters = new List<FileFilter>();
            fileDialogFilters.Add(intelliScanFileDialogFilter);
            fileDialogFilters.Add(allFilesFileDialogFilter);

            // The default save location comes from the same custom-place lookup used by the open
            // dialog.
            var intelliScanDefaultSavePath = ModelView.Services.FileDialogHelper.GetCustomPlace(GlobalSettings.UserClimateDefinitionsDirectory.Trim());
            return new FileDialogPresenter().GetFileToSave(fileDialogFilters, intelliScanFileDialogFilter, name, intelliScanDefaultSavePath);
        }
    }
}
