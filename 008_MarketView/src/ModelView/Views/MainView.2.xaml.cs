using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MarketView;
using ModelView.Commands;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.ViewModels;

namespace ModelView.Views;

public partial class MainView : Window, ISupportLayouts
{
    private void HandleKeyUp(object sender, KeyEventArgs e)
    {
        // Only the left Ctrl key ends trend drawing. Releasing right Ctrl leaves a drawing in
        // progress untouched.
        if (e.Key == Key.LeftCtrl)
        {
            var chart = ModelLocator.GetModel<MainViewModel>(this).ActiveViewModel as ChartViewModel2;
            // This pattern is false when there is no active view model, when it is not a
            // ChartViewModel2, or when the chart has nothing to cancel, so
            // Reset_CancelDrawingNewTrend is called only on a chart that is mid-draw.
            if (chart is { CanResetAddingCustomLine: true })
            {
                chart.Reset_CancelDrawingNewTrend();
            }
        }
    }


    private void RegisterCommandBindings()
    {
        // Several commands share one handler or one CanExecute check. For example, OpenAll,
        // OpenChart and OpenGrid all use CanExecuteOpenCommand, and OpenAsGrid runs
        // OpenAsChartCommandHandler. A change to a shared handler affects every command bound to
        // it.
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
            new CommandBinding(ViewCommands.SelectTrend, SelectTrendCommandHandler, CanExecuteChartCommand),
            new CommandBinding(ViewCommands.MainViewArrangeTabGroup, async (_, e) =>
            {
                // A SymbolRecord passed as the parameter is used directly. Otherwise the user
                // picks from GetCandidates(), and a string parameter is forwarded to that
                // selection. A null result means no symbol was chosen, so the tab groups are left
                // as they are.
                var symbolRecord = e.Parameter as SymbolRecord ?? await _viewModel.SelectRecordAsync(GetCandidates(), e.Parameter as string);
                if (symbolRecord is not null)
                {
                    await ArrangeMainGroupAsync(symbolRecord.Symbol);
                }
            }, MainViewArrangeTabGroup_CanExecute),
            new CommandBinding(SharedHolder0682.Get(), (_, _) => { }),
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
    }

    private void OpenCorrelationForPortfolio()
    {
        // The selection is first narrowed to ViewSymbol items. After that, only items that are
        // also ViewMarket reach the correlation, so other selected node types are dropped without
        // notice.
        var symbols = ViewTree.portfolioList.SelectedItems.OfType<ViewSymbol>().Select(symbol => symbol as ITreeNode);
        var markets = symbols.OfType<ViewMarket>();
        CorrelationServices.Instance.StartCorrelation(markets);
    }

    private bool CanOpenCorrelation()
    {
        var nodes = ViewTree.portfolioList.SelectedItems.OfType<ITreeNode>();
        // The count here covers every selected ITreeNode, not just markets. For example, with two
        // selected nodes the command is enabled even if fewer markets actually reach
        // StartCorrelation. The command stays disabled while the correlation service reports saved
        // assets.
        return nodes.Count() > 1 && CorrelationServices.Instance.HasSavedAssets is false;
    }

    private bool CanExecuteSimpleChartCommand(RoutedUICommand routedUiCommand)
    {
        // Print, print preview and page setup are enabled only when the active dock pane hosts a
        // ChartSimpleContainer. Any other pane, or no active pane, disables them.
        if (DockManager?.ActivePane?.Content is ChartSimpleContainer container)
        {
            // The window-level command is re-raised with the inner chart view as its target, so
            // that view's own bindings decide whether it can run.
            return routedUiCommand.CanExecute(null, container.Content as ChartSimpleView);
        }

        return false;
    }

    private void ExecuteSimpleChartCommand(RoutedUICommand routedUiCommand)
    {
        if (DockManager?.ActivePane?.Content is ChartSimpleContainer container)
        {
            // The command runs against the same target used by CanExecuteSimpleChartCommand, so
            // enablement and execution refer to the same chart.
            routedUiCommand.Execute(null, container.Content as ChartSimpleView);
        }
    }

    private void CanNewIntelliscanTab(object sender, CanExecuteRoutedEventArgs e)
    {
        // Whether a new IntelliScan tab may be opened is decided per tab type, not by the current
        // selection.
        e.CanExecute = SingletonHolder1224.Invoke(Tabs.IntelliScanTab);
    }

    private void SelectTrendCommandHandler(object sender, ExecutedRoutedEventArgs e)
    {
        // Only a UserControl in the active pane can carry a chart model. Other content, or no pane
        // at all, makes this command do nothing.
        if (DockManager?.ActivePane?.Content is not UserControl control)
        {
            return;
        }

        // A control without a ChartViewModel2 yields null, which also ends the command silently.
        var chart = ModelLocator.GetModel<ChartViewModel2>(control);
        if (chart is null)
        {
            return;
        }

        // A parameter that is not a string reaches ApplyIndicatorSearch as null.
        chart.ApplyIndicatorSearch(e.Parameter as string);
    }
}
