/*
 * Draws trade markers on a chart series. For each data point whose strategy steps include an
 * opening action, it emits an arrow at the bar's high or low, a dashed line at the entry price,
 * and optionally a stop-loss line. CreateUIElements filters the points, optionally keeps only the
 * last one, and points the shared renderer at the current axes and viewport. It then calls
 * currentPoint once per opening step. The renderer and dash patterns are built once in the
 * constructor and reused on every render, and ViewIndicator must be set before rendering because
 * its Indicator settings are read there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ModelView.Models;
using Infragistics.Controls.Charts;
using Shared;
using DataModel;
using Utility.Helpers;
using MarketView;

namespace ModelView.CustomSeries
{
    public class HeikinAshiActionSeries : BullishBearishSeries
    {
        /// <summary>
        /// Builds the dash patterns and the renderer's arrow and triangle sizes once; the
        /// renderer's axes and scalers stay unset until setUpRenderer runs at render time.
        /// </summary>
        public HeikinAshiActionSeries()
        {
            DoubleCollection dashedLine = new DoubleCollection();
            // A WPF dash array of 3,3 gives dashes and gaps of equal length, each three stroke
            // thicknesses long.
            dashedLine.Add(3);
            dashedLine.Add(3);

            dashedLineStroke = dashedLine;

            DoubleCollection solidLine = new DoubleCollection();
            solidLine.Add(1);
            solidLine.Add(1);
            solidLine.Add(1);
            solidLine.Add(1);

            solidLineStroke = solidLine;

            arrowData = new SpotAnnotationRenderer
            {
                ArrowMeasurements = new ArrowMeasurements { DistanceFromSpot=2f, ArrowHeight=7f, ArrowEdge=4f, SquareWidth=16f, SquareHeight=20f },
                TriangleMeasurements = new TriangleMeasurements { DistanceFromSpot = 5f, Width = 5f, Height=10f }
            };
        }

        private ViewIndicator viewIndicator;
        /// <summary>
        /// The ViewIndicator this series is for
        /// </summary>
        internal ViewIndicator ViewIndicator
        {
            get { return viewIndicator; }
            set { viewIndicator = value; }
        }
        
        public const int HEIKIN_ASHI_ACTION_SERIES_INDEX = 1;
        public const int HEIKIN_ASHI_HIGH_SERIES_INDEX = 0;
        public const int HEIKIN_ASHI_LOW_SERIES_INDEX = 1;
        public const string HEIKIN_ASHI_HIGH_SERIES_KEY = "HA_High";
        public const string HEIKIN_ASHI_LOW_SERIES_KEY = "HA_Low";
        private SpotAnnotationRenderer arrowData;
        private DoubleCollection dashedLineStroke;
        private DoubleCollection solidLineStroke;

        /// <summary>
        /// Create the system diagram series
        /// </summary>
        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // If ItemsSource is not a sequence of ComputedValueHolder, the cast gives null.
            IEnumerable<ComputedValueHolder> dataPoints = ItemsSource as IEnumerable<ComputedValueHolder>;

            if (LinqHelper.IsNone(dataPoints))
                yield break;

            // With no Y axis, or a computed maximum of zero or NaN, no elements are produced.
            if (YAxis == null || YAxis.ComputedMaximumValue == 0 || double.IsNaN(YAxis.ComputedMaximumValue))
                yield break;

            // Each point is paired with its position in the full source, so the index used as
            // BarIndex survives the filtering below.
            var allPoints = dataPoints.Select((hold, i) => new { DataPoint = hold, Index = i });

            // This query is lazy and is re-run by IsNone, Last and ForEach, so the source must
            // stay unchanged during rendering.
            var hasValuePoints = allPoints.Where(a =>
            {
                if (!a.DataPoint.HasExtraValue(IndicatorPropertyNames.STRATEGY_STEPS))
                    return false;

                var steps = a.DataPoint[IndicatorPropertyNames.STRATEGY_STEPS] as IEnumerable<StrategyStep>;
                return steps != null && steps.IsAny(t => IsActionStep(t));
            });
            if (LinqHelper.IsNone(hasValuePoints))
                yield break;

            //Limit to the amount being displayed
            if (!ViewIndicator.Indicator.ShowHistoricalTrends)
            {
                // When historical trends are off, only the last point that has an opening step is
                // drawn.
                var lastVal = hasValuePoints.Last();
                hasValuePoints = lastVal.AsList();
            }

            // Must run before currentPoint, because the renderer maps bar indexes and values
            // through these axes and scalers.
            setUpRenderer();

            var lastPoint = dataPoints.Last();
            // The last point's global index is used only as the line end for steps that have no
            // closing step, giving count + offset.
            int offset = lastPoint.GetExtraValue<int>(IndicatorPropertyNames.GLOBAL_INDEX);

            var uiElements = new List<UIElement>();
            hasValuePoints.ForEach(it =>
            {
                if (!it.DataPoint.HasExtraValue(IndicatorPropertyNames.STRATEGY_STEPS))
                    return;

                var steps = it.DataPoint[IndicatorPropertyNames.STRATEGY_STEPS] as IEnumerable<StrategyStep>;
                if (LinqHelper.IsNone(steps))
                    return;

                steps.ForEach(step =>
                {
                    if (!IsActionStep(step))
                        return;

                    // Count() enumerates the source again for every opening step.
                    var elements = currentPoint(it.DataPoint, step, it.Index, dataPoints.Count(), offset);
                    if (LinqHelper.IsAny(elements))
                        uiElements.AddRange(elements);
                });
            });

            // Elements are gathered eagerly into a list and only then yielded, so the whole walk
            // finishes on the first enumeration.
            if (LinqHelper.IsAny(uiElements))
                foreach (var item in uiElements)
                    yield return item;
        }

        private void setUpRenderer()
        {
            arrowData.XAxis = XAxis;
            arrowData.YAxis = YAxis;
            arrowData.ScalerX = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, XAxis.IsInverted);
            arrowData.ScalerY = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, YAxis.IsInverted);
        }

        private List<UIElement> currentPoint(ComputedValueHolder dataPoint, StrategyStep actionStep, int index, int count, int offset)
        {
            // A non-opening step gives null instead of an empty list.
            if (!IsActionStep(actionStep))
                return null;

            return currentPoint(dataPoint, index, count, offset, actionStep);
        }

        /// <summary>
        /// Opening steps (buy or short) are the action steps; each is drawn up to its closing step.
        /// </summary>
        private static bool IsActionStep(StrategyStep step)
        {
            return TradingStrategy.IsOpeningAction(step.Action);
        }

        private Brush getBrushFromPredicate(bool isBuyStep)
        {
            // Buy steps get PositiveBrush; every other opening action gets NegativeBrush.
            if (!isBuyStep)
                return base.NegativeBrush;

            return PositiveBrush;
        }

        /// <summary>
        /// Get the shapes plotted for one point that has an action step
        /// </summary>
        /// <returns></returns>
        private List<UIElement> currentPoint(ComputedValueHolder dataPoint, int index, int count, int offset, StrategyStep actionStep)
        {
            // Any opening action other than Buy, such as a short, is drawn on the sell side: the
            // arrow is inverted, placed at the low, and uses the negative brush. A high or low
            // value that cannot be parsed places the arrow at 0.
            bool isBuyStep = actionStep.Action == TradeAction.Buy;

            var uiElements = new List<UIElement>();

            StrategyStep nextStep = actionStep.GetCorrespondingClosingStep();
            // The line runs to the next step's bar, found by shifting this bar's index by the
            // bar-index gap between the two steps; e.g. index 40, step at bar 100, next at
            // 112 gives 52. With no next step it runs to count + offset, past the last bar.
            int ind = (nextStep == null) ? 
                count + offset : (index + (nextStep.BarIndex - actionStep.BarIndex));

            //Add the active market markers
            uiElements.Add(arrowData.CreateArrowShape(new BarPointData
            {
                BarIndex = index,
                YValue = isBuyStep ? StringHelper.To<float>(dataPoint[DataValueNames.HIGH_VAL], 0f) : 
                StringHelper.To<float>(dataPoint[DataValueNames.LOW_VAL], 0f),
                Fill = getBrushFromPredicate(isBuyStep), Stroke = getBrushFromPredicate(isBuyStep), Inverted = !isBuyStep
            }));

            // The entry-price line runs from this bar to ind with the dashed pattern.
            uiElements.Add(arrowData.CreateBarLine(new BarPointData
            {
                BarIndex = index,
                YValue = actionStep.Price,
                Fill = getBrushFromPredicate(isBuyStep),
                Stroke = getBrushFromPredicate(isBuyStep),
                StrokeThickness = StrokeThickness,
                Opacity = Opacity
            }, ind, dashedLineStroke));


            // The stop line starts earlier by the gap between the step's bar and its stop-loss
            // bar. For example, index 40, step bar 100 and stop bar 95 give a start of 35. It ends
            // at the same ind as the entry line and is drawn at half opacity.
            if (ViewIndicator.Indicator.ShowStopLevel)
            {
                //Add the extra active market markers
                uiElements.Add(arrowData.CreateBarLine(new BarPointData
                {
                    BarIndex = index - (actionStep.BarIndex - actionStep.StopLossBarIndex),
                    YValue = actionStep.StopLoss,
                    Fill = getBrushFromPredicate(isBuyStep),
                    Stroke = getBrushFromPredicate(isBuyStep),
                    StrokeThickness = StrokeThickness,
                    Opacity = Opacity / 2
                }, ind, solidLineStroke));
            }

            return uiElements;
        }
    }
}
