/*
 * Builds, finds and tears down the docked chart panes of the main window, and keeps the main and
 * portfolio view models pointed at whichever pane is active. A new chart pane is made by taking a
 * chart from DataMgr and wrapping it in a ChartViewModel, then a ChartViewModel2, then a
 * ChartSimpleContainer. DockingHelper then docks that container, and PortfolioViewModel records
 * the view. Closing a pane undoes this in two steps: the portfolio entry goes at once, and the
 * listener removal and disposal run later on the dispatcher. The shared Instance listens for
 * license reissues, and the license and upgrade checks hand their popups back to the UI thread.
 * Web searches for symbols and markets build a search term, then open it through the shell or a
 * browser path read from the registry.
 */
using DataModel;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using MarketView;
using Microsoft.Win32;
using ModelView.Features.ChartSimple;
using ModelView.Features.TiledCharts;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using ModelView.Views.Helpers;
using ModelView.Services;
using Shared;
using Shared.TODataService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using BusinessServer;
using Utility.Logging;
using Utility;
using Utility.Helpers;
using Utility.Wpf;

namespace ModelView
{
    // ----------------------------------------------------------------
    public sealed class ApplicationServices
    {
        /// <summary>
        /// Read through CanShowLicenseRenewPopup. When true, RenewLicense only schedules the
        /// notification popup and does not request a license or show the activation popup.
        /// </summary>
        private bool _canShowLicenseRenewPopup;
        /// <summary>
        /// True only while a RenewLicense call is running. A nested call returns at once, and the
        /// reissue handler skips its log line.
        /// </summary>
        private bool _hasRaisedLicenseRenewCheck;
        /// <summary>
        /// Favourite menu entries for chart, grid and IScan views. Each is readonly and returned as
        /// the same instance by its property, so anything bound to it keeps seeing later changes.
        /// </summary>
        private readonly ObservableCollection<MenuItemDescriptor> favoritesMenuDescriptorsChart = new ObservableCollection<MenuItemDescriptor>();
        private readonly ObservableCollection<MenuItemDescriptor> favoritesMenuDescriptorsGrid = new ObservableCollection<MenuItemDescriptor>();
        private readonly ObservableCollection<MenuItemDescriptor> favoritesMenuDescriptorsIScan = new ObservableCollection<MenuItemDescriptor>();

        // ------------------------------------------------------------
        private ApplicationServices()
        {
            // The handler is attached once for the process, because the only instance is the
            // static one below. It is not detached anywhere in this class.
            DataServiceClient.LicenseReissued += DataServiceClient_LicenseReissued;
        }

        #region FACTORY

        /// <summary>
        /// Created by the static initializer, so the private constructor and its event subscription
        /// run once, when the type is first used.
        /// </summary>
        public static ApplicationServices Instance { get; } = new ApplicationServices();

        #endregion FACTORY

        // --------------------------------------------------------
        public MainView MainView
        {
            // Null when there is no running Application or the main window is not a MainView.
            // Members that use ?. tolerate this; CreateChartPane and FindIntelliScanPane
            // dereference it directly.
            get { return Application.Current?.MainWindow as MainView; }
        }

        // ------------------------------------------------------------
        public void ShowIntelliscanPanel()
        {
            Log.Diagnostics("IScan...");

            // The right pane is made visible and activated only when the main window is a
            // MainView; otherwise the method only logs.
            var mainView = Application.Current.MainWindow as MainView;
            if (mainView != null)
            {
                // show the IScan on top of the last active sector ...
                mainView.RightContentPane.Visibility = Visibility.Visible;
                mainView.RightContentPane.Activate();
                Trace.TraceInformation("ViewActivation");
            }

            Log.Diagnostics("IScan...");
        }

        // ------------------------------------------------------------
        public enum OptionsTabKind
        {
            /// <summary>
            /// None hides the options item. Chart and Grid show it with different headers and
            /// update the menus for ViewType.Chart or ViewType.HistoryGrid.
            /// </summary>
            None,
            Chart,
            Grid
        }

