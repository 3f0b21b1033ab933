using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MarketView;
using ModelView.Models;
using ModelView.ViewModels;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf.Helpers;

namespace ModelView.Features.ChartSimple
{
    public partial class ChartSimpleView
    {
        #region Image overlays
        /// <summary>
        /// Draws the title in 18-point Arial, centered horizontally and 4 units from the top; a
        /// null title draws empty text. For example, with a bitmap 800 wide and text 200 wide, the
        /// text starts at x = 300.
        /// </summary>
        void RenderTitle(ref RenderTargetBitmap aRenderTargetBitmap)
        {
            var lDrawingVisual = new DrawingVisual();
            // The DPI comes from the same visual that is drawn, so the text is measured at the
            // scale it is rendered.
            double lPixelsPerDip = VisualTreeHelper.GetDpi(lDrawingVisual).PixelsPerDip;
            FormattedText lChartTitleText = new FormattedText(viewModel.Title ?? "", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 18, Brushes.Black, lPixelsPerDip);
            using (DrawingContext drawingContext = lDrawingVisual.RenderOpen())
                drawingContext.DrawText(lChartTitleText,
                                new System.Windows.Point((aRenderTargetBitmap.Width - lChartTitleText.Width) / 2, 4));

            aRenderTargetBitmap.Render(lDrawingVisual);
        }

