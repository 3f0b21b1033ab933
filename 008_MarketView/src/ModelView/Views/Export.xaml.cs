/*
 * Shows a modal export-options dialog: ShowExportDialog owns it to the main window, sets the view
 * model as DataContext and blocks in ShowDialog. On load, controls are enabled or collapsed from
 * that view model, and Export or Cancel sets the returned result.
 */
using System.Windows;
using System.Windows.Controls;
using MarketView;

namespace ModelView.Views
{
    public partial class Export : Window
    {
        private ExportOptionsViewModel settings;

        public Export()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be an ExportOptionsViewModel when the window loads, as
            // ShowExportDialog arranges before ShowDialog.
            settings = this.DataContext as ExportOptionsViewModel;

            // With GridCount 1, the multiple-view choice stays disabled.
            this.MultipleViewRadio.IsEnabled = settings.GridCount > 1;
            this.FullNameCheckBox.IsEnabled = !string.IsNullOrEmpty(settings.FullNameOption);
            if (string.IsNullOrEmpty(settings.FullNameOption))
            {
                this.FullNameCheckBox.Visibility = Visibility.Collapsed;
            }

            this.MultipleViewRadio.Visibility = settings.AllowMultipleViews ? Visibility.Visible : Visibility.Collapsed;
            // The hint and single-view radio are shown only if the multiple-view radio is checked
            // at load.
            this.HintLabel.Visibility = this.SingleViewRadio.Visibility = this.MultipleViewRadio.IsChecked.Value ? Visibility.Visible 
                                                                                                                  : Visibility.Collapsed;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        internal static bool? ShowExportDialog(ExportOptionsViewModel a)
        {
            var exportSettings = new Export();
            exportSettings.Owner = Application.Current.MainWindow;
            exportSettings.DataContext = a;

            return exportSettings.ShowDialog();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            Close(true);
        }

        private void Close(bool a)
        {
            // Setting DialogResult closes a window shown by ShowDialog, which then returns this
            // value.
            this.DialogResult = new bool?(a);
        }
    }
}
