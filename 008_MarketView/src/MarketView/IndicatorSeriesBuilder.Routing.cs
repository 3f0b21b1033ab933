/*
 * Creates Infragistics chart series for market indicators and adds them to a region's chart, and
 * sometimes to its legend. AddIndicatorSeries and RouteIndicator both dispatch through lookup
 * tables keyed by an indicator's abbreviation or item label. The handlers in entriesByKey take the
 * same five arguments (builder, axis manager, indicator, hash, axis key), and the private static
 * methods here have that shape. The region's chart and catcher must already exist before
 * AddIndicatorSeries runs. AddColumnSeries, AddEarningsSeries and the two-argument AddLineSeries
 * are called directly and attach their series to the region's chart themselves.
 */
using Infragistics.Controls.Charts;
using ModelView.CustomSeries;
using ModelView.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MarketView
{
    // Builds financial indicators and attaches them as series
    // within an XamDataChart region.
    internal sealed partial class IndicatorSeriesBuilder
    {
        /// <summary>
        /// Stores the host control and the legend drag-drop flag; neither is read by the code in
        /// this class part.
        /// </summary>
        internal IndicatorSeriesBuilder(UserControl hostControl, bool enableLegendDragDrop)
        {
            this.hostControl = hostControl;
            EnableLegendDragDrop = enableLegendDragDrop;
        }

        /// <summary>
        /// Acts only on indicators flagged InDashboard and silently ignores all others. The handler
        /// is looked up by indexer on the base abbreviation, with no check that a handler exists
        /// for it.
        /// </summary>
        internal void RouteIndicator(ViewIndicator vi, ChartControl ii)
        {
            if (vi == null)
            {
                throw new ArgumentNullException(nameof(vi));
            }
            if (ii == null)
            {
                throw new ArgumentNullException(nameof(ii));
            }

            if (vi.InDashboard)
            {
                dashboardHandlers[vi.BaseAbbreviation](vi, ii);
            }
        }

        /// <summary>
        /// Adds one series for a band indicator as a whole, then one series for each checked item
        /// that has no series on the chart yet. Because of that check, calling it again for the
        /// same indicator adds only the items that are still missing.
        /// </summary>
        internal void AddIndicatorSeries(RegionAxisManager viewIndication, ViewIndicator vi, bool gaugeOnly)
        {
            if (vi == null)
            {
                throw new ArgumentNullException(nameof(vi));
            }
            if (viewIndication == null)
            {
                throw new ArgumentNullException(nameof(viewIndication));
            }

            // The chart and the catcher are checked up front, so the handlers invoked below may
            // use them without null checks.
            if (viewIndication.RegionChartControl?.Chart == null)
            {
                throw new ArgumentNullException("regionChartControl?.Chart");
            }

            if (viewIndication.RegionChartControl?.Catcher == null)
            {
                throw new ArgumentNullException("regionChartControl.Catcher");
            }

            var indicatorAbbreviationHash = vi.AbbreviationHash;
            var baseAbbreviation = vi.BaseAbbreviation;

            // The axis type is changed before any handler runs, so every series created below sees
            // the regional Y axis setting.
            if (baseAbbreviation == Shared.BarHelper.ElectionIndicatorKeyName)
            {
                vi.Axis = Shared.AxisType.RegionalYAxis;
            }

            // For band indicators the indicator itself is passed, with its own hash and full
            // abbreviation, in addition to the per-item series added by the loop.
            if (bandAbbreviations.Contains(vi.BaseAbbreviation))
            {
                entriesByKey[baseAbbreviation](this, viewIndication, vi, indicatorAbbreviationHash, vi.Abbreviation);
            }

            // ToList takes a snapshot of the checked items, so a handler that changes
            // IndicatorItems cannot break this enumeration.
            foreach (var item in vi.IndicatorItems.Where(item => item.IsChecked).ToList())
            {
                if (HasMatchingSeries(viewIndication.RegionChartControl.Chart, item))
                {
                    continue;
                }
                var itemLabel = IndicatorHelpers.GetItemLabel(vi, item.IndicatorItem);

                if (excludedIndicatorItems.Contains(itemLabel))
                {
                    continue;
                }
                // Any label without its own handler falls back to the "MiddleSeries" handler. A
                // label listed in excludedIndicatorItems is skipped before this check is reached.
                if (!entriesByKey.ContainsKey(itemLabel))
                {
                    itemLabel = "MiddleSeries";
                }
                var qualifiedAbbreviation = IndicatorHelpers.GetQualifiedAbbreviation(item);
                entriesByKey[itemLabel](this, viewIndication, item, item.AbbreviationHash, qualifiedAbbreviation);
            }
        }

        /// <summary>
        /// Adds a hidden, empty column series that appears in no legend and has only an X axis. The
        /// Debug.WriteLine calls trace each step of the chain and compile only in debug builds.
        /// </summary>
        internal void AddColumnSeries(RegionAxisManager viewIndication)
        {
            System.Diagnostics.Debug.WriteLine(string.Format("viewIndication != null: {0}", viewIndication != null));
            var columnSeriesD = new ColumnSeries();
            columnSeriesD.Name = ColumnSeriesName;
            columnSeriesD.Title = ColumnSeriesName;
            columnSeriesD.LegendItemVisibility = Visibility.Collapsed;
            columnSeriesD.Visibility = Visibility.Collapsed;
            columnSeriesD.Thickness = 0.5;
            columnSeriesD.XAxis = viewIndication.XAxis;
            columnSeriesD.ItemsSource = new ObservableCollection<object>();

            System.Diagnostics.Debug.WriteLine(string.Format("columnSeriesD != null: {0}", columnSeriesD != null));
            System.Diagnostics.Debug.WriteLine(string.Format("columnSeriesD.LegendItem != null: {0}", columnSeriesD.LegendItem != null));
            columnSeriesD.LegendItem.DataContext = ColumnSeriesName;
            System.Diagnostics.Debug.WriteLine(string.Format("RegionChartControl != null: {0}", viewIndication.RegionChartControl != null));
            System.Diagnostics.Debug.WriteLine(string.Format("RegionChartControl.Chart != null: {0}", viewIndication.RegionChartControl.Chart != null));
            System.Diagnostics.Debug.WriteLine(string.Format("RegionChartControl.Chart.Series != null: {0}", viewIndication.RegionChartControl.Chart.Series != null));
            viewIndication.RegionChartControl.Chart.Series.Add(columnSeriesD);
            System.Diagnostics.Debug.WriteLine("DashboardViewModel createEmptyColumnSeries added ColumnSeries ");
        }

        /// <summary>
        /// ItemsSource binds to the "EarningsData" path of the inherited DataContext, so the series
        /// fills once that property is set. Visibility comes from a binding to the
        /// EarningsIsUpdatingHistory singleton rather than from a fixed value.
        /// </summary>
        internal void AddEarningsSeries(RegionAxisManager viewIndication)
        {
            System.Diagnostics.Debug.WriteLine(string.Format("viewIndication != null: {0}", viewIndication != null));
            var earningsSeries = new EarningsSeries();
            earningsSeries.Name = EarningsSeriesName;
            earningsSeries.Title = EarningsSeriesName;
            earningsSeries.IsHighlightingEnabled = true;
            earningsSeries.IsTransitionInEnabled = false;
            earningsSeries.Thickness = 0.5;
            earningsSeries.SetBinding(Series.ItemsSourceProperty, "EarningsData");

            earningsSeries.MarkerType = MarkerType.None;
            earningsSeries.XAxis = viewIndication.XAxis;
            earningsSeries.YAxis = viewIndication.RightYAxis;
            earningsSeries.Style = ResourceLookup.GetStyleByName(Shared.BarHelper.EarningsName);
            // The earnings series is placed on the right Y axis, with PaddingSize as its Z-index.
            earningsSeries.SetValue(Panel.ZIndexProperty, PaddingSize);
            earningsSeries.InfoCanvas = viewIndication.RegionChartControl.DrawingCanvas;
            var binding = new Binding(Shared.BarHelper.EarningsIsUpdatingHistoryPropertyName);
            binding.Source = EarningsIsUpdatingHistory.Instance;
            earningsSeries.SetBinding(UIElement.VisibilityProperty, binding);

            viewIndication.RegionChartControl.Chart.Series.Add(earningsSeries);
        }

        //Create the Predicted True Range 3 lines in one
        private static void AddPredictedTrueRangeSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator indicator, long hash, string axisKey)
        {
            // The series and its legend item both take the view indicator as their data context,
            // so the item templates and the "Data" binding below resolve against it.
            var viewIndicator = indicator.GetViewIndicator();
            var ptrLineSeries = new PredictedTrueRangeSeries();
            ptrLineSeries.Name = axisKey;
            ptrLineSeries.IsHighlightingEnabled = true;
            ptrLineSeries.Title = hash.ToString();
            ptrLineSeries.IsTransitionInEnabled = false;
            ptrLineSeries.Thickness = 0.5;
            ptrLineSeries.ContextMenu = ResourceLookup.GetAxisContextMenu();

            ptrLineSeries.SetIndicator(viewIndicator);
            ptrLineSeries.DataContext = viewIndicator;
            ptrLineSeries.LegendItemTemplate = ResourceLookup.GetBandTemplate();
            // The empty collection applies only until the ItemsSource binding below replaces it
            // with the view indicator's Data property.
            ptrLineSeries.ItemsSource = new ObservableCollection<object>();
            ptrLineSeries.LegendItem.DataContext = viewIndicator;
            ptrLineSeries.LegendItem.ContextMenu = ResourceLookup.GetLegendContextMenu();
            ptrLineSeries.LegendItem.Cursor = Cursors.Hand;
            // Both direct Visibility assignments are replaced later, when Visibility is bound
            // through IndicatorHelpers.CreateConvertedBinding.
            ptrLineSeries.Visibility = string.IsNullOrEmpty(indicator.Label) ? Visibility.Collapsed : Visibility.Visible;
            ptrLineSeries.Tag = null;
            ptrLineSeries.Visibility = Visibility.Collapsed;
            ptrLineSeries.LegendItemBadgeTemplate = ResourceLookup.GetEmptyTemplate();
            // The legend item is added to the region's legend before the series joins the chart.
            axisManager.Legend.AddChild(ptrLineSeries.LegendItem);

            var binding = new Binding();
            binding.Mode = BindingMode.OneWay;
            // A binding that has a Source but no Path yields the source object itself. Here that
            // is the label string as it is at this moment, and it replaces the hash text set
            // earlier as the title and also serves as the tooltip.
            binding.Source = indicator.Label;
            ptrLineSeries.SetBinding(Series.TitleProperty, binding);
            ptrLineSeries.SetBinding(Series.ToolTipProperty, binding);
            ptrLineSeries.SetBinding(UIElement.VisibilityProperty, IndicatorHelpers.CreateConvertedBinding(indicator));
            ptrLineSeries.SetBinding(Series.ItemsSourceProperty, "Data");
            ptrLineSeries.MarkerType = MarkerType.None;
            ptrLineSeries.XAxis = axisManager.XAxis;
            ptrLineSeries.YAxis = axisManager.GetOrCreateYAxis(indicator);
            ptrLineSeries.Style = ResourceLookup.GetStyleByName(Shared.BarHelper.PredictedTrueRangeSeriesStyleKey);

            //create the maximum high line
            ptrLineSeries.MaximumHighStyle = ResourceLookup.GetStyleByName("MaximumHighStyle");
            ptrLineSeries.MaximumLowStyle = ResourceLookup.GetStyleByName("MaximumLowStyle");

            ptrLineSeries.AverageHighStyle = ResourceLookup.GetStyleByName("AverageHighStyle");
            ptrLineSeries.AverageLowStyle = ResourceLookup.GetStyleByName("AverageLowStyle");

            ptrLineSeries.MiddleHighStyle = ResourceLookup.GetStyleByName("MiddleHighStyle");
            ptrLineSeries.MiddleLowStyle = ResourceLookup.GetStyleByName("MiddleLowStyle");


            // With a Z-index of MaxHeight + 1 this series is drawn above any series whose Z-index
            // is MaxHeight or lower.
            ptrLineSeries.SetValue(Panel.ZIndexProperty, MaxHeight + 1);

            //add the chart
            axisManager.RegionChartControl.Chart.Series.Add(ptrLineSeries);
        }

        /// <summary>
        /// Adds threshold lines only when the indicator's custom data under CustomDataKeyName is a
        /// ThresholdLineState; in every other case nothing is added.
        /// </summary>
        internal void AddLineSeries(RegionAxisManager axisManager, ViewIndicator indicator)
        {
            var hasMultipleSeries = indicator.HasCustomData(Shared.BarHelper.CustomDataKeyName);

            if (hasMultipleSeries)
            {
                var data = indicator.CustomData[Shared.BarHelper.CustomDataKeyName];
                ThresholdLineState values = data as ThresholdLineState;
                if (values != null)
                {
                    int lineIndex = 0;
                    // Lines are ordered by Item2, and each one is matched to an indicator item by
                    // its hash in Item1. A line whose hash matches no item is skipped.
                    foreach (var line in values.Lines.OrderBy(x => x.Item2))
                    {
                        var item = indicator.IndicatorItems.FirstOrDefault(i => i.AbbreviationHash == line.Item1);
                        if (item != null)
                        {
                            // The index grows only when a series is created, so the keys stay
                            // contiguous. For example, with three lines whose second hash matches
                            // nothing, the keys end in 0 and 1.
                            var lineSeries = CreateSeries<LineSeries>(this, axisManager, item, line.Item1, Shared.BarHelper.CustomDataKeyName + (lineIndex++));
                            lineSeries.Tag = ResourceLookup.GetHeaderTemplate();
                            lineSeries.Tag = null;
                            lineSeries.Visibility = Visibility.Collapsed;
                            // DontPlot leaves gaps where a value is unknown instead of joining the
                            // points on either side.
                            lineSeries.UnknownValuePlotting = UnknownValuePlotting.DontPlot;
                            lineSeries.LegendItemBadgeTemplate = ResourceLookup.GetMarkerTemplate();
                            axisManager.RegionChartControl.Chart.Series.Add(lineSeries);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the item's line series through the five-argument AddLineSeries overload, then its
        /// primary trend-cross series. The `as` cast passes null when the indicator is not a
        /// ViewIndicatorItem.
        /// </summary>
        private static void AddItemSeriesToChart(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator indicator, long hash, string axisKey)
        {
            AddLineSeries(builder, axisManager, indicator, hash, axisKey);
            AddPrimaryTrendCrossSeries(axisManager, indicator as ViewIndicatorItem, hash, axisKey);
        }

        /// <summary>
        /// Works like AddItemSeriesToChart but adds the secondary trend-cross series. Its own code
        /// adds nothing to the legend.
        /// </summary>
        private static void AddItemSeriesToLegend(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator indicator, long hash, string axisKey)
        {
            AddLineSeries(builder, axisManager, indicator, hash, axisKey);
            AddSecondaryTrendCrossSeries(axisManager, indicator as ViewIndicatorItem, hash, axisKey);
        }

        /// <summary>
        /// Works like AddItemSeriesToChart but adds the tertiary trend-cross series. Its own code
        /// sets up no tooltip.
        /// </summary>
        private static void AddItemSeriesWithTooltip(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator indicator, long hash, string axisKey)
        {
            AddLineSeries(builder, axisManager, indicator, hash, axisKey);
            AddTertiaryTrendCrossSeries(axisManager, indicator as ViewIndicatorItem, hash, axisKey);
        }
    }
}