        // ------------------------------------------------------------
        public void SetupViewOptionsTab(OptionsTabKind kind)
        {
            // helpMenuItem serves as the options tab here. Without a main view or that item,
            // nothing changes.
            var mainView = MainView;
            var optionsTabItem = mainView?.helpMenuItem;
            if (optionsTabItem != null)
            {
                if (kind == OptionsTabKind.None)
                {
                    optionsTabItem.Visibility = Visibility.Collapsed;
                    // With None, the view menu item is shown only under IsZalveFenPlus, and the
                    // menus are updated for ViewType.None.
                    mainView.viewMenuItem.Visibility = ApplicationContext.Instance.IsZalveFenPlus ? Visibility.Visible : Visibility.Collapsed;
                    ViewManager.UpdateMenus(ViewType.None, false);
                }
                else
                {
                    optionsTabItem.Header = kind == OptionsTabKind.Chart ?
                        Properties.Resources.String_Options_Tab_Chart :
                        Properties.Resources.String_Options_Tab;
                    optionsTabItem.Visibility = Visibility.Visible;
                    // Feedback shows only for charts under IsZalveFenPlus. For example, Grid with
                    // IsZalveFenPlus true shows the about item but hides feedback.
                    mainView.feedbackMenuItem.Visibility = ApplicationContext.Instance.IsZalveFenPlus && kind == OptionsTabKind.Chart ? Visibility.Visible : Visibility.Collapsed;
                    mainView.aboutMenuItem.Visibility = ApplicationContext.Instance.IsZalveFenPlus ? Visibility.Visible : Visibility.Collapsed;
                    ViewManager.UpdateMenus(kind == OptionsTabKind.Chart ? ViewType.Chart : ViewType.HistoryGrid, false);
                }
            }
        }
        // ------------------------------------------------------------
        internal SortableObservableCollection<IChartTab> GetOpenViewModels()
        {
            var mainView = MainView;
            var dockManager = mainView?.DockManager;
            // With no dock manager, an empty collection is returned, so callers can enumerate it
            // without a null check.
            if (dockManager == null)
            {
                return new SortableObservableCollection<IChartTab>();
            }

            // VisibleOrder makes the result follow the on-screen tab order instead of the
            // activation history.
            var documentViews = DockingHelper.GetClosablePanes(dockManager, PaneNavigationOrder.VisibleOrder);
            // These are panes whose content exposes an IChartTab model directly. WhereAssigned
            // drops panes without one.
            var panesWithViewModel = documentViews.Select(pane => ((FrameworkElement)pane.Content).GetModel<IChartTab>()).WhereAssigned().ToList();

            // used by recent charts list and by restore command
            var documents = documentViews.Select(pane => pane.Content)
                .WhereAssigned()
                .OfType<TileChartsContainer>().Select(container => container.DataContext).OfType<IViewContainer>().ToList().SelectMany(container => container.Views).Union(panesWithViewModel);

            // The tiled containers' inner views come first, then the single panes' models; Union
            // drops any view already listed. For example, tiles A and B plus panes C and B give A,
            // B, C.
            var result = new SortableObservableCollection<IChartTab>(documents);
            return result;
        }

        // ------------------------------------------------------------
        internal ContentPane FindPaneForViewModel(IBarPageSelection viewModel)
        {
            var mainView = MainView;
            var dockManager = mainView?.DockManager;
            if (dockManager == null)
            {
                return null;
            }

            // The model is matched by reference. The result is null when no closable pane holds
            // viewModel or there is no dock manager.
            return DockingHelper.GetClosablePanes(dockManager, PaneNavigationOrder.ActivationOrder).FirstOrDefault(item => ((FrameworkElement)item.Content).GetModel<IBarPageSelection>() == viewModel);
        }
        // ------------------------------------------------------------
        internal int GetPaneIndex(ContentPane contentPane)
        {
            var mainView = MainView;
            var dockManager = mainView?.DockManager;
            if (dockManager != null)
            {
                // Only active panes in visible order are counted. IndexOf gives -1 when the pane
                // is not among them, the same value returned when there is no dock manager.
                var pos = DockingHelper.GetActivePanes(dockManager, PaneNavigationOrder.VisibleOrder).ToList().IndexOf(contentPane);
                return pos;
            }

            return -1;
        }

        // ------------------------------------------------------------
        internal async Task AddSymbolsToIntelliScanAsync(List<ViewSymbol> viewSymbols)
        {
            await IntelliScanCollectionViewModel.Instance.AddToIntelliScanSectorFlow(viewSymbols);
        }

        // ------------------------------------------------------------
        internal async Task ReplaceIntelliScanSymbolsAsync(List<ViewSymbol> viewSymbols)
        {
            //reset it then add to intelliscan sector flow
            IntelliScanCollectionViewModel.Instance.ActiveIntelliScan = null;
            // Clearing ActiveIntelliScan before running the same flow that
            // AddSymbolsToIntelliScanAsync uses is the only difference between replacing and
            // adding.
            await IntelliScanCollectionViewModel.Instance.AddToIntelliScanSectorFlow(viewSymbols);
        }

        // ------------------------------------------------------------
        internal ContentPane CreateChartPaneForTemplate(ViewContext viewContext, ChartViewModel chartViewModel, TiledTemplate tiledTemplate)
        {
            // A null template gives a single chart pane; any template gives a tiled pane built by
            // TiledLayoutManager.
            if (tiledTemplate == null)
            {
                return CreateChartPaneDefault(viewContext, chartViewModel);
            }
            else
            {
                return TiledLayoutManager.CreateTiledTemplatePane(viewContext, chartViewModel, tiledTemplate);
            }
        }

