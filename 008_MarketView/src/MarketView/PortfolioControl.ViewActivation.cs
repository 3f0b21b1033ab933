/*
 * Opens market views for the nodes selected in the portfolio tree, from a grid menu item, a
 * user-defined menu item or a double-click on a node. The grid and double-click paths both go
 * through ActivateViewAsync, which hands the current tree selection to the collection view model
 * singleton. The user-defined path keeps only the selected symbols, clears the active portfolio
 * and counts the charts and grids already open for them. It then asks whether to carry those views
 * into the rollover.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Controls.Menus;
using Infragistics.Windows.DataPresenter;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace MarketView
{
	/// <summary>
	/// Interaction logic for PortfolioControl.xaml
	/// </summary>
	internal sealed partial class PortfolioControl : UserControl
	{


		private async void MenuItemOpenAsGrid_Click(object sender, RoutedEventArgs e)
		{
            await ActivateViewAsync(ModelView.ViewModels.ViewKind.Grid, null);
		}

		/// <summary>
		/// Passes the current tree selection and the view kind through unchanged. Both callers here
		/// pass a null template.
		/// </summary>
		private async Task ActivateViewAsync(ModelView.ViewModels.ViewKind viewKind, DataModel.TemplateBase template)
		{
            await ModelView.ViewModels.MarketCollectionViewModel.Instance.OpenView(viewKind, GetSelectedTreeNodes(), template);
		}

		private async void MenuOpenAsUserDefined_Click(object sender, RoutedEventArgs e)
		{
			try
			{
                var symbols = GetSelectedTreeNodes().OfType<ModelView.Models.ViewSymbol>().ToList();
				// Returning here leaves the active portfolio and the list option untouched when no
				// symbol is selected.
				if (symbols.IsNone())
					return;

                ModelView.ViewModels.PortfolioViewModel.Instance.ActivePortfolio = null;
                PortfolioOptionsModel.Instance.ViewAsListUserDefined = true;

				var openedCharts = ModelView.ViewModels.PortfolioViewModel.Instance.OpenChartsForSymbols(symbols).Select(n => n.Symbol).ToList();
				var openedGrids = ModelView.ViewModels.PortfolioViewModel.Instance.OpenGridsForSymbols(symbols).Select(n => n.Symbol).ToList();

                // These counts are taken after SelectCurrentSymbols filters each list, so they are
                // only logged and fed to the dialog text, not used to choose views.
                int chartsOpened = MarketSymbolExtensions.SelectCurrentSymbols(openedCharts).Count();
                int gridsOpened = MarketSymbolExtensions.SelectCurrentSymbols(openedGrids).Count();
                int symbolsCount = MarketSymbolExtensions.SelectCurrentSymbols(symbols).Count();

				Utility.Logging.Log.Info("Symbols Selected[{0}] Symbols Already Open[g:{1} c:{2}]", symbolsCount, chartsOpened, gridsOpened);

                // Sums the chart and grid views returned for the symbols that are not in
                // OpenViews. For example, 2 such charts and 1 such grid give 3, which sets
                // allClosed to true.
                int closedViewsCount = ModelView.ViewModels.PortfolioViewModel.Instance.OpenChartsForSymbols(symbols).Count((n) => !ModelView.ViewModels.PortfolioViewModel.Instance.OpenViews.Contains(n))
                    + ModelView.ViewModels.PortfolioViewModel.Instance.OpenGridsForSymbols(symbols).Count((n) => !ModelView.ViewModels.PortfolioViewModel.Instance.OpenViews.Contains(n));

                bool allClosed = closedViewsCount > 0;
                if (gridsOpened > 0 || chartsOpened > 0)
                {
                    MessageBoxResult answer;
                    // With a filtered symbol count the dialog offers Yes, No and Cancel, with
                    // Cancel as the default. Otherwise it offers only Yes and No, with No as the
                    // default.
                    if (symbolsCount > 0)
                    {
                        answer = MessageBox.Show(SymbolGrouping.BuildCountLabel(symbolsCount, chartsOpened, gridsOpened, allClosed),
                            "Rollover Portfolio", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                    }
                    else
                    {
                        answer = MessageBox.Show(SymbolGrouping.BuildCountLabel(chartsOpened, gridsOpened, allClosed),
                            "Rollover Portfolio", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    }
                    if (answer == MessageBoxResult.Cancel)
                        return;
                    // Yes carries the already-open charts and grids into the rollover. No rolls
                    // over with empty view lists.
                    if (answer == MessageBoxResult.Yes)
                        await ModelView.ViewModels.PortfolioViewModel.Instance.RolloverPortfolio(symbols, openedCharts, openedGrids);
                    else
                        await ModelView.ViewModels.PortfolioViewModel.Instance.RolloverPortfolio(symbols, Enumerable.Empty<ModelView.Models.ViewSymbol>(), Enumerable.Empty<ModelView.Models.ViewSymbol>());
                }
                else
                {
                    await ModelView.ViewModels.PortfolioViewModel.Instance.RolloverPortfolio(symbols, Enumerable.Empty<ModelView.Models.ViewSymbol>(), Enumerable.Empty<ModelView.Models.ViewSymbol>());
                }
            }
			catch (Exception er)
			{
                // Exceptions are caught here because they would otherwise escape the async void
                // handler. They are reported as non-critical.
                ModelView.ErrorReport.HandleError(er, ModelView.Views.ErrorReportType.NonCriticalError, "OpenSymbolViewsAsUserDefined", false);
			}
		}

		private async void DataTreeMarketCollection_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Walks up from the clicked element, so clicks outside any node control do nothing.
			var nodeCtrl = (e.OriginalSource as DependencyObject)?.FindParent<XamDataTreeNodeControl>();
			if (nodeCtrl != null)
			{
				if (e.ChangedButton == MouseButton.Left)
				{
					// Acts on the node held in currentTreeNode, and only when it wraps a market or
					// a symbol.
					var node = this.currentTreeNode;
					var isValid = node?.Data is ModelView.Models.ViewMarket || node?.Data is ModelView.Models.ViewSymbol;
					if (isValid)
					{
						// Child nodes are loaded before the view opens, using the application's
						// default view kind.
						LoadChildNodes();
                        await ActivateViewAsync(ModelView.Models.ApplicationContext.GetDefaultView(), null);
					}
				}
			}
		}
	}
}
