/*
 * A WPF user control that shows a chart split into regions, each managed by a RegionAxisManager
 * held in regionCharts. BindPage attaches a ChartViewModel2 by setting it as DataContext, giving
 * it to the header and toolbar, subscribing ten of its events and registering it for stale-data
 * tracking; UnbindPage reverses each of these steps. Most of the other methods fan one action out
 * over every region, or over every region but the one that raised it, to redraw, restyle or keep
 * custom lines in step. FindNearestRegion chooses a free Region value for a new chart.
 */
namespace ModelView.Features.ChartSimple
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Shared;
    using ModelView.Models;
    using ModelView.Views.Controls;
    using Utility.Helpers;
    using Infragistics.Controls.Charts;
    using Infragistics.Windows.Reporting;
    using MarketView;

    /// <summary>
    /// Interaction logic for ChartSimpleView.xaml
    /// </summary>
    public partial class ChartSimpleView : UserControl
    {
        #region Global Declarations

        /// <summary>
        /// Created in the Loaded handler, so it stays null until the control has loaded for the
        /// first time.
        /// </summary>
        private ChartSimpleView2 chartController;
        /// <summary>
        /// Set by BindPage and cleared by UnbindPage; several members therefore read it with
        /// null-conditional access.
        /// </summary>
        private ChartViewModel2 viewModel = null;

        private bool contentLoaded;

        /// <summary>
        /// Holds the chart of each region.
        /// </summary>
        private readonly RegionIndicatorMap regionCharts = new RegionIndicatorMap();

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartSimpleView"/> class.
        /// </summary>
        public ChartSimpleView()
        {
            this.InitializeComponent();

            this.InitializeCommandBindings();

            this.AllowDrop = true;
            this.Drop += this.HandleDrop;

            // Key events reach the control only while it has focus, which is why the
            // PreviewMouseDown handler below focuses it on every click.
            this.KeyDown += this.HandleDeleteKeyDown;

            // The controller is built over LayoutGrid only once the control is loaded, and the
            // chart is synced right after that.
            this.Loaded += (s, e) =>
            {
                this.chartController = new ChartSimpleView2(this.LayoutGrid);
                this.SyncChartModelView();
            };

            this.SizeChanged += this.HandleSizeChanged;

            this.PreviewMouseDown += (s, e) =>
            {
                this.Focus();
            };

            // A double click redraws every region with toggle on and annotations left untouched,
            // the same call a resize makes.
            this.MouseDoubleClick += (s, e) =>
            {
                this.RefreshRegions(true, false);
            };
        }

        #endregion

        #region Event handling
        /// <summary>
        /// Event handler Size Changed
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the window size changed event object</param>
        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The chart is synced with the view model before the regions are redrawn, so the
            // redraw uses the updated layout.
            this.SyncChartModelView();
            this.RefreshRegions(true, false);
        }

        /// <summary>
        /// Handle the theme change
        /// </summary>
        public void UpdateTheme()
        {
            // Chart data is refreshed before the line styles are reapplied and the regions
            // redrawn. When no view model is bound, only the per-region steps run.
            this.viewModel?.RefreshChartData();
            foreach (var chartView in this.regionCharts.Values)
            {
                chartView.CustomLineBehavior.ReapplyLineStyles();
                chartView.RegionChartControl.RefreshRegions(true, false);
            }
        }

        /// <summary>
        /// Updates display
        /// </summary>
        private void RefreshRegions(bool toggle, bool touchAnnotations)
        {
            // Both flags are passed unchanged to each region's chart control. With no regions the
            // call does nothing.
            foreach (var chartView in this.regionCharts.Values)
            {
                chartView.RegionChartControl.RefreshRegions(toggle, touchAnnotations);
            }
        }

        /// <summary>
        /// Updates custom lines thickness.
        /// </summary>
        public void UpdateCustomLinesThickness()
        {
            foreach (var chartView in this.regionCharts.Values)
            {
                chartView.CustomLineBehavior.RefreshLineThickness();
            }
        }

        /// <summary>
        /// Binds the view to the given view model.
        /// </summary>
        internal void BindPage(ChartViewModel2 viewModel)
        {
            // A null view model is ignored, so whatever binding was there before stays in place.
            if (viewModel == null)
            {
                return;
            }

            // The DataContext, the field and the header's and toolbar's view model are set, and
            // UnbindPage clears them.
            this.DataContext = this.viewModel = viewModel;
            this.HeaderControl.ViewModel = viewModel;
            this.ToolbarControl.ViewModel = viewModel;

            viewModel.UpdateUIAfterPageChanged += this.HandlePageChanged;
            viewModel.UpdateUIBeforeIndicatorsChanged += this.OnIndicatorsChanged;
            viewModel.UpdateUIAfterIndicatorsChanged += this.HandleDataLoaded;
            viewModel.RequestCreateCurtain += this.HandleCreateCurtain;
            viewModel.RequestClearAnnotations += this.HandleClearAnnotations;
            viewModel.OnRequestChartRefresh += this.HandleChartRefresh;
            viewModel.LoadingStateChanged += this.SetBusyVisibility;
            viewModel.DurationChanged += this.RefreshRegionCharts;
            viewModel.RiskChanged += this.AddRiskManagementSeries;
            viewModel.ChartRefreshed += this.HandleRiskManagementModelsUpdated;

            this.SubscribeIndicatorHandlers(viewModel.Indicators);

            // Paired with UntrackStale in UnbindPage.
            StaleDataCheckService.Instance.TrackStale(viewModel);
        }

        /// <summary>
        /// Searches the web for the current symbol.
        /// </summary>
        internal void SetSymbolText(object text)
        {
            // Requires a bound view model, because the symbol is read from it. A null text is
            // passed on as a null search string, and any other object as its ToString result.
            ApplicationServices services = ApplicationServices.Instance;
            ViewSymbol symbol = this.viewModel.Symbol;
            string searchText = text == null ? null : text.ToString();
            services.SearchWebForSymbol(symbol, searchText);
        }

        /// <summary>
        /// Unbinds the view from its view model.
        /// </summary>
        internal void UnbindPage()
        {
            // The view model is read from DataContext, not from the field. If DataContext holds no
            // ChartViewModel2, unsubscribing is skipped, but the header and toolbar are still
            // cleared below.
            var viewModel = this.DataContext as ChartViewModel2;
            if (viewModel != null)
            {
                // Loading is ended and the indicator handlers are removed before the other event
                // handlers are detached.
                viewModel.EndLoading();
                this.UnsubscribeIndicatorHandlers(viewModel.Indicators);

                viewModel.UpdateUIAfterPageChanged -= this.HandlePageChanged;
                viewModel.UpdateUIBeforeIndicatorsChanged -= this.OnIndicatorsChanged;
                viewModel.OnRequestChartRefresh -= this.HandleChartRefresh;
                viewModel.UpdateUIAfterIndicatorsChanged -= this.HandleDataLoaded;
                viewModel.RequestCreateCurtain -= this.HandleCreateCurtain;
                viewModel.RequestClearAnnotations -= this.HandleClearAnnotations;
                viewModel.LoadingStateChanged -= this.SetBusyVisibility;
                viewModel.DurationChanged -= this.RefreshRegionCharts;
                viewModel.ResetCalculatedValues();

                viewModel.RiskChanged -= this.AddRiskManagementSeries;
                viewModel.ChartRefreshed -= this.HandleRiskManagementModelsUpdated;

                StaleDataCheckService.Instance.UntrackStale(viewModel);
            }

            // This runs even when no view model was bound, so the header's info bar is cleaned up
            // on every unbind.
            this.HeaderControl.InfoBar.Cleanup();
            this.HeaderControl.ViewModel = null;
            this.ToolbarControl.ViewModel = null;
            this.DataContext = this.viewModel = null;
        }

        /// <summary>
        /// Focuses the chart of the first region.
        /// </summary>
        internal void UpdateFirstRegionVisibility()
        {
            // Takes the first region chart that IsRegionOne accepts. If there is no such region,
            // or its chart control has no chart, nothing gets focus.
            RegionAxisManager tempChartView = this.regionCharts.Values.FirstOrDefault(DelegateCache.Instance.IsRegionOne);

            if (tempChartView == null)
            {
                return;
            }

            XamDataChart tempChart = tempChartView.RegionChartControl.Chart;

            if (tempChart == null)
            {
                return;
            }

            tempChart.Focus();
        }

        /// <summary>
        /// Updates the regions and the dashboard crosshair date.
        /// </summary>
        internal void UpdateRegionsAndCrosshair()
        {
            // While any region reports that the mouse started on a custom line, the whole update
            // is skipped, the crosshair date included.
            if (LinqHelper.IsAny<RegionAxisManager>(this.regionCharts.Values, DelegateCache.Instance.GetMouseStartedAtCustomLine))
            {
                return;
            }

            // One maximum is taken across the regions' chart control values and passed to every
            // region, so all of them update against the same value.
            double? maxValue = LinqHelper.MaxOrNull<RegionAxisManager, double>(this.regionCharts.Values, DelegateCache.Instance.GetChartControlValue);

            foreach (var view in this.regionCharts.Values)
            {
                // Null managers, and managers without a chart control, are skipped.
                view?.RegionChartControl?.UpdateRegionsAndCrosshair(maxValue);
            }

            bool isDashboardVisible = this.viewModel?.IsDashboardVisible ?? false;
            bool dashboardFollowsCrosshair = this.viewModel?.DashboardFollowsCrosshair ?? false;

            // The dashboard date follows the crosshair only when the left button is pressed or the
            // crosshair follows the mouse, and the dashboard is both visible and set to follow.
            // With no view model both flags are false.
            if ((Mouse.LeftButton == MouseButtonState.Pressed || ApplicationContext.Instance.CrossHairFollowsMouse) & isDashboardVisible & dashboardFollowsCrosshair)
            {
                this.BusyScope?.UpdateCrosshairDate();
            }
        }

        /// <summary>
        /// Updates the custom lines of all other regions.
        /// </summary>
        /// <param name="region">The region.</param>
        internal void UpdateCustomLinesForRegion(Region region)
        {
            // The filter leaves out the region that raised the change. ToList takes a snapshot
            // first, so the loop does not depend on regionCharts staying unchanged while lines are
            // synced.
            var filter = new RegionFilter2 { TargetRegion = region };

            foreach (var view in this.regionCharts.Values.Where(filter.IsNotRegion).ToList())
            {
                view.CustomLineBehavior.SyncAllLinesFromModel();
            }
        }

        /// <summary>
        /// Applies a custom line to all other regions.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="customLine">The custom line.</param>
        internal void ApplyCustomLinesForRegion(Region region, CustomLine2 customLine)
        {
            var filter = new CustomLineRegionFilter { TargetRegion = region };

            foreach (var view in this.regionCharts.Values.Where(filter.IsNotRegion).ToList())
            {
                view.CustomLineBehavior.PositionLine(customLine);
            }
        }

        /// <summary>
        /// Scales a custom line in all other regions.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="customLine">The custom line.</param>
        /// <param name="scale">The scale.</param>
        internal void ScaleCustomLinesForRegion(Region region, CustomLine2 customLine, double scale)
        {
            var filter = new CustomLineScaleFilter { TargetRegion = region };

            foreach (var view in this.regionCharts.Values.Where(filter.IsNotRegion).ToList())
            {
                view.CustomLineBehavior.MoveLineVertically(customLine, scale);
            }
        }

        /// <summary>
        /// Resets a custom line in every region.
        /// </summary>
        /// <param name="customLine">The custom line.</param>
        internal void ResetCustomLines(CustomLine2 customLine)
        {
            // Unlike the methods above, this removes the line from every region, the source region
            // included.
            foreach (var view in this.regionCharts.Values)
            {
                view.CustomLineBehavior.RemoveLine(customLine);
            }
        }

        /// <summary>
        /// Gets the nearest region that holds no chart yet
        /// </summary>
        /// <returns>The region found</returns>
        internal Region FindNearestRegion(bool useValidRegions)
        {
            var lookupContext = new RegionLookupContext();
            // Groups the existing region charts by their Region, so the regions already in use can
            // be looked up.
            lookupContext.RegionLookup = this.regionCharts.Values.ToLookup<RegionAxisManager, Region>(DelegateCache.Instance.GetRegion);

            // Starts from every Region value except the one DelegateCache treats as default, then
            // keeps either the valid or the invalid ones.
            IEnumerable<Region> regions = Enum.GetValues(typeof(Region)).OfType<Region>().Where(DelegateCache.Instance.IsNotDefaultRegion);

            if (useValidRegions)
            {
                regions = regions.Where(DelegateCache.Instance.IsValidRegion);
            }
            else
            {
                regions = regions.Where(DelegateCache.Instance.IsInvalidRegion);
            }

            // The free regions, sorted in ascending order, with every region that already holds a
            // chart removed.
            List<Region> freeRegions = regions.OrderBy<Region, Region>(DelegateCache.Instance.GetIdentityRegion).Where(lookupContext.IsNotInLookup).ToList();

            // Walks down from the highest free region and returns the lowest member of the highest
            // unbroken run. For example, with free values 2, 3, 5 and 6, index 1 finds 3 below 5 −
            // 1, so 5 is returned.
            int last = freeRegions.Count - 1;
            for (int index = freeRegions.Count - 1; index >= 0; index--)
            {
                if (freeRegions[index] < freeRegions[last] - 1)
                {
                    return freeRegions[last];
                }

                last = index;
            }

            // If the list is empty the loop never runs and the default Region is returned. If
            // every free region forms one unbroken run, that run's lowest member is the first
            // element.
            if (freeRegions.Count <= 0)
            {
                return default(Region);
            }

            return freeRegions[0];
        }
        #endregion
    }
}