        //ContentPane which is not in tiledTemplate
        // ------------------------------------------------------------
        internal ContentPane CreateChartPaneDefault(ViewContext viewContext, ChartViewModel chartViewModel)
        {
            try
            {
                var title = Properties.Resources.Factory_Html_Default_NewTemplate;
                // If the view model already carries a Chart, that chart is reused and given a
                // unique name, which also becomes the pane title. Otherwise a fresh chart is built
                // for the context's symbol.
                var chartContract = chartViewModel?.View as Chart;
                if (chartContract != null)
                {
                    //set window's title
                    title = chartContract.Name = NameDescator.GetUniqueTemplateName(chartContract.Name, title);

                    var chartModelView = new ChartViewModel(chartContract);
                    // This replaces the model on the caller's own ViewContext object, so the
                    // caller sees the change.
                    viewContext.Model = chartModelView;
                }
                else
                {
                    // This branch keeps the default title and applies the context's template, or
                    // the standard template when the context has none.
                    var chart = DataMgr.Chart();

                    chart.Symbol = viewContext.Contract.Symbol.Symbol;
                    //set window's title
                    chart.Name = title;
                    chart.Choice = false;

                    (viewContext.Template ?? DataMgr.StandardTemplate).ApplyTemplateToView(chart);

                    var chartModelView = new ChartViewModel(chart);
                    // A new ViewContext is built because the caller's context has no chart model.
                    // The chart id comes from the template or the standard template.
                    viewContext = new ViewContext(viewContext.Contract, viewContext.Kind, chartModelView, viewContext.Duration, viewContext.Range, viewContext.LookForwardPeriods, viewContext.Template);
                }

                // No linked view id is passed, so the pane gets the unlinked status image and is
                // never found by FindChartContainerForLinkedView.
                return CreateChartPane(viewContext, title, null);
            }
            catch (Exception e)
            {
                ErrorReport.HandleError(e);
                new MessageService().ShowError(string.Concat(Properties.Resources.String_Error_MessageBox_Generic_Title, e.GetBaseException().Message));
                // Errors are reported and shown to the user, and null is returned, so callers must
                // check the result.
                return null;
            }
        }

        // --------------------------------------------------------
        private ContentPane CreateChartPane(ViewContext viewContext, string title, Guid? linkedViewId)
        {
            // IsLinkedView stays false even when linkedViewId is given. The link is held only on
            // the container's LinkedViewId, which is what FindChartContainerForLinkedView
            // compares.
            var symbolView = new ChartViewModel2(viewContext);
            symbolView.IsLinkedView = false;

            // create content of the Chart Sector
            var chartSimpleContainer = new ChartSimpleContainer();
            chartSimpleContainer.DataContext = symbolView;
            chartSimpleContainer.LinkedViewId = linkedViewId;

            // The description is a fixed string built now from the market, a resource separator
            // and the symbol description. Because the binding source is that string, it does not
            // follow later symbol changes.
            chartSimpleContainer.SetBinding(ItemAttachedProperties.DescriptionProperty,
                new Binding { Source = string.Concat(symbolView.Contract.Market.ToString(), Properties.Resources.String_ChartSector_Tooltip_InstrumentName, symbolView.Contract.Symbol.Description) });

            // add new sector to MainView
            ContentPane contentPane = DockingHelper.CreateContentPane(MainView.DockManager, chartSimpleContainer, title, OnChartSectorClosed, MainView.tab_OptionsMenuOpening, false, int.MaxValue);
            // The header binds by a path taken from a resource string onto symbolView, so the tab
            // title follows the view model. The pane was created at position int.MaxValue, whereas
            // CreateChartPaneFromView passes the caller's index.
            contentPane.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(Properties.Resources.String_ChartSector_Tooltip_HeaderTitle) { Source = symbolView });
            contentPane.Image = ResourceLookup.GetStatusImage(linkedViewId.HasValue);

            // This is undone in RemoveContentPaneListenerForChartSector when the pane closes.
            ViewManager2.SubscribeDirtyTracking(chartSimpleContainer);

            // add to portfolio and init content
            PortfolioViewModel.Instance.AddViewModelToOpenViews(symbolView);

            return contentPane;
        }

