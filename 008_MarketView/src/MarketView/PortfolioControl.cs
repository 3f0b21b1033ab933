/*
 * A WPF user control with three tabs: a market tree, the portfolio's symbols and the open views,
 * each paired with a search box whose results and filter changes feed back into the control. The
 * constructor binds the lists to the shared `MarketCollectionViewModel` and `PortfolioViewModel`
 * instances, subscribes to their events and wires each search box to its own
 * `SymbolSearchViewModel2`. Routed-command handlers then work on the current selection. Their
 * can-execute handlers enable a command from the list contents or the selection, and their
 * executed handlers close views or add symbols to the portfolio or to IntelliScan.
 * `GetSelectedTreeNodes` is the one source of "selected" nodes for dragging and for most commands,
 * and its answer depends on which tab is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Controls.Menus;
using Infragistics.DragDrop;
using Infragistics.Windows.Controls;
using ModelView;
using ModelView.Controls;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using ModelView.Views.Controls;
using Utility.Helpers;
using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Interaction logic for PortfolioControl.xaml
    /// </summary>
    internal sealed partial class PortfolioControl : UserControl
    {
        private List<ITreeNode> SelectedNodes;
        private string sortedColumn;

        private readonly SymbolSearcher marketSearchTab;
        private readonly SymbolSearcher openViewsSelectionBinder;
        private readonly SymbolSearchViewModel2 marketSearchBox;
        private readonly SymbolSearchViewModel2 portfolioSearchNotifier;
        private readonly SymbolSearchViewModel2 codeFilter;
        private readonly MarketSearchProvider searchResultsHandler;
        private readonly MarketCollectionViewModel marketViewModel;
        private XamDataTreeNode currentTreeNode;
        private IChartTab activeContextMenu;
        private bool isHandlingSelection;
        private bool isSyncingItems;
        private ViewSymbol currentSymbol;
        private Popup hoverPopup;

        // The named elements (RootGrid, MarketTree, portfolioList, ...) are declared by PortfolioControl.xaml.

        private bool connectionUnmatched;

        /// <summary>
        /// When the portfolio tab is selected, `GetSelectedTreeNodes` returns this list instance
        /// itself, not a copy, so callers see whatever it holds at that moment.
        /// </summary>
        private readonly List<ITreeNode> dragItems = new List<ITreeNode>();
        /// <summary>
        /// Returned in the same way as `dragItems` when the open-views tab is selected.
        /// </summary>
        private readonly List<ITreeNode> openViewsNodes = new List<ITreeNode>();
        private readonly List<ITreeNode> cachedNodes = new List<ITreeNode>();
        private readonly List<ViewSymbol> pendingSymbols = new List<ViewSymbol>();
        /// <summary>
        /// Starts at -1, the value WPF uses for "no selected index".
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// On initialize.
        /// </summary>
        public PortfolioControl()
        {
            // Must run first, because the named XAML elements used below (`MarketTree`, the search
            // boxes, the lists) are null until it has loaded the markup.
            InitializeComponent();

            // These events belong to a singleton, so from here on it holds a reference to this
            // control through the handlers.
            PortfolioViewModel.Instance.EndUpdateOpenViews += OnUpdateOpenViews;
            PortfolioViewModel.Instance.TabSelectionChanged += TabSelectionChanged;
            
            // Re-adjust when symbols are added
            PortfolioViewModel.Instance.SymbolsAdded += AdjustWidth;

            // One assignment sets both the `DataContext` and the field, so XAML bindings and
            // code-behind use the same instance.
            DataContext = marketViewModel = MarketCollectionViewModel.Instance;

            // The market tree lists the category types; the portfolio list and the open-views list
            // show the portfolio's symbols and open views.
            MarketTree.ItemsSource = marketViewModel.CategoryTypes;
            // A binding rather than a direct assignment, so the list follows a replaced `Symbols`
            // collection if `PortfolioViewModel` raises change notification for it;
            // `openViewsList` below gets the `OpenViews` collection only once.
            portfolioList.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding(nameof(PortfolioViewModel.Symbols)) { Source = PortfolioViewModel.Instance });
            openViewsList.ItemsSource = PortfolioViewModel.Instance.OpenViews;
            // A drag from the market tree carries its selected nodes.
            MarketTree.GetDragData += (s, e) => e.Data = GetSelectedTreeNodes().Cast<object>().ToList();
            // The tree's markets show their MarketTreeName; a change of the name format, or of the
            // criteria that choose their contracts (the rollover rules), reloads them.
            ApplicationContext.Instance.NameFormatSettingsChanged += (s, e) => RefreshMarkets();
            ApplicationContext.Instance.MarketViewCriteriaChanged += (s, e) => RefreshMarkets();

            // The view model is created before the provider that takes it, since
            // `MarketSearchProvider` receives it in its constructor.
            marketSearchBox = new SymbolSearchViewModel2();
            marketSearchBox.OnTaskFinished += HandleMarketSearchComplete;

            searchResultsHandler = new MarketSearchProvider(marketSearchBox);

            // All three search boxes share the same fill, select, open and details handlers; only
            // `OnSelectionUndefined` goes to a handler specific to each tab's filter.
            MarketSearchBox.OnFillSearchResults += PopulateSearchResults;
            MarketSearchBox.OnSelectionDefined += HandleOnSelection;
            MarketSearchBox.OnOpenSelection += MarketsSearchOnOnOpenSelection;
            MarketSearchBox.OnDetailsClick += MarketsSearchOnOnDetailsClick;
            MarketSearchBox.OnSelectionUndefined += OnNameFilterChanged;

            // Registering with the mediator pairs the visible search control with the view model
            // that runs its searches.
            SearchMediator.Instance.AddSearchControl(MarketSearchBox, marketSearchBox);
            MarketSearchBox.SetupHistory(marketViewModel.SearchHistory);

            portfolioSearchNotifier = new SymbolSearchViewModel2();
            portfolioSearchNotifier.OnTaskFinished += HandlePortfolioSearchComplete;
            // The searcher is given the portfolio list's live `Items` collection, so it searches
            // whatever the list shows at search time.
            marketSearchTab = new SymbolSearcher(portfolioList.Items, portfolioSearchNotifier);

            PortfolioSearchBox.OnFillSearchResults += PopulateSearchResults;
            PortfolioSearchBox.OnSelectionDefined += HandleOnSelection;
            PortfolioSearchBox.OnOpenSelection += MarketsSearchOnOnOpenSelection;
            PortfolioSearchBox.OnDetailsClick += MarketsSearchOnOnDetailsClick;
            PortfolioSearchBox.OnSelectionUndefined += OnTabFilterChanged;            

            SearchMediator.Instance.AddSearchControl(PortfolioSearchBox, portfolioSearchNotifier);
            PortfolioSearchBox.SetupHistory(marketViewModel.SearchHistory);

            // The paste handler is attached to the inner `TextBox` of the portfolio search box
            // only; the other two boxes get none.
            DataObject.AddPastingHandler(PortfolioSearchBox.TextBox, HandlePortfolioSearchPaste);

            codeFilter = new SymbolSearchViewModel2();
            codeFilter.OnTaskFinished += HandleOpenViewsSearchComplete;
            openViewsSelectionBinder = new SymbolSearcher(openViewsList.Items, codeFilter);

            OpenViewsSearchBox.OnFillSearchResults += PopulateSearchResults;
            OpenViewsSearchBox.OnSelectionDefined += HandleOnSelection;
            OpenViewsSearchBox.OnOpenSelection += MarketsSearchOnOnOpenSelection;
            OpenViewsSearchBox.OnDetailsClick += MarketsSearchOnOnDetailsClick;
            OpenViewsSearchBox.OnSelectionUndefined += OnCodeFilterChanged;

            SearchMediator.Instance.AddSearchControl(OpenViewsSearchBox, codeFilter);
            OpenViewsSearchBox.SetupHistory(marketViewModel.SearchHistory);

            // Runs last, after every search box has been wired.
            RegisterMarketPanes();
        }

        private static readonly List<string> EmptyStringList = new List<string>();
        private static readonly int MaxItems = 20;

        #region Marketboard Commands

        private void CanExecuteCloseOpenViewCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            UpdateCloseOpenViewState(e);
        }

        private void UpdateCloseOpenViewState(CanExecuteRoutedEventArgs args)
        {
            try
            {
                // The cast throws if the command did not come from a `ListView`. The catch turns
                // that into a disabled command: invoked from a `Grid`, for example, `CanExecute`
                // is false.
                args.CanExecute = ((ListView)args.OriginalSource).SelectedItem != null;
            }
            catch
            {
                args.CanExecute = false;
            }
        }

        private void CloseOpenViewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing happens unless the source is a `ListView` whose selected item is an
            // `IBarPageSelection`.
            if (e.OriginalSource is ListView list)
            {
                if (list.SelectedItem is IBarPageSelection selection)
                {
                    DockingHelper.CloseViewsExcept(selection, true);
                    // Checked after closing, so it sees the list as the close left it; when
                    // nothing remains, the reset button in the main view is hidden.
                    if (list.Items.IsEmpty)
                    {
                        ApplicationServices.Instance.MainView.ResetCurrentOpenView.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Can execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanExecuteRemoveCategoryFromOpenViewsCommand(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            // Always enabled, whatever the selection.
            e.CanExecute = true;
        }

        /// <summary>
        /// On execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveCategoryFromOpenViewsCommand_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            // The first child of the row holds the category name.
            var nameBlock = (TextBlock)ValueHelper.AsList<UIElementCollection>(((Grid)e.OriginalSource).Children).First()[0];
            DockingHelper.CloseViewsByCategory(nameBlock.Text);
        }

        /// <summary>
        /// Can execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanExecuteAddAllToIntelliScanCommand(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the open-views list has at least one item; the two handlers below
            // use the same rule.
            e.CanExecute = openViewsList.HasItems;
        }

        /// <summary>
        /// Can execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanExecuteAddAllToPortfolioCommand(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = openViewsList.HasItems;
        }

        /// <summary>
        /// Can execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanExecuteCloseAllOpenViewsCommand(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = openViewsList.HasItems;
        }

        /// <summary>
        /// On execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AddAllToIntelliScanCommand_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            // `OfType` skips any item that is not an `IChartTab`, whereas the add-to-portfolio
            // handler below uses `Cast`, which throws on such an item.
            await AddOpenViewCategoriesToIntelliScan(
                     openViewsList.Items.OfType<IChartTab>());
        }

        /// <summary>
        /// On execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddAllToPortfolioCommand_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            var listViewCategories = openViewsList.Items.Cast<IChartTab>().ToList();
            // Skips the call when the list is empty. This matters if the command is executed
            // without its can-execute check having run.
            if (Utility.Helpers.LinqHelper.IsAny(listViewCategories))
            {
                // Each tab's `Symbol` is cast to `ITreeNode`, which throws if a symbol's type does
                // not implement it.
                var symbols = listViewCategories.Select(cat => (ITreeNode)cat.Symbol).ToList();
                marketViewModel.AddSymbolsToPortfolio(symbols);
            }
        }

        /// <summary>
        /// On execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseAllOpenViewsCommand_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            DockingHelper.CloseAllOpenViews(DockingHelper.MainDockManager);
            // Hides the reset button, since no open views remain after closing them all.
            ApplicationServices.Instance.MainView.ResetCurrentOpenView.Visibility = Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Add to Intelliscan command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal async void AddToIntelliScanCommand_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            try
            {
                await AddNodesToIntelliScanAsync(GetSelectedTreeNodes().ToList());
            }
            catch (Exception ex)
            {
                // This is an async void handler, so an exception escaping it would be raised on
                // the dispatcher and could end the application. Failures are routed to the central
                // handler instead.
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, this.Name, false);
            }
        }

        internal async void AddToIntelliScanDirectCommand_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            try
            {
                // A node passed as the command parameter takes precedence and is added alone; any
                // other parameter, or none, falls back to the current selection. For example, a
                // context-menu item passing node N adds only N, even if A and B are selected.
                await AddNodesToIntelliScanAsync(e.Parameter is ITreeNode node ? new[] { node } : GetSelectedTreeNodes().ToList());
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, this.Name, false);
            }
        }

        /// <summary>
        /// Gets the selected nodes from the active tree view.
        /// </summary>
        /// <returns>An enumerable of the selected ITreeNodes.</returns>
        internal IEnumerable<ITreeNode> GetSelectedTreeNodes()
        {
            // On the market tab the result is the data of the tree's selected nodes, plus the
            // active node if it is not already among them. For example, with A and B selected and
            // C active the result is A, B, C; with A active it stays A, B.
            if (marketTab.IsSelected)
            {
                // `OfType<ITreeNode>` drops selected nodes whose data is not a tree node, such as
                // category rows if their data does not implement `ITreeNode`.
                var result = MarketTree.SelectionSettings.SelectedNodes.Select(node => node.Data).OfType<ITreeNode>().ToList();
                var market = MarketTree.ActiveNode?.Data as ITreeNode;
                if (market != null)
                {
                    // `Contains` compares with `Equals`, so an active node already in the
                    // selection is not added twice.
                    if (!result.Contains(market))
                    {
                        result.Add(market);
                    }
                }
                return result;
            }
            else if (PortfolioTab.IsSelected)
            {
                return dragItems;
            }
            else if (OpenViewsTab.IsSelected)
            {
                return openViewsNodes;
            }

            // Reached only when none of the three tabs is selected; callers then get an empty
            // sequence, which disables the selection-based commands.
            return Enumerable.Empty<ITreeNode>();
        }

        internal void ShowMarketPropertiesForSelection()
        {
            // Works only on the market tree's active node, and opens a window only when its data
            // is a `ViewMarket` or a `ViewSymbol`; otherwise nothing happens.
            if (marketTab.IsSelected)
            {
                var item = MarketTree.ActiveNode?.Data;
                if (item is ViewMarket || item is ViewSymbol)
                {
                    MarketPropertiesView.CreateAndOpenMarketPropertiesWindow(item);
                }
            }
        }

        /// <summary>
        /// Add to portfolio command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddToPortfolioCommand_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            // The add is queued at `ContextIdle` priority, so it runs after pending input and
            // render work, and this handler returns before the portfolio changes.
            Dispatcher.BeginInvoke(new Action(AddSelectedToPortfolio), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Can execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void CanExecuteAddToIntelliScanCommand(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            // When the IntelliScan feature is disabled the command is turned off without looking
            // at the selection.
            if (IntelliScanViewModel2.IsFeatureEnabled)
            {
                var nodes = GetSelectedTreeNodes();
                // The view model decides whether any of the selected nodes can be added, so a
                // selection that is not empty can still leave the command disabled.
                e.CanExecute = IntelliScanCollectionViewModel.Instance.CanAnythingToAddToIntelliscan(nodes);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Can execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanExecuteAddToPortfolioCommand(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            // Enabled when the active tab yields at least one node. On the market tab an active
            // node counts even when nothing is selected.
            e.CanExecute = GetSelectedTreeNodes().IsAny();
        }

        internal void CanExecuteCloseAllRelatedCommand(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            // The decision is left to `ModelLocator`, based on the same selection the other
            // commands use.
            e.CanExecute = ModelLocator.AnythingOpenToCloseAll(GetSelectedTreeNodes());
        }
    } // class PortfolioControl
} // namespace MarketView
