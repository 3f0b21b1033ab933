using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataModel;
using Infragistics.Controls.Charts;
using ModelView.CustomSeries;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.Views;
using Shared;

namespace MarketView
{
    /// <summary>
    /// The region members that the chart view calls on ChartPanel, and the callbacks,
    /// predicates and helper objects that its pieces pass to LINQ, to dependency property
    /// metadata and to its events.
    /// </summary>
    internal sealed partial class ChartPanel
    {
        /// <summary>
        /// Moves the crosshair to the category under the mouse, the same for every region.
        /// </summary>
        public void UpdateRegionsAndCrosshair(double? mouseX) => UpdateCrosshair(mouseX);

        /// <summary>
        /// Lays the region out again, and on request redraws its axis labels and annotations.
        /// </summary>
        public void RefreshRegions(bool redraw, bool refreshAnnotations)
        {
            RefreshLayout();
            if (redraw)
                Redraw();
            if (refreshAnnotations)
                RefreshAnnotations();
        }

        /// <summary>
        /// Places the annotations and gauges again after the chart was redrawn.
        /// </summary>
        public void RefreshOverlays()
        {
            RefreshAnnotations();
            RefreshIndicators();
        }

        /// <summary>
        /// Removes the hidden per-indicator axes; they are created again as series need them.
        /// </summary>
        public void Dispose() => chartRegionModel?.Dispose();