        // ------------------------------------------------------------
        internal ContentPane OpenChartPane(ViewContract viewContract, Guid viewId, bool keepViewModel)
        {
            try
            {
                // Looks for a pane already linked to viewId. If none is found, or its content is
                // not a ChartSimpleContainer, a fresh linked pane is built below.
                var oldPane = FindChartContainerForLinkedView(viewId);

                if (oldPane != null)
                {
                    var oldchart = oldPane.Content as ChartSimpleContainer;
                    if (oldchart != null)
                    {
                        var oldViewModel = (ChartViewModel2)oldchart.DataContext;
                        // The chart is rebuilt only when the symbol differs. For the same symbol,
                        // the existing pane is returned unchanged.
                        if (viewContract.Symbol.Id != oldViewModel.Symbol.Id)
                        {
                            var chart = DataMgr.Chart();

                            // The old chart's settings are copied first, then the symbol is
                            // switched while the old name and Choice are kept.
                            oldViewModel.ChartModelView.CopyTo(chart);
                            chart.Symbol = viewContract.Symbol.Symbol;
                            chart.Name = oldViewModel.ChartModelView.Name;
                            chart.Choice = oldViewModel.ChartModelView.Choice;
                            _ = chart.IsValid;
                            chart.RefreshOptions();

                            var chartModelView = new ChartViewModel(chart);
                            // With keepViewModel, the new view model is reattached in the same
                            // pane and swapped into the portfolio. Without it, a separate unlinked
                            // pane is created and returned, and the linked pane stays open.
                            if (keepViewModel)
                            {
                                var innerViewModel = new ChartViewModel2(new ViewContext(viewContract, ViewKind.Chart, chartModelView,
                                    oldViewModel.Duration, oldViewModel.Range, chart.LookForwardPeriods, oldViewModel.Template));
                                innerViewModel.IsLinkedView = true;

                                oldchart.ReattachChart(innerViewModel);
                                //pop the latest view to PortfolioViewModel
                                PortfolioViewModel.Instance.ReplaceOpenView(oldViewModel, innerViewModel);
                            }
                            else
                            {
                                ((Chart)chartModelView.View).Name = Properties.Resources.Factory_Html_Default_NewTemplate;
                                var viewContext = new ViewContext(viewContract, ViewKind.Chart, chartModelView,
                                    oldViewModel.Duration, oldViewModel.Range, chart.LookForwardPeriods, oldViewModel.Template);
                                oldPane = CreateChartPane(viewContext, ((Chart)chartModelView.View).Name, null);
                            }
                        }

                        // This is either the untouched linked pane, the same pane with a
                        // reattached model, or the newly created unlinked pane.
                        return oldPane;
                    }
                }

                var title = Properties.Resources.Factory_Html_Default_NewTemplate;

                // Duration and range fall back to GlobalDurationRange when the current chart
                // template has none. For example, a null template duration gives
                // GlobalDurationRange.Duration. Look-forward periods are taken as they are.
                var currentTimeDuration = CollectionHelper.GetCurrentTemplateDuration(ViewKind.Chart);
                var timeDuration = (currentTimeDuration != null) ? currentTimeDuration.Value : GlobalDurationRange.Duration;
                var currentTimeRange = CollectionHelper.GetCurrentTemplateRange(ViewKind.Chart);
                var timeRange = (currentTimeRange != null) ? currentTimeRange.Value : GlobalDurationRange.Range;
                var lookForwardPeriods = CollectionHelper.GetCurrentTemplateLookForwardPeriods(ViewKind.Chart);

                var newChart = DataMgr.Chart();

                newChart.Symbol = viewContract.Symbol.Symbol;
                //set window's title
                newChart.Name = title;
                newChart.Choice = false;

                // New linked charts always use the standard template, and their context records no
                // template.
                DataMgr.StandardTemplate.ApplyTemplateToView(newChart);

                var newChartModelView = new ChartViewModel(newChart);
                // Passing viewId links the pane, so a later call with the same id finds and reuses
                // it.
                var newViewContext = new ViewContext(viewContract, ViewKind.Chart, newChartModelView, timeDuration, timeRange, lookForwardPeriods, null);

                // create view
                return CreateChartPane(newViewContext, title, viewId);
            }
            catch (Exception e)
            {
                ErrorReport.HandleError(e);
                new MessageService().ShowError(string.Concat(Properties.Resources.String_Error_MessageBox_Generic_Title, e.GetBaseException().Message));
                return null;
            }
        }

        private static ContentPane FindChartContainerForLinkedView(Guid? guid)
        {
            // A null id never matches, so null is returned without searching.
            if (guid != null)
            {
                var mainView = Application.Current.MainWindow as MainView;
                if (mainView != null)
                {
                    // Active panes are searched in activation order, and the first container whose
                    // LinkedViewId equals the id wins.
                    var result = DockingHelper.GetActivePanes(mainView.DockManager, PaneNavigationOrder.ActivationOrder)
                        .FirstOrDefault(pane =>
                        {
                            // fetch data container
                            var container = pane.Content as ChartSimpleContainer;
                            if (container == null)
                            {
                                return false;
                            }

                            // have both 
                            if (container.LinkedViewId == null || guid == null)
                            {
                                return false;
                            }

                            // The ids are compared by value, not by reference.
                            return Guid.Equals((Guid)container.LinkedViewId, (Guid)guid);
                        });

                    return result;
                }
            }
            return null;
        }

        // ------------------------------------------------------------
        internal static ChartViewModel2 CreateChartViewModel(ViewContract viewContract, Template template)
        {
            return new ChartViewModel2(BuildChartViewContext(viewContract, template));
        }

        internal static ViewContext BuildChartViewContext(ViewContract viewContract, Template template)
        {
            // Unlike OpenChartPane, the duration, range and look-forward periods come from the
            // chart after the template is applied, and the template is kept in the context.
            var chart = DataMgr.Chart();

            chart.Symbol = viewContract.Symbol.Symbol;
            //set window's title
            chart.Name = Properties.Resources.Factory_Html_Default_NewTemplate;
            chart.Choice = false;

            template.ApplyTemplateToView(chart);

            var chartModelView = new ChartViewModel(chart);
            var viewContext = new ViewContext(viewContract, ViewKind.Chart, chartModelView,
                            chart.Duration, chart.Range, chart.LookForwardPeriods, template);
            return viewContext;
        }