        void RenderCopyright(ref RenderTargetBitmap aRenderTargetBitmap)
        {
            string lAttributionOrWatermark = typeof(ChartSimpleView).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            double lBorderThickness;
            double lBorderSpacing = 4;
            // A smaller font is used once more than four gauges are active: 16 instead of 24.
            double lAttributionFontSize = BusyScope.GaugeCount > 4 ? 16 : 24;

            // The comparison with true means only a true value selects the narrow 15-unit inset;
            // every other value gives 45.
            if (viewModel.IsDashboardVisible == true)
                lBorderThickness = 15;
            else
                lBorderThickness = 45;

            var lDrawingVisual = new DrawingVisual();
            lDrawingVisual.Opacity = .6;
            var lPixelsPerDip = VisualTreeHelper.GetDpi(lDrawingVisual).PixelsPerDip;
            var lAttributionText = new FormattedText($"{lAttributionOrWatermark}", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Arial"), lAttributionFontSize, Brushes.Black, lPixelsPerDip);
            // Top of the box. For example, with height 600, text height 28, border 45 and spacing
            // 4: 600 - 28 - 45 - 8 = 519. The box is 28 + 8 = 36 tall, so it ends at 555, leaving
            // the same 45 below as the inset on the left.
            double lAttributionPosition = aRenderTargetBitmap.Height - lAttributionText.Height - lBorderThickness - 2 * lBorderSpacing;
            using (DrawingContext lDrawingContext = lDrawingVisual.RenderOpen())
            {
                #region draw chart border

                // Create a rectangle and set its properties. 
                Rect lAttributionRectangle = new Rect(lBorderThickness, lAttributionPosition, lAttributionText.Width + 2 * lBorderSpacing, lAttributionText.Height + 2 * lBorderSpacing);
                lDrawingContext.DrawRectangle(null, new Pen(Brushes.Black, 1), lAttributionRectangle);

                #endregion

                #region Draw Chart Attribution
                // The text is offset by the spacing from the box's top-left corner, so the padding
                // matches on all sides.
                lDrawingContext.DrawText(lAttributionText, new System.Windows.Point(lBorderThickness + lBorderSpacing, lAttributionPosition + lBorderSpacing));
                #endregion
            }

            aRenderTargetBitmap.Render(lDrawingVisual);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Opens a grid for the same contract, duration, range and current page, and adds it to the
        /// main view under the description that the factory returns.
        /// </summary>
        private void OpenGridView()
        {
            var lChart = viewModel;
            var lStart = lChart.PageStart;
            var lEnd = lChart.PageEnd;
            var lLookforward = ModelView.Properties.Settings.Default.ChartLookForwardPeriods;
            // The look-forward is passed only when it differs from the default setting. For
            // example, with a default of 10, a chart at 10 sends null and a chart at 20 sends 20.
            var lLookforwardNullable = (lChart.LookForward == lLookforward) ? null : (int?)lChart.LookForward;

            // The page start and end are supplied twice, once directly and once through the copied
            // locals. The initializer sets the look-forward source to Disabled.
            UserControl lItem = ViewFactory.CreateView(new ViewContext(lChart.Contract, ViewKind.Grid, null, lChart.Duration, lChart.Range, lLookforwardNullable, lChart.PageStart, lChart.PageEnd, lStart, lEnd, null){Source = LookForwardSource.Disabled}, out string lDescription);
            ApplicationServices.Instance.MainView.AddControlToMarket(lItem, lDescription);
        }

        /// <summary>
        /// If no custom line could be selected, clears the line selection in every region and
        /// refreshes the view model. Regions are updated either way.
        /// </summary>
        private void ResetChartState()
        {
            if (!TrySelectCustomLine())
            {
                // Iterates over a snapshot of the region dictionary's values.
                foreach (var lRegion in regionCharts.Values.ToList())
                {
                    lRegion.CustomLineBehavior.SelectLine(null);
                }

                viewModel.NoOpRefresh();
            }

            UpdateRegions(null);
        }

        private void AddSymbolToIntelliScan()
        {
            IntelliScanCollectionViewModel.Instance.AddSymbolToActiveIntelliScan(viewModel.Symbol);
        }

        /// <summary>
        /// Clicks and mouse movement both recompute the regions and the crosshair.
        /// </summary>
        private void HandleMouseLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
            UpdateRegionsAndCrosshair();
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            UpdateRegionsAndCrosshair();
        }

        private void HandlePageChanged(object sender, EventArgs e)
        {
            UpdateRegions(null);
        }
        #endregion

        #region AddIndicator methods

        /// <summary>
        /// Accepts a dropped List&lt;object&gt; and keeps only its ViewIndicator entries. The drop
        /// is marked handled only when the chart accepts them, and failures are reported in an
        /// error message.
        /// </summary>
        private void HandleDrop(object sender, DragEventArgs e)
        {
            try
            {
                //Get the source chart
                var lChart = viewModel;

                if (lChart == null)
                    return;

                //Get the signal indicator
                List<object> lIndicatorObjs = e.Data.GetData(typeof(List<object>)) as List<object>;

                // A payload of another type leaves this null, and that null is passed to
                // HasAddableIndicator unchanged.
                List<ViewIndicator> lSignals = lIndicatorObjs?.OfType<ViewIndicator>().ToList();

                //add the indicator onthe client side
                if (lChart.HasAddableIndicator(lSignals))
                {
                    lChart.AddIndicators(lSignals);

                    // After a successful drop, focus moves to the drop target when it is a
                    // ContentControl.
                    if (sender is ContentControl contentControl)
                    {
                        contentControl.Focus();
                    }
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                new Services.MessageService().ShowError("Error adding indicator to chart" + ex.Message);
            }
        }

        /// <summary>
        /// Starts an indicator change. HandleDataLoaded completes it, so the two are expected to
        /// run as a pair.
        /// </summary>
        private void OnIndicatorsChanged(object aSender, IndicatorRequest aRequest)
        {
            var lChart = viewModel;

            if (lChart == null)
                return;

            lChart.BeginIndicatorUpdate();
            // Handlers are detached first, so IsActive changes made during the update do not reach
            // Indicator_IsActiveChanged.
            UnsubscribeIndicatorHandlers(lChart.Indicators);

            // A full refresh shows the busy state; otherwise only the wait cursor is set, and
            // HandleDataLoaded clears it.
            if (RequiresFullRefresh(aRequest))
                ShowBusy();
            else
                Mouse.OverrideCursor = Cursors.Wait;

            // High re-renders gauges only for the requested indicators, Low re-renders them for
            // every indicator on the chart, and any other operation renders none.
            if (aRequest.Operation == IndicatorOperation.High)
            {
                foreach (var lIndicator in aRequest.Indicators)
                {
                    RenderGaugeForIndicator(lIndicator);
                }
            }
            else if (aRequest.Operation == IndicatorOperation.Low)
            {
                foreach (var lIndicator in lChart.Indicators)
                {
                    RenderGaugeForIndicator(lIndicator);
                }
            }
        }

        /// <summary>
        /// Completes an indicator change. It reattaches handlers, applies the update and logs its
        /// duration at debug level, notifies the view model for each requested indicator, fixes
        /// axis visibility and queues a refresh.
        /// </summary>
        private void HandleDataLoaded(object aSender, IndicatorRequest aRequest)
        {
            var lContext = new RefreshContext { View = this, ViewType = viewModel };

            if (lContext.ViewType == null)
                return;

            SubscribeIndicatorHandlers(lContext.ViewType.Indicators);

            using (new LogTimer("Update indicators", Log.Level.Debug))
            {
                UpdateIndicators(aRequest);
            }

            aRequest.Indicators.ForEach(lContext.ViewType.OnIndicatorChanged);
            UpdateRegionRelatedVisibilities();
            // ContextIdle priority lets pending higher-priority dispatcher work, such as layout
            // and rendering, run before the refresh.
            Dispatcher.BeginInvoke(new Action(lContext.Refresh), DispatcherPriority.ContextIdle, Array.Empty<object>());

            // Only the path that set the wait cursor in OnIndicatorsChanged clears it and resets
            // the regions here.
            if (!RequiresFullRefresh(aRequest))
            {
                Mouse.OverrideCursor = null;
                ResetRegions();
            }

            // Closes the update bracket that OnIndicatorsChanged opened.
            lContext.ViewType.EndIndicatorUpdate();
        }

        /// <summary>
        /// Attaches the IsActive handler to each indicator and to each of its items. A null
        /// indicator yields an empty item list, and null items are skipped.
        /// </summary>
        private void SubscribeIndicatorHandlers(IEnumerable<ViewIndicator> aIndicators)
        {
            foreach (var lIndicator in aIndicators)
            {
                lIndicator?.AssignIsActiveChangedHandler(Indicator_IsActiveChanged);

                List<ViewIndicatorItem> lItems = lIndicator?.IndicatorItems.ToList() ?? new List<ViewIndicatorItem>();

                foreach (var lItem in lItems)
                {
                    lItem?.AssignIsActiveChangedHandler(Indicator_IsActiveChanged);
                }
            }
        }

        /// <summary>
        /// Mirror of SubscribeIndicatorHandlers. It returns at once for an empty sequence and walks
        /// only the entries that WhereAssigned keeps.
        /// </summary>
        private void UnsubscribeIndicatorHandlers(IEnumerable<ViewIndicator> aIndicators)
        {
            if (!LinqHelper.IsAny(aIndicators))
                return;

            foreach (var lIndicator in LinqHelper.WhereAssigned(aIndicators))
            {
                lIndicator.DeassignIsActiveChangedHandler(Indicator_IsActiveChanged);

                foreach (var lItem in LinqHelper.WhereAssigned<ViewIndicatorItem>(lIndicator.IndicatorItems))
                {
                    lItem.DeassignIsActiveChangedHandler(Indicator_IsActiveChanged);
                }
            }
        }
        #endregion

        #region Regions

        /// <summary>
        /// Lets one panel in the series stack and one in the dashboard stack show the x-axis: the
        /// last non-collapsed panel in region order. For example, if regions 1 to 3 exist and 3 is
        /// collapsed, region 2 shows the axis.
        /// </summary>
        public void UpdateRegionRelatedVisibilities()
        {
            ChartPanel lPriceChart = DependencyObjectHelper.FindFirstChild<ChartPanel>(ChartBorder, null);

            if (lPriceChart != null)
                lPriceChart.IsXAxisShown = false;

            List<ChartPanel> lRegionCharts = seriesItems.Items.OfType<Panel>()
                                                        .Select(DelegateCache.Instance.FindChartItem)
                                                        .OrderBy(DelegateCache.Instance.GetChartRegion)
                                                        .ToList();
            ChartPanel lLastVisible = null;

            foreach (var lRegionChart in lRegionCharts)
            {
                lRegionChart.IsXAxisShown = false;

                if (!lRegionChart.IsCollapsed)
                    lLastVisible = lRegionChart;
            }

            // The price chart takes the axis when dates belong in the price region, or when every
            // region panel is collapsed.
            if (ApplicationContext.Instance.ShowDatesInPriceRegion || lLastVisible == null)
                lLastVisible = lPriceChart;

            if (lLastVisible != null)
                lLastVisible.IsXAxisShown = true;

            // Every series panel is re-laid out after its axis flag changes; the price chart may
            // be absent.
            lPriceChart?.RefreshLayout();

            foreach (var lRegionChart in lRegionCharts)
            {
                lRegionChart.RefreshLayout();
            }

            List<ChartPanel> lDashboardCharts = DashboardItems.Items.OfType<Panel>()
                                                              .Select(DelegateCache.Instance.FindChartItemInPanel)
                                                              .OrderBy(DelegateCache.Instance.GetItemChartRegion)
                                                              .ToList();
            // The dashboard stack is handled on its own and has no price-chart fallback, so it
            // shows no axis when all of its panels are collapsed.
            lLastVisible = null;

            foreach (var lDashboardChart in lDashboardCharts)
            {
                lDashboardChart.IsXAxisShown = false;

                if (!lDashboardChart.IsCollapsed)
                    lLastVisible = lDashboardChart;
            }

            if (lLastVisible != null)
                lLastVisible.IsXAxisShown = true;

            foreach (var lDashboardChart in lDashboardCharts)
            {
                lDashboardChart.RefreshLayout();
            }
        }

        /// <summary>
        /// Redraws the chart control of each region on every refresh event.
        /// </summary>
        private void HandleChartRefresh(object sender, EventArgs args)
        {
            foreach (var lOscillatorChart in regionCharts.Values)
            {
                lOscillatorChart.RegionChartControl.Redraw();
            }
        }
        #endregion
    }
}
