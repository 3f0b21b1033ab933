/*
 * Window for looking up one symbol. ShowForSymbol creates it, sets a SymbolSearchViewModel for the
 * symbol as both field and DataContext, makes the main window its owner, and shows it with
 * minimize and maximize buttons removed. Button clicks and two command bindings forward to
 * view-model methods.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MarketView;
using ModelView.Commands;
using Utility.Wpf.Helpers;

namespace ModelView.Views
{
    public partial class RequestSymbolDialog : Window
    {
        private SymbolSearchViewModel _viewModel;

        public RequestSymbolDialog()
        {
            InitializeComponent();
            // The lambdas read _viewModel when a command runs, not when it is bound, so
            // SetViewModel must run before either command fires.
            CommandBindings.AddRange(new CommandBinding[]
            {
                new CommandBinding(ViewCommands.RetryLoadData, (s, e) => _viewModel.BeginBusy2()),
                new CommandBinding(ViewCommands.IgnoreLoadDataError, (s, e) => _viewModel.EndBusy2()),
            });
        }

        private void SetViewModel(SymbolSearchViewModel viewModel)
        {
            // The same instance serves XAML bindings and the click handlers below.
            DataContext = _viewModel = viewModel;
        }

        internal static void ShowForSymbol(string symbol)
        {
            var network = new RequestSymbolDialog();
            var viewModel = new SymbolSearchViewModel(symbol);
            network.SetViewModel(viewModel);
            network.Owner = Application.Current.MainWindow;

            NetworkControlDialogHelper.ShowAppDialog(network.RemoveButtons(WindowSystemButtonsConfiguration.NoMinimizeAndMaximizeButtons));
        }

        /// <summary>
        /// async void lets the handler await LoadAsync without blocking the UI thread.
        /// </summary>
        private async void HandleCheckAvailabilityClick(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
        }

        private void HandleBuyClick(object sender, RoutedEventArgs e)
        {
            _viewModel.OpenHelpPage();
        }

        private async void HandleNotifyClick(object sender, RoutedEventArgs e)
        {
            await _viewModel.DelayAsync();
        }

    }
}
