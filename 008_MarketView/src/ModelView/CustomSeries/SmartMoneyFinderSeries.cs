/*
 * Draws wave-break annotations on a chart series for data points whose attached strategy steps
 * include a wave break: an arrow at the Heikin-Ashi high or low, a dashed entry-price line and,
 * when an indicator object is present, a take-profit line. CreateUIElements filters the bound
 * ComputedValueHolder items and points the shared SpotAnnotationRenderer at the current axes and
 * viewport. It then passes each wave-break step to the builder methods and yields the collected
 * shapes. The renderer's axis and scaler settings must be set before any shape is created, because
 * every shape is positioned through them.
 */
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Media;
using Utility;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    public class SmartMoneyFinderSeries : BullishBearishSeries
    {
        #region Member Variables

        /// <summary>
        /// Extra-value key read from the last data point to get the bar number used as the fallback
        /// line start.
        /// </summary>
        private const string LastBarNumberKey = "LastBarNumber";

        private SpotAnnotationRenderer _annotationRenderer;
        private DoubleCollection _lineDashArray;
        private DoubleCollection _dotsDashArray;
        /// <summary>
        /// Its Indicator decides whether every wave-break point is drawn or only the last one, and
        /// whether the take-profit line is added.
        /// </summary>
        internal ViewIndicator ViewIndicator { get; set; }

        #endregion Member Variables

        #region Constructor
        public SmartMoneyFinderSeries()
            : base()
        {
            // A 3-on, 3-off dash pattern, used for the entry-price line.
            DoubleCollection dotted = new DoubleCollection();
            dotted.Add(3);
            dotted.Add(3);

            _lineDashArray = dotted;

            // A 1,1,1,1 dash pattern, used for the take-profit line.
            DoubleCollection line = new DoubleCollection();
            line.Add(1);
            line.Add(1);
            line.Add(1);
            line.Add(1);

            _dotsDashArray = line;

            _annotationRenderer = new SpotAnnotationRenderer()
            {
                ArrowMeasurements = new ArrowMeasurements()
                {
                    DistanceFromSpot = 2,
                    ArrowHeight = 7,
                    ArrowEdge = 4,
                    SquareWidth = 16,
                    SquareHeight = 20
                },
                TriangleMeasurements = new TriangleMeasurements()
                {
                    DistanceFromSpot = 5,
                    Width = 5,
                    Height = 10
                }
            };
        }

        public const int HEIKIN_ASHI_ACTION_SERIES_INDEX = 1;
        public const int HEIKIN_ASHI_HIGH_SERIES_INDEX = 0;
        public const int HEIKIN_ASHI_LOW_SERIES_INDEX = 1;
        public const string HEIKIN_ASHI_HIGH_SERIES_KEY = "HA_High";
        public const string HEIKIN_ASHI_LOW_SERIES_KEY = "HA_Low";

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // Only ComputedValueHolder sources are handled; any other source yields no elements.
            var elements = ItemsSource as IEnumerable<ComputedValueHolder>;
            if (elements.IsNone())
                yield break;
            // Nothing is drawn until the Y axis has a non-zero range on both ends.
            if (YAxis != null
                && YAxis.MaximumValue != 0
                && YAxis.MinimumValue != 0)
            {
                // Keeps each point's original position so shapes can be placed by bar index after
                // filtering.
                var itemWithIndexes = elements
                    .Select((e, i) => new { DataPoint = e, Index = i })
                    .Where(x => x.DataPoint.HasExtraValue(StrategyStep.EXTRA)
                        && x.DataPoint[StrategyStep.EXTRA] is IEnumerable<StrategyStep> pointSteps
                        && pointSteps.IsAny(s => s.ActionType.IsWaveBreak()));

                if (itemWithIndexes.IsNone())
                    yield break;

                // For any indicator that is not an AlgoIndicator, only the most recent wave-break
                // point is annotated.
                if (!ViewIndicator.Indicator.IsA<AlgoIndicator>())
                {
                    itemWithIndexes = ValueHelper.AsList(itemWithIndexes.Last());
                }

                // Must run before shape creation so the renderer maps values with the current
                // window and viewport.
                AddAxesToXamDataChartIfRequired();
                int lastBarNumber = elements.Last().GetExtraValue<int>(LastBarNumberKey);
                var result = new List<UIElement>();

                foreach (var i in itemWithIndexes)
                {
                    if (!i.DataPoint.HasExtraValue(StrategyStep.EXTRA))
                    {
                        continue;
                    }

                    var steps = i.DataPoint[StrategyStep.EXTRA] as IEnumerable<StrategyStep>;
                    if (steps.IsNone())
                    {
                        continue;
                    }
                    steps.ForEach(x =>
                    {
                        if (!x.ActionType.IsWaveBreak()) { return; }

                        // The point count and the last bar number are passed as margin and offset,
                        // which set the line start when a step has no seed step.
                        var uiElements = CreateUIElementsForStrategyStepAsWaveBreak(i.DataPoint, x, i.Index, elements.Count(), lastBarNumber);
                        if (uiElements.IsAny())
                            result.AddRange(uiElements);
                    });
                }

                foreach (UIElement element in result)
                {
                    yield return element;
                }
            }
            yield break;
        }

        private void AddAxesToXamDataChartIfRequired()
        {
            _annotationRenderer.XAxis = XAxis;
            _annotationRenderer.YAxis = YAxis;
            _annotationRenderer.ScalerX = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, XAxis.IsInverted);
            _annotationRenderer.ScalerY = new ScalerParams(SeriesViewer.ActualWindowRect, Viewport, YAxis.IsInverted);
        }

        private List<UIElement> CreateUIElementsForStrategyStepAsWaveBreak(ComputedValueHolder dataPoint, StrategyStep stepAsWaveBreak, int barIndex, int margin, int offset)
        {
            if (!stepAsWaveBreak.ActionType.IsWaveBreak())
            {
                // Non-wave-break steps yield null rather than an empty list.
                return default;
            }

            return CreateWaveBreakUIElements(dataPoint, barIndex, margin, offset, stepAsWaveBreak);
        }

        /// <summary>
        /// Bearish steps use NegativeBrush and bullish steps use PositiveBrush.
        /// </summary>
        private Brush GetBrush(bool isBullish) => !isBullish ? NegativeBrush : PositiveBrush;

        private List<UIElement> CreateWaveBreakUIElements(ComputedValueHolder dataPoint, int barIndex, int margin, int offset, StrategyStep stepAsWaveBreak)
        {
            bool isBullish = stepAsWaveBreak.ActionType == TradeAction.Bullish;

            var elements = new List<UIElement>();

            StrategyStep seedStep = stepAsWaveBreak.GetSeedStep();
            // Start bar of the lines. Without a seed step it is margin + offset; otherwise it goes
            // back from the bar by the difference in stop-loss values. For example, bar 50 with
            // step StopLoss 12 and seed StopLoss 4 gives x1 = 42.
            int x1 = seedStep == null
                ? margin + offset
                : barIndex - (stepAsWaveBreak.StopLoss - seedStep.StopLoss);

            // Bullish arrows sit at the Heikin-Ashi high and bearish ones, drawn inverted, at the
            // low. A missing or unparsable value becomes 0.
            elements.Add(_annotationRenderer.CreateArrowShape(new BarPointData
            {
                BarIndex = barIndex,
                YValue = isBullish ? StringHelper.To<float>(dataPoint[AlgoIndicator.HEIKIN_ASHI_HIGH_SERIES_KEY], 0f) : StringHelper.To<float>(dataPoint[AlgoIndicator.HEIKIN_ASHI_LOW_SERIES_KEY], 0f),
                Fill = GetBrush(isBullish),
                Stroke = GetBrush(isBullish),
                Inverted = !isBullish
            }));

            elements.Add(_annotationRenderer.CreateBarLine(new BarPointData
            {
                BarIndex = barIndex,
                YValue = stepAsWaveBreak.EntryPrice,
                Fill = GetBrush(isBullish),
                Stroke = GetBrush(isBullish),
                StrokeThickness = OrderBodyThickness,
                Opacity = OrderBodyWidth
            }, x1, _lineDashArray));

            // Without an indicator object, only the arrow and the entry line are returned.
            if (!ViewIndicator.Indicator.IsNotNull())
            {
                return elements;
            }


            // Take-profit line end bar is barIndex minus (StopLoss - RetracementPercentage). For
            // example, 50 - (12 - 2) = 40. It is drawn at half the entry line's opacity.
            elements.Add(_annotationRenderer.CreateBarLine(new BarPointData
            {
                BarIndex = barIndex - (stepAsWaveBreak.StopLoss - stepAsWaveBreak.RetracementPercentage),
                YValue = stepAsWaveBreak.OriginalTakeProfit,
                Fill = GetBrush(isBullish),
                Stroke = GetBrush(isBullish),
                StrokeThickness = OrderBodyThickness,
                Opacity = OrderBodyWidth / 2d
            }, x1, _dotsDashArray));

            return elements;
        }

        #endregion Constructor
    }
}
