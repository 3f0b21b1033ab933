/*
 * Keeps the Y axes of one chart region: the left and right axes passed in, plus one hidden axis
 * per indicator that is created on first request and added to the chart. Indicators get their axis
 * through GetOrCreateYAxis by axis type and id. DefaultYAxis picks the first axis that has a
 * visible series, using GetYAxis to learn which axis each series is drawn on. Dispose takes only
 * the indicator axes back out of the chart.
 */
using ModelView;
using ModelView.Helpers;
using ModelView.Views;
using MarketView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class RegionAxisManager : ObservableViewModel, IDisposable
    {
        internal RegionAxisManager(Shared.Region region, CustomLegend legend, DockPanel panel, RegionChartControl rcc, CategoryXAxis xaxis, NumericYAxis leftyaxis, NumericYAxis rightyaxis)
        {
            this.legend = legend;
            this.panel = panel;
            regionChartControl = rcc;
            this.region = region;
            xAxis = xaxis;
            leftYAxis = leftyaxis;
            rightYAxis = rightyaxis;
        }

        private readonly CustomLegend legend;
        private readonly DockPanel panel;
        private readonly RegionChartControl regionChartControl;
        private readonly Shared.Region region;
        private readonly CategoryXAxis xAxis;
        private readonly NumericYAxis rightYAxis;
        private readonly NumericYAxis leftYAxis;
        /// <summary>
        /// Axes for indicators whose axis type is neither Left nor Right, keyed by indicator id;
        /// filled by GetOrCreateYAxis and emptied by Dispose.
        /// </summary>
        private readonly Dictionary<long, NumericYAxis> indicatorAxes = new Dictionary<long, NumericYAxis>();
        private CustomLineManager customLineBehavior;
        private RegionIndicatorMap allRegions;

        public CustomLegend Legend
        {
            get { return legend; }
        }

        public DockPanel Panel
        {
            get { return panel; }
        }

        public RegionChartControl RegionChartControl
        {
            get { return regionChartControl; }
        }

        public Shared.Region Region
        {
            get { return region; }
        }

        public CategoryXAxis XAxis
        {
            get { return xAxis; }
        }

        public NumericYAxis RightYAxis
        {
            get { return rightYAxis; }
        }

        public NumericYAxis LeftYAxis
        {
            get { return leftYAxis; }
        }

        public NumericYAxis DefaultYAxis
        {
            get
            {
                // With no region chart control there is no chart to inspect, so no default axis is
                // given.
                if (RegionChartControl == null || indicatorAxes == null || indicatorAxes.Values == null)
                    return null;

                // Priority is right, then left, then indicator axes; an axis counts only when a
                // visible series is drawn on it, so a right axis whose series are all hidden gives
                // way to the left one.
                if (RightYAxis != null)
                    if (HasVisibleSeriesOnAxis(RegionChartControl.Chart, RightYAxis))
                        return RightYAxis;

                if (LeftYAxis != null)
                    if (HasVisibleSeriesOnAxis(RegionChartControl.Chart, LeftYAxis))
                        return LeftYAxis;

                // Among indicator axes, the first one in the dictionary's enumeration order that
                // has a visible series wins; null when none does.
                return indicatorAxes.Values.FirstOrDefault(IsAxisVisible);
            }
        }

        public static bool HasVisibleSeriesOnAxis(Infragistics.Controls.SeriesViewer chart, NumericYAxis axis)
        {
            if (chart == null)
                return false;

            // Series for which GetYAxis returns null, such as earnings and trend cross point
            // series, never match a non-null axis here.
            return chart.Series.IsAny(q => axis == GetYAxis(q) && q.Visibility == System.Windows.Visibility.Visible);
        }

        public NumericYAxis GetOrCreateYAxis(Shared.AxisType axisType, long indicatorId)
        {
            // Left and Right return the shared axes whatever the indicator id, so several
            // indicators can share them; any other type gets its own axis per id.
            if (axisType == Shared.AxisType.Left)
                return LeftYAxis;

            if (axisType == Shared.AxisType.Right)
                return RightYAxis;

            if (indicatorAxes.ContainsKey(indicatorId))
                return indicatorAxes[indicatorId];

            // A new indicator axis starts hidden with collapsed labels, so adding it puts no
            // visible axis or labels on the chart.
            var axis = new CustomNumericYAxis()
            {
                Name = ResourceStrings.Lookup(128418),
                UseEnhancedIntervalManagement = true,
                IsAutoCalculatedTickCount = true,
                Visibility = Visibility.Hidden,
                LabelSettings = new AxisLabelSettings() { Visibility = Visibility.Collapsed },
            };
            RegionChartControl.Chart.Axes.Add(axis);
            indicatorAxes.Add(indicatorId, axis);
            return axis;
        }

        internal static NumericYAxis GetYAxis(Infragistics.Controls.Charts.Series series)
        {
            // These two custom series types report no Y axis, so they are never treated as drawn
            // on a value axis.
            if (series is ModelView.CustomSeries.EarningsSeries || series is ModelView.CustomSeries.TrendCrossPointsSeries)
                return null;

            // Only these three series families expose a Y axis here; any other series type yields
            // null.
            if (series is Infragistics.Controls.Charts.FinancialPriceSeries)
                return (series as FinancialPriceSeries).YAxis;

            if (series is Infragistics.Controls.Charts.RangeAreaSeries)
                return (series as Infragistics.Controls.Charts.RangeAreaSeries).YAxis;

            if (series is Infragistics.Controls.Charts.HorizontalAnchoredCategorySeries)
                return (series as Infragistics.Controls.Charts.HorizontalAnchoredCategorySeries).YAxis;

            return null;
        }

        internal NumericYAxis GetOrCreateYAxis(IChartIndicator indicator)
        {
            return GetOrCreateYAxis(indicator.Axis, indicator.IndicatorId);
        }

        public void Dispose()
        {
            // Only indicator axes are removed; the left and right axes passed to the constructor
            // stay on the chart.
            foreach (var item in indicatorAxes.Values)
            {
                RegionChartControl.Chart.Axes.Remove(item);
            }

            indicatorAxes.Clear();
        }

        public CustomLineManager CustomLineBehavior
        {
            get
            {
                return customLineBehavior;
            }
            set
            {
                customLineBehavior = value;
            }
        }

        public RegionIndicatorMap AllRegions
        {
            get
            {
                return allRegions;
            }
            set
            {
                allRegions = value;
            }
        }

        bool IsAxisVisible(NumericYAxis axis)
        {
            return HasVisibleSeriesOnAxis(RegionChartControl.Chart, axis);
        }
    }
}