        private static void OnCrosshairModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartPanel)d).SetCrosshairMode((CrosshairMode)e.NewValue);
        }

        private static void OnChartPanelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RefreshRegionState((ChartPanel)d);
        }

        /// <summary>
        /// A click in the panel moves the crosshair of every region to the clicked bar.
        /// </summary>
        private void OnMouseClick(object sender, MouseButtonEventArgs e)
        {
            chartView?.UpdateRegionsAndCrosshair();
        }

        /// <summary>
        /// The first look-forward bar is where the loaded data ends.
        /// </summary>
        private static bool HasBarReference(IBar bar) => bar is LookForwardBar;

        private static bool HasBar(IBar bar) => bar is LookForwardBar;

        private static bool HasZeroId(IPlotItem item) => item.Id == 0;

        /// <summary>
        /// The contract-roll bands of a continuous contract, alternating between the two templates.
        /// </summary>
        private static IEnumerable<IPlotItem> GetRegionMarkers(ChartViewModel2 viewModel, bool showLabels, string firstTemplate, string secondTemplate)
        {
            return new BarItemEnumerator(-2)
            {
                Point = viewModel,
                IsVisible = showLabels,
                FirstTemplate = firstTemplate,
                SecondTemplate = secondTemplate
            };
        }

        private sealed partial class BarItemEnumerator
        {
            IEnumerator<IPlotItem> IEnumerable<IPlotItem>.GetEnumerator()
            {
                // The first enumeration on the creating thread reuses this object; any other gets
                // a fresh one, so two loops over the same sequence do not share state.
                BarItemEnumerator enumerator;
                if (this.state == -2 && this.initialThreadId == Environment.CurrentManagedThreadId)
                {
                    this.state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new BarItemEnumerator(0);
                }

                enumerator.point = this.Point;
                enumerator.firstTemplateKey = this.FirstTemplate;
                enumerator.secondTemplateKey = this.SecondTemplate;
                enumerator.isVisible = this.IsVisible;
                return enumerator;
            }

            IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<IPlotItem>)this).GetEnumerator();
        }

        private sealed class SymbolHolder
        {
            public Symbol TransitionSymbol;

            internal bool MatchesTransitionDate(ContinuousContractTransitionDateData date) => date.SymbolId == TransitionSymbol.Id;
        }

        private sealed class BarDateFilter
        {
            public DateTime BarDate;

            internal bool IsSameDateAsBar(IBar bar) => bar.StartTime.Date == BarDate.Date;
        }

        private sealed partial class CustomLineMatcher
        {
            public ChartPanel Owner;
            public ChartViewModel2 LineTemplate;
            public Dictionary<string, (string, ViewIndicator, double, AxisType, string, string)> Pages = new Dictionary<string, (string, ViewIndicator, double, AxisType, string, string)>();
            public double? CachedOffset;
        }

        /// <summary>
        /// Finds the gauge on a canvas that shows the indicator.
        /// </summary>
        private sealed class IndicatorFilter
        {
            public IChartIndicator Indicator;

            internal bool IsIndicatorMatch(UserControl control) => control is IIndicatorHost host && ReferenceEquals(host.Indicator, Indicator);
        }

        /// <summary>
        /// Stacks the gauges that share a corner of the canvas, so that none covers another.
        /// </summary>
        private sealed class CriteriaGrouping
        {
            public ChartPanel Owner;
            public Canvas LayoutCanvas;
            public Dictionary<PositionCriteria, List<UserControl>> PositionsByCriteria;

            internal bool HasMultiplePositions(PositionCriteria criteria) => PositionsByCriteria[criteria].Count > 1;

            /// <summary>
            /// The first gauge keeps its place; the others follow it downwards from a top corner
            /// and upwards from a bottom corner.
            /// </summary>
            internal void ArrangePositions(PositionCriteria criteria)
            {
                var gauges = PositionsByCriteria[criteria];
                var fromBottom = criteria == PositionCriteria.LeftBottom || criteria == PositionCriteria.RightBottom;
                var top = Canvas.GetTop(gauges[0]);
                if (double.IsNaN(top))
                    top = 0d;

                for (int i = 1; i < gauges.Count; i++)
                {
                    top = fromBottom ? top - gauges[i].ActualHeight : top + gauges[i - 1].ActualHeight;
                    Canvas.SetTop(gauges[i], top);
                }
            }
        }

        private sealed partial class CrosshairSynchronizer
        {
            internal sealed partial class LabelPredicates
            {
                internal bool IsVisibleSeries(Series series) => series is PredictedTrueRangeSeries;

                internal bool IsHiddenSeries(Series series) => series is PredictedBarSeries;

                internal bool HasAbbreviation(ViewIndicatorItem item) => !string.IsNullOrEmpty(item.Abbreviation) && item.Abbreviation == item.Parent?.Abbreviation;

                internal bool HasTextContent(TextBlock text) => !string.IsNullOrEmpty(text.Name);
            }
        }

        private sealed class DelegateCache
        {
            public static readonly DelegateCache Instance = new DelegateCache();

            internal bool IsSpreadSymbol(Symbol symbol) => symbol.ContractType == ContractType.FutureContract;

            internal DateTime GetSymbolDate(Symbol symbol) => symbol.ContractExpiration;

            internal long GetSymbolId(Symbol symbol) => symbol.Id;

            internal bool IsLookForwardBar(IBar bar) => bar is LookForwardBar;

            internal bool IsBarValid(IBar bar) => bar != null && !float.IsNaN(bar.High) && !float.IsNaN(bar.Low);

            internal float GetBarHighValue(IBar bar) => bar.High;

            internal float GetBarLowValue(IBar bar) => bar.Low;

            internal PositionCriteria GetActualPosition(UserControl control) => (control as IIndicatorHost)?.ActualPosition ?? PositionCriteria.Undefined;

            /// <summary>
            /// Gauges without a corner, or placed freely, are not stacked.
            /// </summary>
            internal bool IsNotNeutralCriteria(IGrouping<PositionCriteria, UserControl> group) => group.Key != PositionCriteria.Undefined && group.Key != PositionCriteria.Custom;

            internal PositionCriteria GetGroupPositionCriteria(IGrouping<PositionCriteria, UserControl> group) => group.Key;

            internal List<UserControl> ToGroupList(IGrouping<PositionCriteria, UserControl> group) => group.ToList();
        }

        private sealed partial class AxisStyler
        {
            /// <summary>
            /// A context region splits the indicators of every region; any other only its own.
            /// </summary>
            private bool IsInRegion(ViewIndicator indicator, bool allRegions) => allRegions || indicator.Region == regionView.Region;

            /// <summary>
            /// The hidden per-indicator axes, not the region's left and right axes.
            /// </summary>
            private bool IsDefaultAxisType(CustomNumericYAxis axis) => axis != regionView.LeftYAxis && axis != regionView.RightYAxis;

            /// <summary>
            /// Custom lines are drawn on the price (right) axis of their region.
            /// </summary>
            private bool IsMatchingRegionSegment(CustomLine2 line, AxisType axisType) => axisType == AxisType.Right && line.Region == (int)regionView.Region;

            private static bool IsIndicatorEnabled(ViewIndicator indicator) => indicator.IsActive != false;

            private static bool HasLookForwardValue(LookForwardBar bar) => bar.PLow.HasValue;

            private static double GetLookForwardValue(LookForwardBar bar) => bar.PLow.Value;

            private static bool HasLookForwardClose(LookForwardBar bar) => bar.PHigh.HasValue;

            private static double GetLookForwardClose(LookForwardBar bar) => bar.PHigh.Value;

            private static double GetRiskStopPrice(RiskManagement risk) => Math.Min(risk.LowValue, risk.HighValue);

            private static double GetRiskTargetPrice(RiskManagement risk) => Math.Max(risk.LowValue, risk.HighValue);

            /// <summary>
            /// The predicted true range is drawn on the price (right) axis.
            /// </summary>
            private static bool IsPredictedAxis(PredictedTrueRangeSeries series, AxisType axisType) => axisType == AxisType.Right && series.Visibility == Visibility.Visible;

            private static double GetRegionMinY(CustomLine2 line) => Math.Min(line.Y1, line.Y2);

            private static double GetRegionMaxY(CustomLine2 line) => Math.Max(line.Y1, line.Y2);

            private static bool HasActiveAxisItems(ViewIndicator indicator, AxisType axisType) => indicator.Axis == axisType && indicator.IndicatorItems.Any(item => item.IsActive);

            private static bool IsIndicatorDisplayed(ViewIndicator indicator) => indicator.IsActive != false;

            private static string GetBaseAbbreviation(ViewIndicator indicator) => indicator.BaseAbbreviation;

            private static bool IsAICoreOnScopeAxis(ViewIndicator indicator, AxisType axisType) => indicator.IsAICore() && indicator.Axis == axisType;

            private static bool IsOnScopeAxis(ViewIndicator indicator, AxisType axisType) => indicator.Axis == axisType;

            /// <summary>
            /// The scale limits set on the indicator, which may widen the computed range.
            /// </summary>
            private static double? GetIndicatorValue(ViewIndicator indicator) => indicator.Indicator.MaxScaleLimit;

            private static double? GetIndicatorSecondValue(ViewIndicator indicator) => indicator.Indicator.MinScaleLimit;

            private static bool IsAICoreIndicator(ViewIndicator indicator) => indicator.IsAICore();

            private static bool IsIncludedInSeries(ViewIndicatorItem item) => item.IsActive;
        }
    }
}
