/*
 * Decides which docking-manager drags are allowed and handles the main window's pane commands.
 * PaneDragOver checks the drag action and the first dragged pane's content, and rejects a drop by
 * marking it invalid with a No cursor. The other drag handlers refresh region charts in dragged
 * simple-chart panes, cancel tab drags without multiple monitors, and fix floating windows to a
 * normal size. The command handlers turn a grid into a new chart pane, open views from a
 * ViewContext, check tile layouts, and clean up a tab's view and view model when it closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataModel;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Dragging;
using Infragistics.Windows.DockManager.Events;
using MarketView;
using ModelView.Commands;
using ModelView.Features.ChartSimple;
using ModelView.Features.TiledCharts;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Helpers;
using Utility.Helpers;
using Data = ModelView.Main.Data;


namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window, ISupportLayouts
    {
        #region Event handlers

        /// <summary>
        /// Starts from allowing the drop and only inspects e.Panes[0], so in a multi-pane drag the
        /// first pane's content decides for all of them; action types not listed leave forbid
        /// false.
        /// </summary>
        private void dockManager_PaneDragOver(object sender, PaneDragOverEventArgs e)
        {
            var action = e.DragAction;
            var forbid = false;
            if (action is NewTabGroupAction)
            {
                // For a new tab group, IntelliScan grids are rejected unless an
                // IntelliScanViewModel is active, simple charts and grids are rejected while one
                // is active, and tile containers are always rejected.
                forbid = e.Panes[0].Content switch
                {
                    IntelliScanGridView _ => !(MainViewModel.Instance.ActiveViewModel is IntelliScanViewModel),
                    TileChartsContainer _ => true,
                    ChartSimpleContainer _ or GridView _ => (MainViewModel.Instance.ActiveViewModel is
                        IntelliScanViewModel),
                    _ => forbid
                };
            }
            else if (action is FloatPaneAction &&
                     e.Panes[0].Content is FloatingPaneContent)
                forbid = true;
            else if (action is NewRootPaneAction)
                forbid = true;
            else if (action is MoveWindowAction)
                forbid = false;
            else if (action is AddToGroupAction addToGroup)
            {
                // This result survives only for content that no switch arm matches, because the
                // switch below reassigns forbid and its default arm returns the current value.
                if (addToGroup.Group.In(LeftSplitPane, RightSplitPane, BottomSplitPane, TopSplitPane))
                    forbid = true;
                // Known content types are checked against the target group with a predicate taken
                // from the resource strings, one for IntelliScan grids and another for simple
                // charts and grids.
                forbid = e.Panes[0].Content switch
                {
                    IntelliScanGridView _ => PanePredicateEvaluator.Evaluate(addToGroup.Group,
                        ResourceStrings.Lookup(185865)),
                    ChartSimpleContainer _ or GridView _ => PanePredicateEvaluator.Evaluate(addToGroup.Group,
                        ResourceStrings.Lookup(185926)),
                    TileChartsContainer _ => true,
                    _ => forbid
                };
            }
            else if (action is NewSplitPaneAction newSplit)
            {
                // Splitting the left, center or right content pane is refused whatever is dragged;
                // other panes go through the same content checks as group drops.
                if (newSplit.Pane.In(LeftContentPane, CenterContentPane, RightContentPane))
                    forbid = true;
                else
                    forbid = e.Panes[0].Content switch
                    {
                        IntelliScanGridView _ => PanePredicateEvaluator.Evaluate(newSplit.Pane,
                            ResourceStrings.Lookup(185865)),
                        ChartSimpleContainer _ or GridView _ => PanePredicateEvaluator.Evaluate(newSplit.Pane,
                            ResourceStrings.Lookup(185926)),
                        TileChartsContainer _ => true,
                        _ => forbid
                    };
            }

            // Only a rejection is written back, so an allowed drag keeps the validity and cursor
            // the dock manager already chose.
            if (forbid)
            {
                e.IsValidDragAction = false;
                e.InvalidDragActionCursor = Cursors.No;
            }
        }

        private void dockManager_PaneDragEnded(object sender, PaneDragEndedEventArgs e)
        {
            var panes = e.Panes;
            // Only dragged panes whose content is a ChartSimpleContainer are visited; a container
            // holding anything other than a ChartSimpleView is skipped by the null-conditional
            // call.
            var chartPanes = panes.Select(p => p.Content).OfType<ChartSimpleContainer>();
            foreach (var pane in chartPanes)
            {
                var simpleView = pane.Content as ChartSimpleView;
                simpleView?.RefreshRegionCharts();
            }
        }

        private void dockManager_PaneDragStarting(object sender, PaneDragStartingEventArgs e)
        {
            // The exact type comparison means a subclass of PaneTabItem as the drag source is not
            // cancelled.
            if (typeof(PaneTabItem) == e.DragSource.GetType() && !ApplicationContext.Instance.MultipleMonitors)
                e.Cancel = true;
        }

        private void dockManager_ToolWindowLoaded(object sender, PaneToolWindowEventArgs e)
        {
            // Floating tool windows can neither be minimized nor maximized.
            e.Window.AllowMinimize = false;
            e.Window.AllowMaximize = false;
        }

        private void documentContentHost_DragOver(object sender, DragEventArgs e)
        {
            // Every drag over the document host is offered as a copy, whatever the data.
            e.Effects = DragDropEffects.Copy;
        }

        #endregion

        #region Command handlers

        private static bool IsCommandVisible(ViewCommand cmd)
        {
            return cmd.Visible;
        }

        private void MainViewArrangeTabGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The parameter must be a string holding a TilesLayout member name; anything else
            // makes the cast or Enum.Parse throw.
            var layout = (TilesLayout) Enum.Parse(typeof(TilesLayout), (string) e.Parameter);
            e.CanExecute = !arrangeTabGroupDisabled && CanArrangeTabGroup(layout);
        }

        private bool CanArrangeTabGroup(TilesLayout layout)
        {
            // A missing portfolio instance or open-views list yields an empty sequence, so every
            // layout except None then returns false.
            var views = PortfolioViewModel
                .Instance
                ?.OpenViews
                ?.OfType<ChartViewModel2>()
                .Where(p => p.Visibility == Visibility.Visible) ?? Enumerable.Empty<ChartViewModel2>();
            // Deferred query, evaluated again at each Count call below.
            var activeViews = views.Where(p => p.IsActive);

            // No tiles (all charts as tabs) needs at least one active visible chart.
            if (layout == TilesLayout.None)
                return activeViews.Count() > 0;

            // For the other layouts, the layout's tile count is the number of charts. Example: with
            // 4 tiles, 5 visible charts and 3 active, this returns true. With exactly 4
            // active it returns false, because that arrangement already exists. With only 3
            // visible it also returns false.
            var count = layout.Count();
            if (count <= views.Count())
                return count != activeViews.Count();
            return false;
        }

        public void OpenAsChartCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (DockManager.ActivePane?.Content is GridView gridView)
                OpenGridAsChart(gridView);
        }

        private void OpenGridAsChart(GridView grid)
        {
            // Range, duration, look-forward and custom dates come from the grid's view model
            // through CreateChartViewContext.
            var context = CreateChartViewContext(grid, ViewKind.Chart);
            // The new chart gets the contract's symbol, the default bar description and is marked
            // not factual.
            var chart = new DataModel.Chart { Symbol = context.Contract.Symbol.Symbol };
            chart.SetBarDescription(ChartDefaultsProvider.GetDefaultBarDescription());
            chart.SetIsFactual(false);

            var source = chart;
            // The chart is attached to the shared chart collection first, then the context's
            // settings are copied onto it.
            Data.Charts.Attach(source);
            source.Duration = context.Duration;
            source.Range = context.Range;
            source.LookForwardPeriods = context.LookForwardPeriods;
            source.CustomDateFrom = context.CustomDateFrom;
            source.CustomDateTo = context.CustomDateTo;
            source.IsCustomDateToNow = context.IsCustomDateToNow;
            source.DataBegin = context.DateFrom;
            source.DataEnd = context.DateTo;

            var info = new ChartViewModel(source);
            // Template argument is null; if no pane comes back, nothing is activated.
            var pane = ApplicationServices.Instance.CreateChartPaneForTemplate(context, info, null);

            if (pane == null)
                return;

            pane.Activate();
        }

        private static ViewContext CreateChartViewContext(UserControl grid, ViewKind kind)
        {
            GridViewModel viewModel = grid.GetModel<GridViewModel>();

            var from = viewModel.RangeStart;
            var to = viewModel.RangeEnd;
            var lookForward = viewModel.LookForwardPeriods;

            // A grid still at the grid default look-forward gets the chart default instead, while
            // a user-changed value carries over unchanged.
            if (lookForward == Properties.Settings.Default.GridLookForwardPeriods)
                lookForward = Properties.Settings.Default.ChartLookForwardPeriods;

            var duration = viewModel.DurationRange.Duration;
            var range = viewModel.DurationRange.Range;
            // Missing custom dates become DateTime.MinValue rather than staying null.
            var customFrom = viewModel.CustomDateFrom.HasValue ? viewModel.CustomDateFrom.Value : DateTime.MinValue;
            var customTo = viewModel.CustomDateTo.HasValue ? viewModel.CustomDateTo.Value : DateTime.MinValue;

            return new ViewContext(viewModel.Contract, kind, null, duration, range, lookForward, from, to,
                customFrom, customTo, null);
        }

        private void OpenViewCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Parameters that are not a ViewContext are ignored.
            if (!(e.Parameter is ViewContext context))
                return;

            // finding a document pane containing a view defined by context
            // 1. make active
            var pane = FindContentPane(context);
            // The view is always created and opened by FindContentPane; this check only decides
            // whether the pane is also activated.
            var needactivate = CollectionHelper.NeedActivateView(context);
            if (pane != null && needactivate)
                pane.Activate();
        }

        internal ContentPane FindContentPane(ViewContext context)
        {
            // CreateView also returns the title the pane is opened with.
            var view = ViewFactory.CreateView(context, out var title);
            return OpenContentPane(view, title);
        }

        private void ChangeTitle(object sender, EventArgs e)
        {
            // Each title change updates the main view model and then saves the automatic layout.
            this.GetModel<MainViewModel>().NotifyOnTitleChanged();
            ApplicationServices.Instance.SaveAsAutoLayout();
        }

        private void screenTipCloseButton_Click(object sender, RoutedEventArgs e)
        {
            ActivationPopup.IfAssigned(p => p.IsOpen = false);
            // Clears the closing flag along with hiding the activation popup.
            isClosing = false;
        }

        internal void tab_Closed(object sender, PaneClosedEventArgs e)
        {
            // Senders that are not ContentPanes, or panes without UserControl content, are left
            // untouched and the IntelliScan menu is not updated.
            var pane = sender as ContentPane;
            if (pane == null)
                return;

            var view = pane.Content as UserControl;
            if (view == null)
                return;

            (view as IDisposable)?.Dispose();

            // Only views whose model is an IChartTab lose dirty tracking; a model that is also an
            // IBarPageSelection is removed from the portfolio's open views before it is disposed.
            var viewModel = view.GetModel<IChartTab>();
            if (viewModel != null)
            {
                ViewManager2.UnsubscribeDirtyTracking(view);

                if (viewModel is IBarPageSelection selection)
                {
                    PortfolioViewModel.Instance.RemoveViewModelFromOpenViews(viewModel);

                    selection.Dispose();
                }
            }

            // Runs after every closed UserControl pane, so menu visibility follows the remaining
            // views.
            UpdateIntelliScanMenuVisibility();
        }
        #endregion
    }
}
