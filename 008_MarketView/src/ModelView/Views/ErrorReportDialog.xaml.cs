/*
 * Shows a modal report for an exception and returns whether the user confirmed it with Apply. The
 * static ShowDialog creates and places the window and fills in its text, and the copy command
 * later puts a JSON report of the same stored exception on the clipboard.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MarketView;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for ErrorReportDialog.xaml
    /// </summary>
    public partial class ErrorReportDialog : Window
    {
        readonly Exception exception;

        private ErrorReportDialog(Exception ex)
        {
            InitializeComponent();
            this.exception = ex;
        }

        public static bool ShowDialog(Exception exception, ErrorReportType type)
        {
            var dialog = new ErrorReportDialog(exception);
            var mainWindow = Application.Current.MainWindow;

            // During an app hang, or when the main window is unloaded or is this dialog, the
            // dialog stays topmost instead of being owned.
            if (type != ErrorReportType.AppHang && mainWindow != dialog && mainWindow.IsLoaded)
                dialog.Owner = mainWindow;
            else
                dialog.Topmost = true;

            dialog.detailsLabel.Visibility = type == ErrorReportType.CriticalError ? Visibility.Visible : Visibility.Collapsed;
            // Locking process info comes before the full exception text.
            dialog.reportTextBox.Text = string.Concat(
                ReportBuilder.GetLockingProcessInfo(exception),
                exception.ToString());

            // Any result other than true counts as not confirmed.
            return NetworkControlDialogHelper.ShowAppDialog(dialog) == true;
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CopyReportToClipboard()
        {
            try
            {
                // Copies the JSON report, not the text box contents.
                Clipboard.SetText(ReportBuilder.ToReportJson(this.exception, null));
            }
            catch (Exception ex)
            {
                // Clipboard errors are logged, not rethrown.
                AppHelper.GetInstance().ApplicationLogger.WriteExceptionDetail(ex);
            }
           
        }

        private void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            CopyReportToClipboard();
        }
    }
}
