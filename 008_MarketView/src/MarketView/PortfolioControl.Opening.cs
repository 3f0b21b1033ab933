using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DataModel;
using Infragistics.Controls.Menus;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using ViewMarket = ModelView.Models.ViewMarket;

namespace MarketView
{
    /// <summary>
    /// How the market tree and the lists open their selection: as the default view, a grid, all
    /// views, or into the active chart.
    /// </summary>
    internal enum OpenMode
    {
        Default,
        ActiveChart,
        Grid,
        All,
    }

    // The members of PortfolioControl that its other pieces call: opening the selection, the search
    // boxes' results and choices, and the portfolio list's order.
    internal sealed partial class PortfolioControl
    {
        /// <summary>
        /// Opens the selection in the given mode. Into the active chart, the chosen symbol (the one
        /// double-clicked in a list, or the first selected) replaces the chart's symbol; without an
        /// active chart or a symbol it opens as the default view.
        /// </summary>
        private async Task openHelper(OpenMode mode = OpenMode.Default, object sender = null)
        {
            var chart = getActiveChart();
            var symbol = (sender as ListView)?.SelectedItem as ViewSymbol;
            if (mode == OpenMode.ActiveChart || (sender != null && symbol != null))
            {
                symbol ??= GetSelectedTreeNodes().OfType<ViewSymbol>().FirstOrDefault()
                    ?? GetSelectedTreeNodes().OfType<ViewMarket>().FirstOrDefault()?.Symbols.FirstOrDefault(s => s.IsCurrent);
                if (chart != null && symbol != null)
                {
                    await chart.ReplaceSymbol(symbol);
                    return;
                }
            }

            switch (mode)
            {
                case OpenMode.Grid:
                    await ActivateViewAsync(ViewKind.Grid, null);
                    break;
                case OpenMode.All:
                    await ActivateViewAsync(ViewKind.Chart | ViewKind.Grid, null);
                    break;
                default:
                    await ActivateViewAsync(ApplicationContext.GetDefaultView(), null);
                    break;
            }
        }

        /// <summary>The chart that is the active view, or null.</summary>
        private IChartTab getActiveChart() =>
            PortfolioViewModel.Instance.ActiveViewModel is IChartTab tab && tab.IsChartView ? tab : null;

        /// <summary>
        /// Before the portfolio menu shows, the match of a search typed in the portfolio box is
        /// selected, so the menu acts on it.
        /// </summary>
        private void ApplyPendingSearch()
        {
            if (!string.IsNullOrWhiteSpace(PortfolioSearchBox.TermInput) && portfolioSearchNotifier.ActiveItem != null)
                RefreshSelectedSearch();
        }

        private async Task AddOpenViewCategoriesToIntelliScan(IEnumerable<IChartTab> tabs)
        {
            var symbols = tabs.Select(t => t.Symbol).Where(s => s != null).Cast<ITreeNode>().ToList();
            if (symbols.Count > 0)
                await AddNodesToIntelliScanAsync(symbols);
        }

        /// <summary>
        /// The texts a search result shows: the market (or view) name, the symbol, the details (the
        /// category for a market row, the description for a symbol) and the market id.
        /// </summary>
        private static (string firstField, string symbol, string details, long marketId) ExtractDisplayValues(object item)
        {
            switch (item)
            {
                case MarketInfo mi:
                    return (mi.MarketName, mi.SymbolName ?? mi.ExchangeSymbol, mi.CategoryName, mi.MarketId);
                case ViewSymbol vs:
                    return (vs.MarketName, vs.Name, vs.Description, vs.MarketId);
                case IChartTab tab when tab.Symbol != null:
                    return (tab.TabDisplayName, tab.Symbol.Name, tab.Symbol.Description, tab.Symbol.MarketId);
                default:
                    return (null, null, null, 0);
            }
        }

        /// <summary>A chosen result is shown: selected in the list or tree of its tab.</summary>
        private void HandleOnSelection(object sender, AnnotatedItem item)
        {
            if (sender == MarketSearchBox)
            {
                // The tree is searched in its default arrangement, as GetActiveMarketNode does.
                MarketCollectionViewModel.Instance.MarketView = MarketCollectionViewKind.Default;
                if (item.Data is MarketInfo market && BuildMarketNode(market, market.SearchObjectType) is XamDataTreeNode node)
                    MarketTree.ScrollToNode(node);
            }
            else if (sender == OpenViewsSearchBox)
                TrySelectItem(item.Data as IChartTab);
            else
            {
                ExpandSelectedGroups(item.Data);
                portfolioList.SelectedItem = item.Data;
                portfolioList.ScrollIntoView(item.Data);
            }
        }

        /// <summary>A chosen result is opened as the default view.</summary>
        private async void MarketsSearchOnOnOpenSelection(object sender, AnnotatedItem item)
        {
            var node = ToTreeNode(item?.Data);
            if (node == null)
                return;
            await MarketCollectionViewModel.Instance.OpenView(ApplicationContext.GetDefaultView(), new[] { node }, null);
        }

        /// <summary>The properties of a chosen result's market are shown.</summary>
        private void MarketsSearchOnOnDetailsClick(object sender, AnnotatedItem item)
        {
            var node = ToTreeNode(item?.Data);
            if (node != null)
                MarketPropertiesView.CreateAndOpenMarketPropertiesWindow(node);
        }

        internal static ITreeNode ToTreeNode(object data)
        {
            switch (data)
            {
                case ITreeNode node:
                    return node;
                case IChartTab tab:
                    return tab.Symbol;
                case MarketInfo mi:
                    var market = ViewMarket.Create(mi.MarketId);
                    return mi.SearchObjectType == Shared.SearchFor.Symbols
                        ? (ITreeNode)market.AllSymbols.FirstOrDefault(s => s.Id == mi.SymbolId) ?? market
                        : market;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Text pasted into the portfolio search box is a list of symbols: line breaks and tabs become
        /// the list's commas.
        /// </summary>
        private void HandlePortfolioSearchPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.DataObject.GetData(DataFormats.UnicodeText) is string text))
                return;
            var list = string.Join(",", text.Split(new[] { '\r', '\n', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Where(s => s.Length > 0));
            var data = new DataObject();
            data.SetData(DataFormats.UnicodeText, list);
            e.DataObject = data;
        }

        /// <summary>Moves an entry of the portfolio list (user-defined order) and marks the portfolio changed.</summary>
        private void ReorderPortfolioItems(int oldIndex, int newIndex)
        {
            var symbols = PortfolioViewModel.Instance.Symbols;
            if (oldIndex < 0 || oldIndex >= symbols.Count || newIndex < 0 || newIndex >= symbols.Count)
                return;
            symbols.Move(oldIndex, newIndex);
            PortfolioViewModel.MarkAsDirty();
        }

        /// <summary>The hover popup as it was when the open was queued.</summary>
        private sealed class PopupScope
        {
            public Popup popup;

            internal void OpenPopup() => popup.IsOpen = true;
        }
    }
}
