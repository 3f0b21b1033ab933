/*
 * Builds and manages a tiled grid of chart views for a TiledTabViewModel, one view per chart view
 * model, with one chart selected at a time and one able to be maximized. The first time the
 * control becomes visible, it sizes chartGrid from the tab's rows and columns, creates and binds a
 * view per cell, waits for the charts to initialize and then selects the tab's selected chart.
 * Mouse clicks and ShowSelectedChart keep selectedView, the tab's Selected and the toolbar in
 * step, and the registered commands act on that selection. A chart lives either in chartGrid or,
 * while maximized, in chartHost, and every move between them checks chartHost's visibility.
 * Visibility changes also add or drop the theme and marker subscriptions.
 */
namespace ModelView.Features.TiledCharts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;

    using ModelView.Features.ChartSimple;
    using ModelView.Models;
    using ModelView.Views;
    using ModelView.Views.Helpers;
    using Utility;
    using Utility.Helpers;
    using Utility.Logging;
    using Utility.Messaging;
    using Utility.Wpf.Helpers;
    using Themes;
    using ModelView.ViewModels;
    using ModelView.Commands;
    using DataModel;
    using ModelView.Services;
    using MarketView;

    public partial class TileChartsContainer : UserControl, IChartReplacer, IContentView2
    {
        #region Fields

        /// <summary>
        /// Set when loading starts, so the visibility handler builds the grid only once.
        /// ExtractChartForReplacement also checks it, and ReloadAsync rebuilds regardless of it.
        /// </summary>
        private bool chartsLoaded;
        /// <summary>
        /// The chart view chosen by a click, by the initial load or by ShowSelectedChart. The load,
        /// save and web search command handlers act on it and do nothing while it is null.
        /// </summary>
        private ChartSimpleView selectedView;
        /// <summary>
        /// Built on the first visible change and then kept, so later changes to the tabs' display
        /// names do not alter it.
        /// </summary>
        private string viewName;

        #endregion

        public TileChartsContainer()
        {
            this.InitializeComponent();

            // Charts are not built here; loading waits for the first time IsVisibleChanged reports
            // the control as visible.
            this.RegisterCommands();
            this.IsVisibleChanged += this.HandleIsVisibleChanged;
        }

        #region Properties

        /// <summary>
        /// Null when DataContext is not a TiledTabViewModel, which is why callers use
        /// null-conditional access.
        /// </summary>
        private TiledTabViewModel ViewModel => DataContext as TiledTabViewModel;

        private ChartViewModel2 SelectedViewModel => ViewModel?.Selected;

        #endregion

        #region Methods

        private void RegisterCommands()
        {
            // ZoomIn passes Off and ZoomOut passes On to ChangeBarRange. Each zoom command is
            // enabled only while the selected chart has a non-empty tooltip for that direction.
            CommandBindings.AddRange(new[]
            {
                new CommandBinding(
                    ViewCommands.ZoomIn,
                    (s, e) => SelectedViewModel?.ChangeBarRange(ChartViewModel2.ToggleState.Off),
                    (s, e) => e.CanExecute = !string.IsNullOrEmpty(SelectedViewModel?.ZoomInTooltip)),
                new CommandBinding(
                    ViewCommands.ZoomOut,
                    (s, e) => SelectedViewModel?.ChangeBarRange(ChartViewModel2.ToggleState.On),
                    (s, e) => e.CanExecute = !string.IsNullOrEmpty(SelectedViewModel?.ZoomOutTooltip)),
                new CommandBinding(
                    ViewCommands.SelectTrend,
                    (s, e) => SelectedViewModel?.ApplyIndicatorSearch(e.Parameter as string)),
                new CommandBinding(
                    ViewCommands.SelectCustomView,
                    async (s, e) => { await LoadCustomView(e.Parameter as TemplateBase); },
                    (s, e) => e.CanExecute = GetSelectCustomViewCommandAvailability(e)),
                new CommandBinding(ViewCommands.LoadCustomView, LoadCustomViewExecuted),
                new CommandBinding(ViewCommands.SaveCustomView, SaveCustomViewExecuted),
                new CommandBinding(MarketViewCommands.WebSearchCommand, WebSearchCommandExecuted),
            });
        }

        /// <summary>
        /// A tiled template replaces the selected chart's layout. A plain template goes through the
        /// layout manager when the tab is templated and is otherwise applied to the chart directly.
        /// Nothing happens when no chart is selected or the parameter is neither template type. The
        /// wait cursor stays up across the await.
        /// </summary>
        private async Task LoadCustomView(TemplateBase destTemplaet)
        {
            var selected = this.SelectedViewModel;
            if (selected == null)
            {
                return;
            }

            using (new WaitCursor())
            {
                if (destTemplaet is TiledTemplate tiledTemplate)
                {
                    TiledLayoutManager.ReplaceWithTiledTemplate(selected, tiledTemplate);
                    return;
                }
                else if (destTemplaet is Template template)
                {
                    // ViewModel is not null here, because selected was read through it.
                    if (this.ViewModel.IsTemplated)
                    {
                        TiledLayoutManager.ApplyTemplateToChart(selected, template);
                        return;
                    }

                    await selected.ApplyTemplateAsync2(template);
                }
            }
        }

        #region Icurrent view

        /// <summary>
        /// Returns false without touching anything while any chart in the grid is still loading.
        /// Otherwise it unbinds each grid chart from its page and returns true.
        /// </summary>
        public bool DeleteContent()
        {
            var chartSimpleViews = this.chartGrid.Children.OfType<ChartSimpleView>();
            if (chartSimpleViews.IsAny(v => (v.DataContext as ChartViewModel2).Loading))
            {
                return false;
            }

            foreach (var view in chartSimpleViews)
            {
                view.UnbindPage();
            }
            return true;
        }

        /// <summary>
        /// Null until the control has first become visible.
        /// </summary>
        public string GetViewName() => this.viewName;

        #endregion

        private void LoadCustomViewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var view = this.selectedView;
            if (view == null)
            {
                return;
            }

            // The update is started without awaiting, so the command returns before the dashboard
            // refresh completes.
            var unused = view.UpdateDashboardAsync();
        }

        private void SaveCustomViewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var view = this.selectedView;
            if (view == null)
            {
                return;
            }

            var unused = view.RefreshAsync();
        }

        private void WebSearchCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var view = this.selectedView;
            if (view == null)
            {
                return;
            }

            view.SetSymbolText(e.Parameter);
        }

        /// <summary>
        /// Returns false when there is no tab view model or no selected chart. Any parameter other
        /// than a TiledTemplate is allowed. A tiled template is allowed only when
        /// UnanimousOrDefault over the symbols of every view in the tab yields a non-null symbol.
        /// </summary>
        private bool GetSelectCustomViewCommandAvailability(CanExecuteRoutedEventArgs args)
        {
            var tiledViewModel = this.ViewModel;
            var viewModel = this.SelectedViewModel;
            if (tiledViewModel == null || viewModel == null)
            {
                return false;
            }

            if (!(args.Parameter is TiledTemplate))
                return true;

            var lastSymbol = tiledViewModel.Views
                .Select(v => v.Symbol.Symbol)
                .UnanimousOrDefault();
            return lastSymbol != null;
        }

        /// <summary>
        /// Only chartGrid is searched, so the method returns unchanged when no grid view is bound
        /// to chartViewModel. If one chart is maximized, the shown chart goes back to the grid and
        /// the requested one takes its place in chartHost, so the maximized slot follows the
        /// selection.
        /// </summary>
        internal void ShowSelectedChart(ChartViewModel2 chartViewModel)
        {
            var tiledViewModel = (TiledTabViewModel)DataContext;
            var view = this.chartGrid.Children.OfType<ChartSimpleView>()
                .FirstOrDefault(v => v.DataContext == chartViewModel);
            if (view == null)
            {
                return;
            }

            if (this.chartHost.Visibility == Visibility.Visible &&
                this.chartHost.Children.Count == 1)
            {
                var shownView = (ChartSimpleView)this.chartHost.Children[0];
                this.chartGrid.Children.Remove(view);
                this.chartHost.Children.Remove(shownView);
                this.chartGrid.Children.Add(shownView);
                this.chartHost.Children.Add(view);
            }

            this.selectedView = view;
            tiledViewModel.Selected = chartViewModel;
            this.toolbarControl.ViewModel = chartViewModel;
        }

        private async Task DoTileChartsContainerLoad(TiledTabViewModel viewModel)
        {
            // Set before the first await, so a visibility change during loading cannot start a
            // second load.
            this.chartsLoaded = true;
            try
            {
                // Lets the dispatcher process pending work before the grid is built.
                await Dispatcher.Yield();

                this.chartGrid.Rows = viewModel.Rows;
                this.chartGrid.Columns = viewModel.Cols;

                var allViews = viewModel.Views.OfType<ChartViewModel2>().ToList();
                var chartsAddedInUniformGrid = new List<Task>();

                for (int r = 0; r < viewModel.Rows; ++r)
                {
                    for (int c = 0; c < viewModel.Cols; ++c)
                    {
                        // Views are taken in row-major order. For example, with Rows=2 and Cols=3,
                        // cell r=1, c=2 gives index 1*3+2=5, the sixth view. Cells beyond the
                        // number of views are logged and left empty.
                        var index = r * viewModel.Cols + c;
                        var chartViewModel = allViews.ElementAtOrDefault(index);
                        if (chartViewModel == null)
                        {
                            Log.Diagnostics($"Failed to load tvm with index {r}:{c} view panel");
                            continue;
                        }

                        var chartSimpleView = new ChartSimpleView();
                        Grid.SetRow(chartSimpleView, r);
                        Grid.SetColumn(chartSimpleView, c);
                        this.chartGrid.Children.Add(chartSimpleView);
                        chartSimpleView.BindPage(chartViewModel);
                        // Charts that are already loading are not initialized again. The other
                        // initializations run concurrently and are awaited together after the
                        // loops.
                        if (!chartViewModel.Loading)
                        {
                            chartsAddedInUniformGrid.Add(chartViewModel.InitializeAsync());
                        }

                        // When the tab has no selection, the first chart placed becomes the
                        // selected chart.
                        if (viewModel.Selected == null)
                        {
                            viewModel.Selected = chartViewModel;
                        }
                        this.toolbarControl.ViewModel = viewModel.Selected;

                        // Yields after each chart so the dispatcher can handle other work between
                        // charts.
                        await Dispatcher.Yield();
                    }
                }

                await Task.WhenAll(chartsAddedInUniformGrid);

                var selectedChart = this.chartGrid.Children.OfType<ChartSimpleView>()
                    .FirstOrDefault(v => v.DataContext == viewModel.Selected);
                // Reuses the click-selection path to set selectedView and notify the portfolio. If
                // no grid view matches, the chart is null and that path does nothing.
                this.HandlePreviewMouseDown(selectedChart);
            }
            catch (Shared.UnknownFormulaException ex)
            {
                // An unknown formula is logged and its message shown to the user. Any other
                // failure is reported as a non-critical error, and chartsLoaded stays true in both
                // cases.
                Log.Error(ex, "Unknown formula while loading tiled charts");
                new MessageService().ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, "Failed to load tiled charts", false);
            }
        }

        /// <summary>
        /// Drops every messenger subscription and chart registry entry held for this control. It
        /// runs on each hide, and the visible branch registers the two messages again.
        /// </summary>
        public void Release()
        {
            Messenger.Default.Unregister(this);
            ChartRegistry.Instance.UnRegisterAll(this);
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // No registration or loading happens while the application is shutting down.
            if (ApplicationContext.IsShuttingDown)
            {
                return;
            }

            var visible = (bool)e.NewValue;

            var viewModel = DataContext as TiledTabViewModel;
            viewModel?.PropagateStale(visible);

            if (visible)
            {
                Messenger.Default.Register<MarkerKindChangedMessage>(this, this.HandleMarkerKindChanged);
                Messenger.Default.Register<ThemeChangedMessage>(this, this.HandleThemeChanged);
                // Each view's tab display name is joined with " / ". For example, views named A
                // and B give "TCC (A / B)", and with no tab view model the name is "TCC (TCC)".
                var views = viewModel?.Views
                                .Select(view => view.TabDisplayName) ??
                            Enumerable.Repeat("TCC", 1);

                if (this.viewName == null)
                {
                    this.viewName = string.Format("TCC ({0})", string.Join(" / ", views));
                }
            }
            else
            {
                this.Release();
            }

            // When DataContext is not a TiledTabViewModel, a null view model is passed. The load
            // then fails when it reads Rows, and the general handler reports the error.
            if (visible && !this.chartsLoaded)
            {
                // Not awaited; the load handles its own exceptions.
                var unused = this.DoTileChartsContainerLoad(viewModel);
            }
        }

        private void HandleThemeChanged(ThemeChangedMessage message)
        {
            foreach (var view in this.chartGrid.Children.OfType<ChartSimpleView>())
            {
                view.UpdateTheme();
            }
        }

        private void HandleMarkerKindChanged(MarkerKindChangedMessage message)
        {
            foreach (var view in this.chartGrid.Children.OfType<ChartSimpleView>())
            {
                view.UpdateRegionsAndCrosshair();
            }
        }

        /// <summary>
        /// A double click on a chart's plot area toggles maximizing. Clicks inside a series, and
        /// clicks outside any chart, are ignored.
        /// </summary>
        private void HandlePreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as FrameworkElement;

            if (source != null)
            {
                var hitTestSeries = source.FindParent<Infragistics.Controls.Charts.Series>();
                if (hitTestSeries != null)
                    return;

                var hitTestChart = source.FindParent<Infragistics.Controls.Charts.XamDataChart>();
                if (hitTestChart == null)
                    return;

                var hitTestView = hitTestChart.FindParent<ChartSimpleView>();
                this.ToggleMaximizedChart(hitTestView);
            }
        }

        /// <summary>
        /// When chartHost is collapsed, the view moves from the grid into chartHost and the host is
        /// shown. Otherwise the view is appended back to the grid and the host collapses.
        /// </summary>
        private void ToggleMaximizedChart(ChartSimpleView chartView)
        {
            if (this.chartHost.Visibility == Visibility.Collapsed)
            {
                this.chartGrid.Children.Remove(chartView);
                this.chartHost.Children.Add(chartView);
                this.chartHost.Visibility = Visibility.Visible;
                return;
            }

            this.chartHost.Children.Remove(chartView);
            this.chartGrid.Children.Add(chartView);
            this.chartHost.Visibility = Visibility.Collapsed;
        }

        private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var src = e.OriginalSource as FrameworkElement;
            if (src != null)
            {
                var view = src.FindParent<ChartSimpleView>();
                this.HandlePreviewMouseDown(view);
            }
        }

        /// <summary>
        /// Makes the clicked chart the selection for the container, the tab view model and the
        /// toolbar, and notifies PortfolioViewModel with false. A null view, or a DataContext of
        /// another type, changes nothing.
        /// </summary>
        private void HandlePreviewMouseDown(ChartSimpleView chartView)
        {
            if (chartView != null)
            {
                if (chartView.DataContext is ChartViewModel2 viewModel &&
                    this.DataContext is TiledTabViewModel tvm)
                {
                    this.selectedView = chartView;
                    tvm.Selected = viewModel;
                    this.toolbarControl.ViewModel = viewModel;
                    PortfolioViewModel.Instance.TabItemSelected(viewModel, false);
                }
            }
        }

        /// <summary>
        /// Ignores chartsLoaded, so each call clears chartGrid and rebuilds it from the current
        /// view model.
        /// </summary>
        internal async Task ReloadAsync()
        {
            var viewModel = DataContext as TiledTabViewModel;
            this.chartGrid.Children.Clear();
            await this.DoTileChartsContainerLoad(viewModel);
        }

        #endregion

        /// <summary>
        /// Takes the view bound to viewModel out of whichever panel is active: chartGrid when
        /// nothing is maximized, chartHost otherwise. Returns null before loading has started or
        /// when no view matches.
        /// </summary>
        public ChartSimpleView ExtractChartForReplacement(object viewModel)
        {
            ChartSimpleView view = null;
            if (this.chartsLoaded)
            {
                if (this.chartHost.Visibility == Visibility.Collapsed)
                {
                    view = this.chartGrid.Children.OfType<ChartSimpleView>().FirstOrDefault(v => v.DataContext == viewModel);
                    this.chartGrid.Children.Remove(view);
                }
                else
                {
                    view = this.chartHost.Children.OfType<ChartSimpleView>().FirstOrDefault(v => v.DataContext == viewModel);
                    this.chartHost.Children.Remove(view);
                }
            }

            return view;
        }

        /// <summary>
        /// In grid mode the index sets the view's position. In maximized mode the view is simply
        /// added to chartHost.
        /// </summary>
        public void PlaceReplacementChart(ChartSimpleView view, int? index)
        {
            if (this.chartHost.Visibility == Visibility.Collapsed)
            {
                this.PlaceReplacement(this.chartGrid, view, index);
            }
            else
            {
                this.chartHost.Children.Add(view);
            }
        }

        /// <summary>
        /// Inserts only when 0 &lt;= index &lt; Count and appends otherwise. For example, with 4
        /// children, index 2 inserts at position 2, while index 4, -1 or null all append.
        /// </summary>
        private void PlaceReplacement(Panel placeHolder, ChartSimpleView view, int? index)
        {
            if (index.HasValue)
            {
                if (0 <= index.Value)
                {
                    if (index.Value < placeHolder.Children.Count)
                    {
                        placeHolder.Children.Insert(index.Value, view);
                        return;
                    }
                }
            }

            placeHolder.Children.Add(view);
        }
    }
}
