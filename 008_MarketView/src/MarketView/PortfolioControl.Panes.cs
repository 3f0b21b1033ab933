using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Controls.Menus;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;

namespace MarketView
{
    // The market panes of the panel (watch list, earnings, options) and the members the main window
    // calls on the panel.
    internal sealed partial class PortfolioControl
    {
        /// <summary>
        /// Hands the market panes to the portfolio, each with an empty list; their search boxes
        /// search the markets as the panel's others do. The earnings source is enabled as far as
        /// the licence allows earnings.
        /// </summary>
        private void RegisterMarketPanes()
        {
            var portfolio = PortfolioViewModel.Instance;
            portfolio.Items.Add(new PortfolioItem(WatchlistItem, WatchlistView, true));
            portfolio.Items.Add(new PortfolioItem(EarningsItem, EarningsView, false));
            portfolio.Items.Add(new PortfolioItem(OptionsItem, OptionsView, false));
            foreach (var view in new[] { WatchlistView, EarningsView, OptionsView })
            {
                view.SearchBox.OnFillSearchResults += PopulateSearchResults;
                var search = new SymbolSearchViewModel2();
                search.SetItemsProvider(new ObjectSequenceProvider(new MarketSearchProvider(search).GetMarkets));
                SearchMediator.Instance.AddSearchControl(view.SearchBox, search);
            }
            MarketViewViewModel.CreateEmptyViews(portfolio);
            EarningsSource.IsEnabled = ApplicationContext.Instance.IsEarningsLicensed;
        }

        internal Task OpenViewAsync(ViewKind viewKind, DataModel.TemplateBase template) => ActivateViewAsync(viewKind, template);

        /// <summary>
        /// Searches the web for the selected contract or market.
        /// </summary>
        internal void WebSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var template = e.Parameter as string;
            var node = GetSelectedTreeNodes().FirstOrDefault();
            if (node is ViewSymbol symbol)
                ApplicationServices.Instance.SearchWebForSymbol(symbol, template);
            else if (node is ViewMarket market)
                ApplicationServices.Instance.SearchWebForMarket(market, template);
        }

        /// <summary>
        /// Locates the contract in the market tree: the market tab is shown and the node of the
        /// contract (or else of its market) is selected and scrolled to. False when the tree does
        /// not hold it.
        /// </summary>
        internal bool AddRemoveFromIntelliMarket(ViewSymbol symbol)
        {
            if (symbol == null)
                return false;
            var path = FindNodePath(MarketTree.Nodes, n => n.Data is ViewSymbol s && s.Id == symbol.Id)
                       ?? FindNodePath(MarketTree.Nodes, n => n.Data is ViewMarket m && m.MarketId == symbol.MarketId);
            if (path == null)
                return false;
            MainTabControl.SelectedItem = marketTab;
            foreach (var parent in path.Take(path.Count - 1))
                parent.IsExpanded = true;
            MarketTree.ScrollToNode(path[path.Count - 1]);
            return true;
        }

        private static List<XamDataTreeNode> FindNodePath(IEnumerable<XamDataTreeNode> nodes, System.Func<XamDataTreeNode, bool> match)
        {
            foreach (var node in nodes)
            {
                if (match(node))
                    return new List<XamDataTreeNode> { node };
                var path = FindNodePath(node.Nodes, match);
                if (path != null)
                {
                    path.Insert(0, node);
                    return path;
                }
            }
            return null;
        }
    }
}
