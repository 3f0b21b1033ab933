/*
 * Connects the main window's routed commands to handlers and decides when each is enabled.
 * RegisterCommandBindings adds the window's own bindings first, then appends the bindings that the
 * portfolio and IntelliScan collection singletons keep. Most handlers do not act themselves.
 * Tree-selection commands go to ViewTree, tab-group and tab-navigation commands go to
 * DockManager's active pane, and print commands are re-raised on the ChartSimpleView in that pane.
 * Offline and mobile commands go to the PortfolioViewModel and OfflineSettingsModel singletons.
 * Each CanExecute check reads the same state its Execute handler uses, so availability follows the
 * active pane and the current tree selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MarketView;
using ModelView.Commands;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Helpers;
using Infragistics.Windows.DockManager;
using Utility.Helpers;

namespace ModelView.Views;

public partial class MainView : Window, ISupportLayouts
{
    /// <summary>
    /// Releasing the left Ctrl key cancels the drawing of a new trend line on the active chart, but
    /// only when that chart reports it can be reset. Right Ctrl and all other keys are ignored.
    /// </summary>
    private void HandleKeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.LeftCtrl)
        {
            // When the active view model is not a ChartViewModel2, the 'as' cast yields null. The
            // property pattern below then fails, so nothing happens.
            var chart = ModelLocator.GetModel<MainViewModel>(this).ActiveViewModel as ChartViewModel2;
            if (chart is { CanResetAddingCustomLine: true })
            {
                chart.Reset_CancelDrawingNewTrend();
            }
        }
    }


    /// <summary>
    /// Commands bound with no CanExecute handler, such as OpenView, DisplayStartPage and
    /// AddToIntelliScanDirect, get no availability check from this window. The three print commands
    /// pass themselves to the simple-chart helpers, which re-raise that same command on the active
    /// simple chart.
    /// </summary>
    private void RegisterCommandBindings()
    {
        // Each print binding's CanExecute lambda writes into e.CanExecute. The other lambdas
        // ignore sender and arguments, except MainViewArrangeTabGroup, which reads e.Parameter.
        CommandBindings.AddRange(new[]
        {
            new CommandBinding(MarketViewCommands.AddToPortfolio, AddToPortfolioCommand_Executed, CanExecuteAddToPortfolioCommand),
            new CommandBinding(MarketViewCommands.AddToIntelliScan, AddToIntelliScanCommand_Executed, CanExecuteAddToIntelliScanCommand),
            new CommandBinding(MarketViewCommands.AddToIntelliScanDirect, OnAddToIntelliScanExecuted),
            new CommandBinding(ViewCommands.AddAllToIntelliScan, AddAllToIntelliScanCommand_Executed, CanExecuteAddAllToIntelliScanCommand),
            new CommandBinding(ViewCommands.OpenAllCharts, OpenAllChartsCommand_Executed, CanExecuteOpenAllChartsCommand),
            new CommandBinding(ViewCommands.OpenAllGrids, OpenAllGridsCommand_Executed, CanExecuteOpenAllGridsCommand),
            new CommandBinding(MarketViewCommands.CloseAllRelated, CloseAllRelatedCommand_Executed, CanExecuteCloseAllRelatedCommand),
            new CommandBinding(MarketViewCommands.OpenAll, OpenAllCommand_Executed, CanExecuteOpenCommand),
            new CommandBinding(MarketViewCommands.OpenChart, OpenChartCommand_Executed, CanExecuteOpenCommand),
            new CommandBinding(MarketViewCommands.OpenGrid, OpenGridCommand_Executed, CanExecuteOpenCommand),
            new CommandBinding(MarketViewCommands.PropertiesCommand, MarketPropertiesCommand_Executed, CanExecuteMarketPropertiesCommand),
            new CommandBinding(MarketViewCommands.OfflineOptions, OfflineOptionsCommand_Executed, CanExecuteOfflineOptionsCommand),
            new CommandBinding(MarketViewCommands.ExportFxData, ExportFxDataCommand_Executed, CanExecuteExportFxDataCommand),
            new CommandBinding(MarketViewCommands.MakePortfolioAvailableOffline, MakePortfolioAvailableOfflineCommand_Executed, CanExecuteMakePortfolioAvailableOfflineCommand),
            new CommandBinding(MarketViewCommands.RolloverAllPortfolioMarket, RolloverAllPortfolioMarketCommand_Executed, CanExecuteRolloverAllPortfolioMarketCommand),
            new CommandBinding(MarketViewCommands.UploadPortfolioToTODS, UploadPortfolioToTODSCommand_Executed, CanExecuteUploadPortfolioToTODSCommand),
            new CommandBinding(MarketViewCommands.ListOfMobilePortfolioInTODS, ListOfMobilePortfolioInTODSCommand_Executed, CanExecuteListOfMobilePortfolioInTODSCommand),
            new CommandBinding(MarketViewCommands.UploadIntelliscanToTODS, UploadIntelliscanToTODSCommand_Executed, CanExecuteUploadIntelliscanToTODSCommand),
            new CommandBinding(MarketViewCommands.UploadIASToTODS, UploadIASToTODSCommand_Executed, CanExecuteUploadIASToTODSCommand),
            new CommandBinding(MarketViewCommands.UploadIASForSubscription, UploadIASForSubscriptionCommand_Executed, CanExecuteUploadIASForSubscriptionCommand),
            new CommandBinding(MarketViewCommands.ListOfMobileIntelliscansInTODS, ListOfMobileIntelliscansInTODSCommand_Executed, CanExecuteListOfMobileIntelliscansInTODSCommand),
            new CommandBinding(MarketViewCommands.CancelDownload, CancelDownloadCommand_Executed, CanExecuteCancelDownloadCommand),
            new CommandBinding(ViewCommands.AddSymbolsFromTabsToIntelliScan, AddSymbolsFromTabsToIntelliScanCommandHandler, CanExecuteAddSymbolsFromTabsToIntelliScanCommand),
            new CommandBinding(ViewCommands.AddSymbolsFromTabsToPortfolio, AddSymbolsFromTabsToPortfolioCommandHandler, CanExecuteAddSymbolsFromTabsToPortfolioCommand),
            new CommandBinding(ViewCommands.AddNewIntelliScan, AddNewIntelliScan_Executed),
            new CommandBinding(ViewCommands.AddNewIntelliScanTab, AddNewIntelliScan_Executed, CanNewIntelliscanTab),
            new CommandBinding(ViewCommands.MainViewNewHorizontalTabGroup, ExecuteNewHorizontalTab, CanExecuteNewHorizontalTab),
            new CommandBinding(ViewCommands.MainViewNewVerticalGroup, ExecuteNewVerticalTab, CanExecuteNewVerticalTab),
            new CommandBinding(ViewCommands.MainViewMoveToNextGroup, ExecuteMoveToNextGroup, CanExecuteMoveToNextGroup),
            new CommandBinding(ViewCommands.MainViewMoveToPreviousGroup, ExecuteMoveToPreviousGroup, CanExecuteMoveToPreviousGroup),
            new CommandBinding(ViewCommands.CloseAll, CloseAllCommandHandler, CanExecuteCloseAllCommand),
            new CommandBinding(ViewCommands.CancelProcess, CancelProcessCommandHandler, CanExecuteCancelProcess),
            new CommandBinding(ViewCommands.DisplayStartPage, DisplayStartPage_Executed),
            new CommandBinding(ViewCommands.OpenView, OpenViewCommandHandler),
            new CommandBinding(ViewCommands.OpenAsChart, OpenAsChartCommandHandler, CanExecuteOpenAsChartCommand),
            new CommandBinding(ViewCommands.OpenAsGrid, OpenAsChartCommandHandler, CanExecuteChartCommand),
            new CommandBinding(ViewCommands.ClearLayout, ClearLayoutCommand_Executed),
            new CommandBinding(ViewCommands.Options, (_, _) => new ApplicationSettingsView { Owner = this }.ShowDialog()),
            new CommandBinding(ViewCommands.DisplayDataServiceAccount, (_, _) => DataServiceAccountView.ShowAccountDialog()),
            new CommandBinding(ViewCommands.SelectTrend, SelectTrendCommandHandler, CanExecuteChartCommand),
            new CommandBinding(ViewCommands.MainViewArrangeTabGroup, async (_, e) =>
            {
                // The parameter names the tiles layout (TilesLayout), as the CanExecute check reads
                // it; ActivateView loads it.
                await ActivateView(e.Parameter as string);
            }, MainViewArrangeTabGroup_CanExecute),
            new CommandBinding(ViewCommands.IndicatorProperties, (_, _) => { }),
            new CommandBinding(ViewCommands.NextTab, NavigateNextTab, CheckCanNavigateNext),
            new CommandBinding(ViewCommands.PreviousTab, NavigatePreviousTab, CheckCanNavigatePrevious),
            new CommandBinding(ViewCommands.MainPrint, (_, _) => ExecuteSimpleChartCommand(ViewCommands.MainPrint),
                (_, e) => e.CanExecute = CanExecuteSimpleChartCommand(ViewCommands.MainPrint)),
            new CommandBinding(ViewCommands.MainPrintPreview, (_, _) => ExecuteSimpleChartCommand(ViewCommands.MainPrintPreview),
                (_, e) => e.CanExecute = CanExecuteSimpleChartCommand(ViewCommands.MainPrintPreview)),
            new CommandBinding(ViewCommands.PrintPageSetup, (_, _) => ExecuteSimpleChartCommand(ViewCommands.PrintPageSetup),
                (_, e) => e.CanExecute = CanExecuteSimpleChartCommand(ViewCommands.PrintPageSetup)),
            new CommandBinding(MarketViewCommands.OpenPortfolioCorrelation, (_, _) => OpenCorrelationForPortfolio(),
                (_, e) => e.CanExecute = CanOpenCorrelation()),
            new CommandBinding(ViewCommands.RequestAddSymbol, RequestAddSymbol),
            new CommandBinding(MarketViewCommands.WebSearchCommand, OnWebSearchExecuted, CanExecuteMarketPropertiesCommand)
        });
        // The portfolio's bindings (new, open, save, save as, ...), which it keeps for the views,
        // are handed on to the window.
        CommandBindings.AddRange(PortfolioViewModel.Instance.CommandBindings);
        // So are the IntelliScan collection's (new, open, save, save as).
        CommandBindings.AddRange(IntelliScanCollectionViewModel.Instance.CommandBindings);
    }

    /// <summary>
    /// Starts a correlation over the markets of the ViewSymbol items selected in the portfolio
    /// tree.
    /// </summary>
    private void OpenCorrelationForPortfolio()
    {
        // The selection is first narrowed to ViewSymbol items, and each one's market (its parent
        // in the tree) reaches the correlation; other selected node types are dropped without
        // notice.
        var symbols = ViewTree.portfolioList.SelectedItems.OfType<ViewSymbol>().Select(symbol => symbol.Parent);
        // Parents that are not ViewMarket instances, including a null parent, are filtered out
        // here.
        var markets = symbols.OfType<ViewMarket>();
        // The LINQ chain is deferred, so the tree's selection is read only when StartCorrelation
        // enumerates the markets.
        CorrelationServices.Instance.StartCorrelation(markets);
    }

    /// <summary>
    /// Enabled only when more than one tree node of any ITreeNode type is selected and no saved
    /// assets are pending. For example, two selected symbols with HasSavedAssets false give true,
    /// and a single selected node gives false.
    /// </summary>
    private bool CanOpenCorrelation()
    {
        var nodes = ViewTree.portfolioList.SelectedItems.OfType<ITreeNode>();
        return nodes.Count() > 1 && CorrelationServices.Instance.HasSavedAssets is false;
    }

    /// <summary>
    /// Forwards the CanExecute query to the ChartSimpleView inside the active pane, so that view's
    /// own bindings decide availability. It returns false when there is no dock manager or active
    /// pane, or when the pane holds something other than a ChartSimpleContainer.
    /// </summary>
    private bool CanExecuteSimpleChartCommand(RoutedUICommand routedUiCommand)
    {
        if (DockManager?.ActivePane?.Content is ChartSimpleContainer container)
        {
            return routedUiCommand.CanExecute(null, container.Content as ChartSimpleView);
        }

        return false;
    }

    /// <summary>
    /// Mirrors the check above. The command is executed with the simple chart view as its target,
    /// and nothing happens when the active pane holds another kind of content.
    /// </summary>
    private void ExecuteSimpleChartCommand(RoutedUICommand routedUiCommand)
    {
        if (DockManager?.ActivePane?.Content is ChartSimpleContainer container)
        {
            routedUiCommand.Execute(null, container.Content as ChartSimpleView);
        }
    }

    /// <summary>
    /// The tab variant is enabled only while the IntelliScan pane is visible. AddNewIntelliScan has
    /// no such check because its handler shows the panel first.
    /// </summary>
    private void CanNewIntelliscanTab(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = Tabs.IsVisible;
    }

    /// <summary>
    /// Passes the parameter as a search string to the chart in the active pane. A non-string
    /// parameter arrives as null.
    /// </summary>
    private void SelectTrendCommandHandler(object sender, ExecutedRoutedEventArgs e)
    {
        if (DockManager?.ActivePane?.Content is not UserControl control)
        {
            return;
        }

        // A pane whose control has no ChartViewModel2 gives null here, the same test that
        // CanExecuteChartCommand uses to disable the command.
        var chart = ModelLocator.GetModel<ChartViewModel2>(control);
        if (chart is null)
        {
            return;
        }

        chart.ApplyIndicatorSearch(e.Parameter as string);
    }

    #region Command handlers of the window's bindings

    // The market tree (ViewTree) handles the commands about its selection; the window forwards
    // those raised elsewhere to it.
    private void AddToIntelliScanCommand_Executed(object sender, ExecutedRoutedEventArgs e) => ViewTree.AddToIntelliScanCommand_Executed(sender, e);

    /// <summary>
    /// Both the check and the action stay with ViewTree, which owns the selection they read.
    /// </summary>
    private void CanExecuteAddToIntelliScanCommand(object sender, CanExecuteRoutedEventArgs e) => ViewTree.CanExecuteAddToIntelliScanCommand(sender, e);

    /// <summary>
    /// Only the check is forwarded. The close itself is done below against the docked panes.
    /// </summary>
    private void CanExecuteCloseAllRelatedCommand(object sender, CanExecuteRoutedEventArgs e) => ViewTree.CanExecuteCloseAllRelatedCommand(sender, e);

    private void MarketPropertiesCommand_Executed(object sender, ExecutedRoutedEventArgs e) => ViewTree.PropertiesCommand_Executed(sender, e);

    /// <summary>
    /// The Properties and WebSearch commands share this check: one or more selected tree nodes of
    /// any kind enable them.
    /// </summary>
    private void CanExecuteMarketPropertiesCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ViewTree.GetSelectedTreeNodes().IsAny();

    /// <summary>
    /// The OpenAll, OpenChart and OpenGrid commands share this check. Each then calls ShowViewAsync
    /// with its own view kind.
    /// </summary>
    private void CanExecuteOpenCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ViewTree.GetSelectedTreeNodes().IsAny();

    /// <summary>
    /// ViewKind values combine as flags, so Chart | Grid asks ShowViewAsync for both views. Being
    /// async void, the handler returns to WPF at the first await, and an exception from
    /// ShowViewAsync is raised on the dispatcher rather than to the command's source.
    /// </summary>
    private async void OpenAllCommand_Executed(object sender, ExecutedRoutedEventArgs e) => await ShowViewAsync(ViewKind.Chart | ViewKind.Grid);

    private async void OpenChartCommand_Executed(object sender, ExecutedRoutedEventArgs e) => await ShowViewAsync(ViewKind.Chart);

    private async void OpenGridCommand_Executed(object sender, ExecutedRoutedEventArgs e) => await ShowViewAsync(ViewKind.Grid);

    private void CloseAllRelatedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // Closes the open charts and grids that show a market of the tree's selected nodes, the
        // views the command's CanExecute (ModelLocator.AnythingOpenToCloseAll) finds.
        var symbols = CollectionHelper.GetViewSymbols(ViewTree.GetSelectedTreeNodes()).Select(symbol => symbol.Symbol).ToList();
        // The panes are copied to a list first, so the loop walks a fixed set while it closes some
        // of them.
        foreach (var pane in DockingHelper.GetClosablePanes(DockManager).ToList())
        {
            // Panes whose content is not a FrameworkElement, or that have no IChartTab model or
            // symbol, yield null here and are left open.
            var tab = ModelLocator.GetModel<IChartTab>(pane.Content as FrameworkElement);
            if (tab?.Symbol != null && symbols.Contains(tab.Symbol.Symbol))
                pane.ExecuteCommand(ContentPaneCommands.Close);
        }
    }

    /// <summary>
    /// The symbols a command acts on: its parameter's (a symbol or a list of them), else the active
    /// view's.
    /// </summary>
    private IEnumerable<ViewSymbol> GetCommandSymbols(object parameter)
    {
        // A single ViewSymbol is tested before the sequence case, and a parameter matching neither
        // falls back to the active view.
        if (parameter is ViewSymbol symbol)
            return new[] { symbol };
        if (parameter is IEnumerable<ViewSymbol> symbols)
            return symbols;
        // With no active view, a view that is not an IChartTab, or a tab without a symbol, the
        // result is empty, which disables AddToPortfolio.
        var tab = ModelLocator.GetModel<MainViewModel>(this)?.ActiveViewModel as IChartTab;
        return tab?.Symbol != null ? new[] { tab.Symbol } : Enumerable.Empty<ViewSymbol>();
    }

    /// <summary>
    /// The same resolved symbols drive both the action and its CanExecute check, so the command is
    /// enabled exactly when there is something to add.
    /// </summary>
    private void AddToPortfolioCommand_Executed(object sender, ExecutedRoutedEventArgs e) => PortfolioViewModel.Instance.AddToPortfolio(GetCommandSymbols(e.Parameter));

    private void CanExecuteAddToPortfolioCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = GetCommandSymbols(e.Parameter).IsAny();

    /// <summary>
    /// Collects the symbols of the portfolio's open views. Distinct removes repeats under
    /// ViewSymbol's equality, so that a chart and a grid sharing one symbol object contribute it
    /// once.
    /// </summary>
    private IEnumerable<ViewSymbol> GetOpenViewSymbols() => PortfolioViewModel.Instance.OpenViews.Select(v => v.Symbol).WhereAssigned().Distinct();

    /// <summary>
    /// The list is taken before the await, so later changes to the open views do not alter what is
    /// added.
    /// </summary>
    private async void AddSymbolsFromTabsToIntelliScanCommandHandler(object sender, ExecutedRoutedEventArgs e) => await applicationServices.AddSymbolsToIntelliScanAsync(GetOpenViewSymbols().ToList());

    private void CanExecuteAddSymbolsFromTabsToIntelliScanCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = GetOpenViewSymbols().IsAny();

    /// <summary>
    /// Unlike the IntelliScan variant, this handler passes the deferred sequence itself, which is
    /// enumerated inside AddToPortfolio.
    /// </summary>
    private void AddSymbolsFromTabsToPortfolioCommandHandler(object sender, ExecutedRoutedEventArgs e) => PortfolioViewModel.Instance.AddToPortfolio(GetOpenViewSymbols());

    private void CanExecuteAddSymbolsFromTabsToPortfolioCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = GetOpenViewSymbols().IsAny();

    /// <summary>
    /// The IntelliScan pane (Tabs) adds the scan the parameter gives, as its own handler does: a
    /// saved scan's view (opening a file), else a new scan of the given symbols (none: an empty one).
    /// </summary>
    private void AddNewIntelliScan_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // The panel is shown before Tabs is asked to add a scan, so the new scan appears in a
        // visible pane.
        applicationServices.ShowIntelliscanPanel();
        // Any parameter other than IntelliScanViewModel2 goes to the symbols overload. A parameter
        // that is not a ViewSymbol sequence arrives there as null.
        if (e.Parameter is IntelliScanViewModel2 request)
            Tabs.AddIntelliScanView(request);
        else
            Tabs.AddIntelliScansFromSymbols(e.Parameter as IEnumerable<ViewSymbol>);
    }

    // The tab groups of the document area: the active pane moves.
    private void ExecuteNewHorizontalTab(object sender, ExecutedRoutedEventArgs e) => DockManager.ActivePane?.ExecuteCommand(ContentPaneCommands.MoveToNewHorizontalGroup);

    /// <summary>
    /// Availability comes from the dock manager's own command evaluated against the active pane.
    /// The execute handlers above and below therefore only run a move that pane allows.
    /// </summary>
    private void CanExecuteNewHorizontalTab(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ContentPaneCommands.MoveToNewHorizontalGroup.CanExecute(null, DockManager.ActivePane);

    private void ExecuteNewVerticalTab(object sender, ExecutedRoutedEventArgs e) => DockManager.ActivePane?.ExecuteCommand(ContentPaneCommands.MoveToNewVerticalGroup);

    private void CanExecuteNewVerticalTab(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ContentPaneCommands.MoveToNewVerticalGroup.CanExecute(null, DockManager.ActivePane);

    /// <summary>
    /// This handler and ExecuteMoveToPreviousGroup below follow the same pattern for moving between
    /// existing groups.
    /// </summary>
    private void ExecuteMoveToNextGroup(object sender, ExecutedRoutedEventArgs e) => DockManager.ActivePane?.ExecuteCommand(ContentPaneCommands.MoveToNextGroup);

    private void CanExecuteMoveToNextGroup(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ContentPaneCommands.MoveToNextGroup.CanExecute(null, DockManager.ActivePane);

    private void ExecuteMoveToPreviousGroup(object sender, ExecutedRoutedEventArgs e) => DockManager.ActivePane?.ExecuteCommand(ContentPaneCommands.MoveToPreviousGroup);

    private void CanExecuteMoveToPreviousGroup(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ContentPaneCommands.MoveToPreviousGroup.CanExecute(null, DockManager.ActivePane);

    // The next and previous tab: the neighbours of the active pane among the open panes.
    private ContentPane GetNeighbourPane(int step)
    {
        // Panes are listed in visible order, so "next" means the next tab as shown on screen
        // rather than the opening order.
        var panes = DockingHelper.GetActivePanes(DockManager, PaneNavigationOrder.VisibleOrder)?.ToList();
        // Both a null list and an active pane missing from the list give -1, which makes the
        // result null. The bounds check below then never reads panes.Count on a null list.
        var index = panes?.IndexOf(DockManager.ActivePane) ?? -1;
        // There is no wrap-around. For example, with three panes and the active one at index 2,
        // step 1 gives 3, which is not below 3, so the result is null and NextTab is disabled.
        return index < 0 || index + step < 0 || index + step >= panes.Count ? null : panes[index + step];
    }

    /// <summary>
    /// Activating the neighbour makes it the active pane, so repeated NextTab presses step along
    /// the list.
    /// </summary>
    private void NavigateNextTab(object sender, ExecutedRoutedEventArgs e) => GetNeighbourPane(1)?.Activate();

    private void CheckCanNavigateNext(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = GetNeighbourPane(1) != null;

    private void NavigatePreviousTab(object sender, ExecutedRoutedEventArgs e) => GetNeighbourPane(-1)?.Activate();

    private void CheckCanNavigatePrevious(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = GetNeighbourPane(-1) != null;

    /// <summary>
    /// Closing goes through DockingHelper. Its CanExecute below asks whether any closable pane is
    /// left.
    /// </summary>
    private void CloseAllCommandHandler(object sender, ExecutedRoutedEventArgs e) => DockingHelper.CloseAllOpenViews(DockManager);

    private void CanExecuteCloseAllCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = !DockingHelper.HasNoClosablePanes(DockManager);

    /// <summary>
    /// Cancels the views being opened and hides the progress.
    /// </summary>
    private void CancelProcessCommandHandler(object sender, ExecutedRoutedEventArgs e)
    {
        // Cancellation is only scheduled here. The progress display is hidden at once, so the
        // CanExecute below turns false as soon as ProcessVisibility is no longer Visible.
        DockingHelper.ScheduleCancelOpenViews();
        CollapseProcessVisibility();
    }

    /// <summary>
    /// A missing MainViewModel gives null, which is not equal to Visible, so the command stays
    /// disabled.
    /// </summary>
    private void CanExecuteCancelProcess(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ModelLocator.GetModel<MainViewModel>(this)?.ProcessVisibility == Visibility.Visible;

    /// <summary>
    /// Shows the start page with a true argument, unlike the layout code that may call
    /// ShowStartPage otherwise.
    /// </summary>
    private void DisplayStartPage_Executed(object sender, ExecutedRoutedEventArgs e) => DockingHelper.ShowStartPage(true);

    /// <summary>
    /// OpenAsChart is enabled only while a GridView is the active pane's content.
    /// </summary>
    private void CanExecuteOpenAsChartCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = DockManager?.ActivePane?.Content is GridView;

    /// <summary>
    /// The SelectTrend and OpenAsGrid commands share this check: the active pane must hold a
    /// control that has a ChartViewModel2.
    /// </summary>
    private void CanExecuteChartCommand(object sender, CanExecuteRoutedEventArgs e) =>
        e.CanExecute = DockManager?.ActivePane?.Content is UserControl control && ModelLocator.GetModel<ChartViewModel2>(control) != null;

    // Offline data: the portfolio's markets are downloaded for offline use while offline mode is
    // available.
    private void MakePortfolioAvailableOfflineCommand_Executed(object sender, ExecutedRoutedEventArgs e) => OfflineSettingsModel.Instance.QueuePortfolioUpdate(PortfolioViewModel.Instance);

    /// <summary>
    /// Both conditions are required: offline mode must be available and the portfolio must hold at
    /// least one symbol.
    /// </summary>
    private void CanExecuteMakePortfolioAvailableOfflineCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = IsOfflineModeEnabled() && PortfolioViewModel.Instance.Symbols.IsAny();

    private void OfflineOptionsCommand_Executed(object sender, ExecutedRoutedEventArgs e) => ToggleOfflineMode();

    /// <summary>
    /// The same offline-mode test that gates the portfolio download also gates the toggle.
    /// </summary>
    private void CanExecuteOfflineOptionsCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = IsOfflineModeEnabled();

    // The portfolio on the data service (mobile): upload and list, shown with the mobile feature.
    private void UploadPortfolioToTODSCommand_Executed(object sender, ExecutedRoutedEventArgs e) => UploadButtonMenuItemClickAsync();

    /// <summary>
    /// Besides enabling the command for a non-empty portfolio, the check updates a ViewCommand
    /// parameter's visibility from MobileFeaturesEnabled. That side effect repeats every time WPF
    /// re-queries the command.
    /// </summary>
    private void CanExecuteUploadPortfolioToTODSCommand(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = PortfolioViewModel.Instance.Symbols.IsAny();

        if (e.Parameter is ViewCommand viewCommand)
        {
            viewCommand.Visible = MobileFeaturesEnabled;
        }
    }

    /// <summary>
    /// Stops the download of the portfolio's data for offline use.
    /// </summary>
    private void CancelDownloadCommand_Executed(object sender, ExecutedRoutedEventArgs e) => OfflineSettingsModel.Instance.DisableItem(PortfolioViewModel.Instance.OfflineSettings);

    /// <summary>
    /// A missing OfflineSettings compares as null, which is not DownloadInProgress, so the command
    /// is disabled.
    /// </summary>
    private void CanExecuteCancelDownloadCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PortfolioViewModel.Instance.OfflineSettings?.Status == OfflineStatus.DownloadInProgress;

    /// <summary>
    /// The open grids are exported: the export of a grid covers every exportable grid. The command
    /// goes to a built grid's data presenter, from where it reaches the control that binds Export
    /// (a history grid's inner report control, or the IntelliScan grid).
    /// </summary>
    private void ExportFxDataCommand_Executed(object sender, ExecutedRoutedEventArgs e) => ViewCommands.Export.Execute(null, DockingHelper.GetExportableGrids().Select(grid => grid.GetDataPresenter()).FirstOrDefault(presenter => presenter != null));

    /// <summary>
    /// Enabled when any exportable grid exists. The handler then skips grids without a data
    /// presenter and uses the first grid that has one as the export target.
    /// </summary>
    private void CanExecuteExportFxDataCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = DockingHelper.GetExportableGrids().Any();

    /// <summary>
    /// As with the IntelliScans' list, unsaved portfolio changes are offered for saving first.
    /// </summary>
    private void ListOfMobilePortfolioInTODSCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // When ConfirmPortfolioSave returns false, the list dialog is not opened.
        if (ConfirmPortfolioSave())
            NetworkControlDialogHelper.ShowAppDialog(new MobileIntelliScanDialog());
    }

    private void CanExecuteListOfMobilePortfolioInTODSCommand(object sender, CanExecuteRoutedEventArgs e)
    {
        // Always enabled. As with the upload command, only the menu item's visibility follows
        // MobileFeaturesEnabled.
        e.CanExecute = true;

        if (e.Parameter is ViewCommand viewCommand)
        {
            viewCommand.Visible = MobileFeaturesEnabled;
        }
    }

    #endregion
}
