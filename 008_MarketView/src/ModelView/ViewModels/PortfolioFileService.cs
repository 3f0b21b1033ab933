using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using DataModel;

using MarketView;

using ModelView.Services;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Wraps file dialogs and other centralized logic for portfolio file publishing and importing.
    /// </summary>
    internal static class PortfolioFileService
    {
        #region Internal Methods

        /// <summary>
        /// Prompts the user to confirm reopening an existing portfolio file.
        /// Returns true when the file is clean or the user answers yes; otherwise false.
        /// </summary>
        internal static Boolean? CanReopenFile(String name, Boolean isDirty)
        {
            // The active window is looked up even when the file is clean, but it is only used when
            // a prompt is needed.
            var window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current?.MainWindow;
            // A clean file returns true with no prompt. Only a Yes answer allows reopening, so No
            // or a dismissed box gives false. The name fills both placeholders of the prompt text.
            return isDirty
                ? MessageBox.Show(window, string.Format(UiStrings.ReopenPortfolioPrompt, name, name),
                               name,
                               MessageBoxButton.YesNo,
                               MessageBoxImage.Exclamation) == MessageBoxResult.Yes
                : true;
        }

        /// <summary>
        /// Shows the portfolio file open dialog with saved directory and custom places.
        /// </summary>
        internal static FileDialogResult ShowFileOpenDialog()
        {
            // The open filter pattern joins the alternate portfolio extension, a looked-up
            // separator and the portfolio extension: PortfolioManager reads both kinds of file.
            var portfolioFilter = new FileFilter(UiStrings.PortfolioFiles,
                                                 Shared.PathManager.Instance.AltPortfolioExtension
                                                 + ResourceStrings.Lookup(9344)
                                                 + Shared.PathManager.Instance.PortfolioExtension);
            var allFilter = new FileFilter(UiStrings.AllFiles, ResourceStrings.Lookup(95925));
            // The portfolio filter comes first and is also passed as the default, so it is the one
            // preselected.
            var filters = new List<FileFilter> { portfolioFilter, allFilter };
            // Adds the configured custom directory as an extra place in the dialog.
            var place = FileDialogHelper.GetCustomPlace(Shared.PathManager.Instance.UserDocumentsDirectory);
            var presenter = new FileDialogPresenter();
            return presenter.ShowOpenDialog(filters, portfolioFilter, null, place);
        }

        /// <summary>
        /// Shows the portfolio file save dialog with saved directory and custom places.
        /// </summary>
        internal static FileDialogResult ShowFileSaveDialog(String name)
        {
            // The save filter uses the portfolio extension alone, the kind PortfolioManager writes.
            var portfolioFilter = new FileFilter(UiStrings.PortfolioFiles,
                                                 Shared.PathManager.Instance.PortfolioExtension);
            var allFilter = new FileFilter(UiStrings.AllFiles, ResourceStrings.Lookup(95925));
            var filters = new List<FileFilter> { portfolioFilter, allFilter };
            var place = FileDialogHelper.GetCustomPlace(Shared.PathManager.Instance.UserDocumentsDirectory);
            var presenter = new FileDialogPresenter();
            // The name given is offered as the suggested file name.
            return presenter.ShowSaveDialog(filters, portfolioFilter, name, place);
        }

        #endregion
    }
}