        // ------------------------------------------------------------
        internal ContentPane CreateChartPaneFromView(ChartViewModel2 defaultActiveModelView, int viewPosition)
        {
            try
            {
                var symbolChartContainer = new ChartSimpleContainer();
                // The given view model is used as it is, and the pane title is its chart's name.
                symbolChartContainer.DataContext = defaultActiveModelView;

                symbolChartContainer.SetBinding(ItemAttachedProperties.DescriptionProperty,
                    new Binding { Source = string.Concat(defaultActiveModelView.Contract.Market.ToString(), Properties.Resources.String_ChartSector_Tooltip_InstrumentName, defaultActiveModelView.Contract.Symbol.Description) });

                // add new sector to MainView
                var title = ((Chart)defaultActiveModelView.ChartModel.View).Name;

                // The pane is inserted at the caller's viewPosition, and it always gets the
                // unlinked status image below.
                ContentPane contentPane = DockingHelper.CreateContentPane(MainView.DockManager, symbolChartContainer, title, OnChartSectorClosed, MainView.tab_OptionsMenuOpening, false, viewPosition);
                contentPane.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(Properties.Resources.String_ChartSector_Tooltip_HeaderTitle) { Source = defaultActiveModelView });
                contentPane.Image = ResourceLookup.GetStatusImage(false);

                ViewManager2.SubscribeDirtyTracking(symbolChartContainer);

                // add to portfolio and init content
                PortfolioViewModel.Instance.AddViewModelToOpenViews(defaultActiveModelView);

                return contentPane;
            }
            catch (Exception e)
            {
                ErrorReport.HandleError(e);
                new MessageService().ShowError(string.Concat(Properties.Resources.String_Error_MessageBox_Generic_Title, e.GetBaseException().Message));
                return null;
            }
        }

        // --------------------------------------------------------
        internal void ShowAboutBox()
        {
            var dlg = new AboutBoxView();
            // The main window becomes the dialog's owner before the helper shows it.
            dlg.Owner = Application.Current.MainWindow;
            NetworkControlDialogHelper.ShowAppDialog(dlg);
        }

        // --------------------------------------------------------
        private void OnChartSectorClosed(object sender, PaneClosedEventArgs e)
        {
            // While TiledLayoutManager.KeepViewModelOnClose is set, closing leaves the view
            // registered in the portfolio and keeps its listeners and model alive.
            if (TiledLayoutManager.KeepViewModelOnClose)
            {
                return;
            }

            //remove sector pane from data model PortfolioViewModel
            var pane = sender as ContentPane;
            // The portfolio entry is removed at once, so lists that follow the portfolio drop the
            // view immediately.
            RemoveChartSectorPaneFromPortfolioViewModel(pane);

            // Unhooking and disposal are queued at Background priority, so they run only after the
            // dispatcher has finished the current close handling and higher-priority work.
            pane.Dispatcher.BeginInvoke(new Action(() =>
            {
                RemoveContentPaneListenerForChartSector(pane);
            }), DispatcherPriority.Background);
        }

        // --------------------------------------------------------
        private void RemoveContentPaneListenerForChartSector(ContentPane contentPane)
        {
            // These detach the two handlers attached when the pane was created, so the pane no
            // longer refers back to this instance or the main view.
            contentPane.PaneClosed -= OnChartSectorClosed;
            contentPane.OptionsMenuOpening -= MainView.tab_OptionsMenuOpening;

            BindingOperations.ClearBinding(contentPane, HeaderedContentControl.HeaderProperty);

            //remove chart content
            var chartSimpleContainer = contentPane.Content as ContentControl;
            if (chartSimpleContainer != null)
            {
                // Only content with an IChartTab model is torn down. Dirty tracking is dropped and
                // the view is released and unregistered before Dispose, so those steps still see a
                // live model.
                var chartTab = chartSimpleContainer.GetModel<IChartTab>();
                if (chartTab != null)
                {
                    ViewManager2.UnsubscribeDirtyTracking(chartSimpleContainer);
                    MainView?.ReleaseView(chartTab);

                    var contentView = chartSimpleContainer as IContentView2;
                    if (contentView != null)
                    {
                        ChartRegistry.Instance.Unregister(contentView);
                    }

                    chartTab.Dispose();
                }
            }
        }

        /// <summary>
        /// This method just remove sector pane from data model PortfolioViewModel
        /// </summary>
        /// <param name="contentPane"></param>
        private void RemoveChartSectorPaneFromPortfolioViewModel(ContentPane contentPane)
        {
            // ContentControl covers ChartSimpleContainer and other pane content that exposes an
            // IChartTab model.
            var chartSimpleContainer = contentPane.Content as ContentControl;
            if (chartSimpleContainer != null)
            {
                var chartTab = chartSimpleContainer.GetModel<IChartTab>();
                if (chartTab != null)
                {
                    PortfolioViewModel.Instance?.RemoveViewModelFromOpenViews(chartTab);
                }
            }
        }

        // ------------------------------------------------------------

        internal void UpdateActiveViewModel(ContentPane pane)
        {
            // A null pane leaves all active-view state untouched.
            if (pane == null)
            {
                return;
            }

            var ui = (FrameworkElement)pane.Content;
            // Only these five content types change the active view. Activating any other pane
            // keeps the previous one.
            if (ui is IntelliScanGridView || ui is StartPageViewNew3 || ui is Views.GridView || ui is TileChartsContainer || ui is ChartSimpleContainer)
            {
                // The previous portfolio selection is kept to decide below whether the portfolio
                // became dirty.
                var old = PortfolioViewModel.Instance.ActiveViewModel;
                if (ui is StartPageViewNew3)
                {
                    // The start page has no view model, so it clears the active view.
                    MainViewModel.Instance.ActiveViewModel = null;
                }
                else if (ui is Views.GridView)
                {
                    MainViewModel.Instance.ActiveViewModel = ui.GetModel<GridViewModel>();
                }
                else if (ui is IntelliScanGridView)
                {
                    MainViewModel.Instance.ActiveViewModel = ui.GetModel<IntelliScanViewModel>();
                }
                else if (ui is TileChartsContainer)
                {
                    // For tiled charts, the active view is the selected tile's model, or null when
                    // there is none.
                    MainViewModel.Instance.ActiveViewModel = (ui.DataContext as TiledTabViewModel)?.Selected;
                }
                else if (ui is ChartSimpleContainer)
                {
                    MainViewModel.Instance.ActiveViewModel = ui.DataContext as ChartViewModel2;
                }

                // The portfolio follows the active view, and its open-views list selects it.
                PortfolioViewModel.Instance.TabItemSelected(MainViewModel.Instance.ActiveViewModel as IChartTab, false);

                // The portfolio is marked dirty only when its selection actually changed, so
                // reactivating the same pane does not dirty it.
                if (PortfolioViewModel.Instance.ActiveViewModel != old)
                {
                    PortfolioViewModel.MarkAsDirty();
                }

                // Null and IntelliScan give None, charts give Chart and grids give Grid. Any other
                // model type leaves the options tab as it was.
                if (MainViewModel.Instance.ActiveViewModel == null)
                {
                    SetupViewOptionsTab(OptionsTabKind.None);
                }
                else if (MainViewModel.Instance.ActiveViewModel is IntelliScanViewModel)
                {
                    SetupViewOptionsTab(OptionsTabKind.None);
                }
                else if (MainViewModel.Instance.ActiveViewModel is ChartViewModel2)
                {
                    SetupViewOptionsTab(OptionsTabKind.Chart);
                }
                else if (MainViewModel.Instance.ActiveViewModel is GridViewModel)
                {
                    SetupViewOptionsTab(OptionsTabKind.Grid);
                }
            }
        }

        // ------------------------------------------------------------

        internal static void UpdateTreeViewIndicators(TreeViewIndicator viewIndicatorUsed)
        {
            // The indicator is removed from every open view and every IntelliScan.
            foreach (var pane in PortfolioViewModel.Instance.OpenViews)
            {
                pane.RemoveIndicator(viewIndicatorUsed);
            }

            foreach (var scan in IntelliScanCollectionViewModel.Instance.IntelliScans)
            {
                scan.RemoveIndicator(viewIndicatorUsed);
            }
        }

        // ------------------------------------------------------------
        internal UserControl FindIntelliScanPane(IntelliScanViewModel viewmodel)
        {
            // IntelliScan panes are matched by DataContext reference, searching in activation
            // order.
            var controls = MainView.Tabs.DockManager.GetPanes(PaneNavigationOrder.ActivationOrder).Select(pane => pane.Content);
            return controls.OfType<IntelliScanGridView>().FirstOrDefault(control => control.DataContext == viewmodel);
        }

        // ------------------------------------------------------------
        internal UserControl FindGridViewPane(IChartTab chartTab)
        {
            // Only grid view models can match. A grid view holds its model inside an
            // ObjectDataProvider used as DataContext, so the provider's Data is compared.
            var viewmodel = chartTab as GridViewModel;
            if (viewmodel != null)
            {
                var results = MainView.DockManager.GetPanes(PaneNavigationOrder.ActivationOrder).Select(pane => pane.Content)
                    .OfType<Views.GridView>().FirstOrDefault(control =>
                    {
                        var dataSource = control.DataContext as ObjectDataProvider;
                        if (dataSource != null)
                        {
                            return dataSource.Data == viewmodel;
                        }
                        return false;
                    });
                return results;
            }

            return null;
        }

        // ------------------------------------------------------------
        internal void RefreshMainView()
        {
            // Failures are reported but not rethrown, so a refresh error does not stop the caller.
            try
            {
                Log.Diagnostics(ResourceStrings.Lookup(7217));
                MainView.ShowDockPanels();
            }
            catch (Exception e)
            {
                ErrorReport.HandleError(e);
            }
        }

        /// <summary>
        /// Get Favorite Chart settings
        /// </summary>
        public ObservableCollection<MenuItemDescriptor> ChartFavoriteCustomViews => favoritesMenuDescriptorsChart;

        /// <summary>
        /// Get Favorite Grid settings
        /// </summary>
        public ObservableCollection<MenuItemDescriptor> GridFavoriteCustomViews => favoritesMenuDescriptorsGrid;

        /// <summary>
        /// Get Favorite IScan settings
        /// </summary>
        public ObservableCollection<MenuItemDescriptor> IScanFavoriteCustomViews => favoritesMenuDescriptorsIScan;

        /// <summary>
        /// The brush that marks a favourite custom view in the menus: the application's resource of
        /// this name.
        /// </summary>
        public System.Windows.Media.Brush FavoriteCustomViewDecoration => Application.Current?.TryFindResource(nameof(FavoriteCustomViewDecoration)) as System.Windows.Media.Brush;

        /// <summary>
        /// Raised when Startup has run, so that the views fill their lists.
        /// </summary>
        public static event EventHandler InitialiseCompleted;

        /// <summary>
        /// Run by the start once the main window exists: the custom views and favourites load, then
        /// the views are told.
        /// </summary>
        public static void Startup()
        {
            // The custom views and favourites are reloaded before the event fires, so handlers see
            // the loaded lists.
            ViewManager.Reload();
            InitialiseCompleted?.Invoke(Instance, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the main window's current layout as the one the next start applies.
        /// </summary>
        public void SaveAsAutoLayout()
        {
            // A missing main view or an empty layout leaves the stored layout setting unchanged.
            var layout = MainView?.GetLayout(ViewLayoutKind.Application);
            if (!string.IsNullOrEmpty(layout))
            {
                Properties.Settings.Default.ApplicationLayout = layout;
            }
        }

        /// <summary>
        /// whenever license server reissue token, check license expiration
        /// </summary>
        private void DataServiceClient_LicenseReissued(object sender, DataServiceClient.LicenseReissuedEventArgs e)
        {
            // Both values are in UTC. A SignDate earlier than now, such as a sign date of
            // yesterday, triggers a renewal.
            var serverTime = DateTime.UtcNow;
            var expiration = e.SignDate.ToUniversalTime();

            if (expiration < serverTime)
            {
                // The log line is written only when no renewal is already running.
                if (!_hasRaisedLicenseRenewCheck)
                {
                    Log.Diagnostics($"check license expiration date {expiration}, {serverTime}");
                }

                RenewLicense();
            }
        }
        /// <summary>
        /// check to see if upgrade is available
        /// </summary>
        public void ShowPopupIfUpgradeIsAvailable()
        {
            // The version check runs off the UI thread, so the caller returns at once. Only the
            // popup is sent back to the UI at ApplicationIdle, and the log is flushed even if the
            // check throws.
            var t = Task.Run(() =>
            {
                Log.Diagnostics("Check to see if new version is available");
                try
                {
                    if (UpgradeNotificationViewModel.Instance.DetermineIfNewVersionIsAvailable())
                    {
                        UpdateNotice.Instance.SetUpdateNotice(UpgradeNotificationViewModel.Instance.LocalUpdateMessage, UpgradeNotificationViewModel.Instance.ServerUpdateMessage, UpgradeNotificationViewModel.Instance.ForceUpdate);
                        DispatcherHelper.InvokeOnUi(() => MainView?.ShowUpgradePopup(), DispatcherPriority.ApplicationIdle);
                    }
                }
                finally
                {
                    Log.Flush();
                }
            });
        }

        /// <summary>
        /// Show activation popup when the user can't renew the license
        /// </summary>
        public void ShowActivationPopup()
        {
            // Task.Run here only passes the popup call back to the UI thread at ApplicationIdle.
            var t = Task.Run(() =>
            {
                DispatcherHelper.InvokeOnUi(() => MainView?.ShowActivationPopup(), DispatcherPriority.ApplicationIdle);
            });
        }

        public bool CanShowLicenseRenewPopup
        {
            get => _canShowLicenseRenewPopup;
            set => _canShowLicenseRenewPopup = value;
        }

        /// <summary>
        /// check to see if there is a new token for the license
        /// </summary>
        public void RenewLicense()
        {
            // The flag blocks re-entry only during a call. It is reset in finally, so a later,
            // separate call runs again.
            if (_hasRaisedLicenseRenewCheck)
            {
                return;
            }

            _hasRaisedLicenseRenewCheck = true;
            try
            {
                // When allowed, only the notification popup is scheduled. Otherwise a license is
                // requested and the activation popup follows.
                if (CanShowLicenseRenewPopup)
                {
                    var t = Task.Run(() =>
                    {
                        DispatcherHelper.InvokeOnUi(() => MainView.ShowNotificationPopup(), DispatcherPriority.ApplicationIdle);
                    });
                    return;
                }

                RegistrationPeriodGuard.RequestLicense(false);
                ShowActivationPopup();
            }
            finally
            {
                _hasRaisedLicenseRenewCheck = false;
            }
        }

        /// <summary>
        /// newly is passed to the window. When it is false, the main window closes if the dialog
        /// returned true or the update is forced.
        /// </summary>
        internal void ShowWaitDialog(bool newly)
        {
            var success = false;
            try
            {
                var upgradeWindow = new UpgradeWindow(newly);
                upgradeWindow.Owner = MainView;
                var result = upgradeWindow.ShowDialog();
                // The close check sits in finally, so it also runs when the dialog throws; success
                // then stays false.
                success = (bool)result;
            }
            finally
            {
                if (!newly)
                {
                    if (success || UpdateNotice.Instance.ForceUpdate)
                    {
                        MainView?.Close();
                    }
                }
            }
        }

        #region HANDLE IS SPECIFIC CODES
        internal void RefreshActiveViewState()
        {
            // The pane matching the active view model's kind is activated: the right pane for
            // IntelliScan, and the active document for charts and grids.
            var activeView = MainViewModel.Instance?.ActiveViewModel;
            if (activeView is IntelliScanViewModel)
            {
                var isWindow = MainView?.RightContentPane;
                if (isWindow != null)
                {
                    isWindow.Activate();
                    return;
                }
            }

            if (MainViewModel.Instance?.ActiveViewModel is ChartViewModel2)
            {
                var chartsWindow = MainView?.documentHost?.ActiveDocument;
                if (chartsWindow != null)
                {
                    chartsWindow.Activate();
                    return;
                }
            }

            if (MainViewModel.Instance?.ActiveViewModel is GridViewModel)
            {
                var gridsWindow = MainView?.documentHost?.ActiveDocument;
                if (gridsWindow != null)
                {
                    gridsWindow.Activate();
                }
            }
        }
        #endregion HANDLE IS SPECIFIC CODES
        #region SEARCH ACTION
        internal void SearchWebForSymbol(ViewSymbol viewSymbol, string template)
        {
            // The market is looked up by id, and its exchange may be missing, which is why the
            // name is passed with ?. below.
            var market = DataMgr.Instance.Market(viewSymbol.Market.MarketId);
            var exchange = DataMgr.Instance.Exchange(market.ExchangeId);

            // An empty template falls back to the application's WebSearchTemplate.
            var searchTerm = ApplicationContext.ComposeWebSearchTerm(String.IsNullOrEmpty(template) ? ApplicationContext.Instance.WebSearchTemplate : template, market.ExchangeSymbol,
                    viewSymbol.Name,
                    exchange?.Name,
                    market.MarketName);
            OpenInBrowser(searchTerm);
        }

        internal void SearchWebForMarket(Models.ViewMarket viewMarket, string template)
        {
            var dataMgr = DataMgr.Instance;

            // Without a complex market, -1 is used as the exchange id. Both exchange and market
            // may be null and are passed with ?.
            var exchange = dataMgr.Exchange(viewMarket.ComplexMarket?.ExchangeId ?? -1);
            var market = DataMgr.Instance.Market(viewMarket.MarketId);

            var searchTerm = ApplicationContext.ComposeWebSearchTerm(String.IsNullOrEmpty(template) ? ApplicationContext.Instance.WebSearchTemplate : template, viewMarket.ExchangeSymbol,
                    viewMarket.Name,
                    exchange?.Name,
                    market?.MarketName);
            OpenInBrowser(searchTerm);
        }

        internal void OpenInBrowser(String searchTerm)
        {
            Log.Diagnostics($"...Launching external search service. \"{searchTerm}\"");
            try
            {
                // An empty browser string still lets http or https terms go to the shell. Any
                // other term is then dropped.
                var browser = SearchBrowserUrl;
                if (browser != null)
                {
                    // Only absolute http or https URIs are opened straight through the shell. Any
                    // other search term is passed as an argument to the browser executable, when
                    // one was found.
                    if (Uri.TryCreate(searchTerm, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        // The ResourceStrings.Lookup(7308) prefix is added unless the lower-cased
                        // term already starts with ResourceStrings.Lookup(7299).
                        var url = searchTerm.ToLower().StartsWith(ResourceStrings.Lookup(7299)) ? searchTerm : string.Concat(ResourceStrings.Lookup(7308), searchTerm);
                        LaunchBrowserProcessOnly(browser, url);
                    }
                    else if (!string.IsNullOrEmpty(browser))
                    {
                        LaunchBrowserProcessAndArgument(browser, searchTerm);
                    }
                }
            }
            catch (Exception e)
            {
                // Reported as a non-critical error, so a failed search does not interrupt the
                // user's work.
                ErrorReport.HandleError(e, ErrorReportType.NonCriticalError,
                    $"Having problem lauching web search from {searchTerm}, check your provided registry info", false);
            }
        }


        private void LaunchBrowserProcessOnly(string processName, string url)
        {
            try
            {
                Log.Diagnostics(string.Concat("Launching ", url));
                // Starting a URL lets the shell pick the handler. If that fails, the error is
                // reported and the same URL is sent to the registry browser instead, when one was
                // found.
                Process.Start(url.ToString());
            }
            catch (Exception e)
            {
                ErrorReport.HandleError(e);
                if (!string.IsNullOrEmpty(processName))
                    LaunchBrowserProcessAndArgument(processName, url);
            }
        }

        private void LaunchBrowserProcessAndArgument(string processName, string arguments)
        {
            Log.Diagnostics(string.Concat(new[] { "Launching ", processName, " ", arguments, "\"" }));
            // Quotes are escaped so the term stays a single argument between the
            // ResourceStrings.Lookup(7399) prefix and the closing quote. For example, a"b becomes
            // a\"b.
            var safeArguments = arguments.Replace("\"", "\\\"");
            Process.Start(processName, string.Concat(ResourceStrings.Lookup(7399), safeArguments, "\""));
        }

        private String SearchBrowserUrl
        {
            get
            {
                // A per-user value named by ResourceStrings.Lookup(7571) gives a class name. That
                // class's shell\open\command default value under ClassesRoot gives the command
                // line.
                const string regPath = @"SOFTWARE\Microsoft\Windows\ShellNoRoam\MUICache";
                var defaultBrowser = @"iexplore.exe";
                var browserPath = "";
                var key = Registry.CurrentUser.OpenSubKey(regPath);
                try
                {
                    var className = key?.GetValue(ResourceStrings.Lookup(7571)) as string;
                    if (className != null)
                    {
                        using (var commandKey = Registry.ClassesRoot.OpenSubKey(string.Concat(className, @"\shell\open\command")))
                        {
                            if (commandKey != null)
                            {
                                // The command line is lower-cased and its quotes removed. If it
                                // does not end with defaultBrowser, it is cut just after the first
                                // occurrence; for example, c:\dir\ followed by defaultBrowser and
                                // -flag keeps only the part before -flag.
                                browserPath = commandKey.GetValue(null).ToString().ToLower().Replace("\"", "");
                                if (!browserPath.EndsWith(defaultBrowser))
                                {
                                    browserPath = browserPath.Substring(0, browserPath.IndexOf(defaultBrowser, StringComparison.Ordinal) + defaultBrowser.Length);
                                }
                            }
                        }
                    }
                    // if browserPath does not contains defaultBrowser, return empty
                    return !browserPath.EndsWith(defaultBrowser) ? "" : browserPath;
                }
                finally
                {
                    // Only the outer key is closed here; the command key is disposed by its using
                    // block.
                    key?.Close();
                }
            }
        }

        #endregion
    }
}
