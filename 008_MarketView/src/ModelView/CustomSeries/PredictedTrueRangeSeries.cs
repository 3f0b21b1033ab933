/*
 * Draws a predicted true range indicator as a custom chart series and supplies the value range and
 * screen positions that drawing needs. SetIndicator must run first: it stores the view indicator
 * and its items by name, and GetMinMaxValue and GetBarLabel both read that stored indicator.
 * GetMinMaxValue asks the ChartViewModel2 data context for the indicator's two-month result and
 * turns it into padded axis bounds. GetResultPoint and TryFindResultRange match bars against a
 * prediction result. CreateAnnotation then places a measured element next to a matched point.
 */
using BusinessServer;
using Infragistics;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Utility.Wpf;
using Utility.Wpf.Helpers;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Plot the predicted true range on a time series graph.
    /// </summary>
    public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        /// <summary>
        /// Unbounded in both directions, the size WPF accepts for measuring an element at its
        /// natural size.
        /// </summary>
        private static Size AnySize = new Size(double.PositiveInfinity, double.PositiveInfinity);

        /// <summary>
        /// This property can change the color of the downward lines.
        /// </summary>
        public static readonly DependencyProperty DownBrushProperty = DependencyProperty.Register(nameof(DownBrush), typeof(Brush), typeof(PredictedTrueRangeSeries), new PropertyMetadata(Brushes.Red));

        /// <summary>
        /// This is the neutral color of the lines.
        /// </summary>
        public static readonly DependencyProperty NeutralBrushProperty = DependencyProperty.Register(nameof(NeutralBrush), typeof(Brush), typeof(PredictedTrueRangeSeries), new PropertyMetadata(Brushes.Gray));

        /// <summary>
        /// The property which manages the maximum high style.
        /// </summary>
        public static readonly DependencyProperty MaximumHighStyleProperty = DependencyProperty.Register(nameof(MaximumHighStyle), typeof(Style), typeof(PredictedTrueRangeSeries), new PropertyMetadata(default(Style)));

        /// <summary>
        /// The property which manages the maximum low style.
        /// </summary>
        public static readonly DependencyProperty MaximumLowStyleProperty = DependencyProperty.Register(nameof(MaximumLowStyle), typeof(Style), typeof(PredictedTrueRangeSeries), new PropertyMetadata(default(Style)));

        /// <summary>
        /// The property which manages the average high style.
        /// </summary>
        public static readonly DependencyProperty AverageHighStyleProperty = DependencyProperty.Register(nameof(AverageHighStyle), typeof(Style), typeof(PredictedTrueRangeSeries), new PropertyMetadata(default(Style)));

        /// <summary>
        /// The property which manages the average low style.
        /// </summary>
        public static readonly DependencyProperty AverageLowStyleProperty = DependencyProperty.Register(nameof(AverageLowStyle), typeof(Style), typeof(PredictedTrueRangeSeries), new PropertyMetadata(default(Style)));

        /// <summary>
        /// The property which manages the middle low style.
        /// </summary>
        public static readonly DependencyProperty MiddleLowStyleProperty = DependencyProperty.Register(nameof(MiddleLowStyle), typeof(Style), typeof(PredictedTrueRangeSeries), new PropertyMetadata(default(Style)));

        /// <summary>
        /// The property which manages the middle high style.
        /// </summary>
        public static readonly DependencyProperty MiddleHighStyleProperty = DependencyProperty.Register(nameof(MiddleHighStyle), typeof(Style), typeof(PredictedTrueRangeSeries), new PropertyMetadata(default(Style)));

        /// <summary>
        /// When set to true, will show historical points.
        /// </summary>
        public static readonly DependencyProperty ShowHistoricalPointsProperty = DependencyProperty.Register(nameof(ShowHistoricalPoints), typeof(bool), typeof(PredictedTrueRangeSeries), new PropertyMetadata(false));

        private PredictionRow highMarker;

        private PredictionRow lowMarker;

        private double maximumValue;

        private double minimumValue;

        private double averageValue;

        private int periodLength;

        private NumericYAxis yAxis;

        /// <summary>
        /// Assigned only by SetIndicator; while it is null, GetMinMaxValue returns NaN bounds.
        /// </summary>
        private ViewIndicator indicator;

        /// <summary>
        /// Rebuilt from the indicator's items on each SetIndicator call, keyed by item name.
        /// </summary>
        private Dictionary<string, ViewIndicatorItem> indicatorItems;

        public Brush DownBrush
        {
            get
            {
                return (Brush)GetValue(DownBrushProperty);
            }
            set
            {
                SetValue(DownBrushProperty, value);
            }
        }

        public Brush NeutralBrush
        {
            get
            {
                return (Brush)GetValue(NeutralBrushProperty);
            }
            set
            {
                SetValue(NeutralBrushProperty, value);
            }
        }

        public Style MaximumHighStyle
        {
            get
            {
                return (Style)GetValue(MaximumHighStyleProperty);
            }
            set
            {
                SetValue(MaximumHighStyleProperty, value);
            }
        }

        public Style MaximumLowStyle
        {
            get
            {
                return (Style)GetValue(MaximumLowStyleProperty);
            }
            set
            {
                SetValue(MaximumLowStyleProperty, value);
            }
        }

        public Style AverageHighStyle
        {
            get
            {
                return (Style)GetValue(AverageHighStyleProperty);
            }
            set
            {
                SetValue(AverageHighStyleProperty, value);
            }
        }

        public Style AverageLowStyle
        {
            get
            {
                return (Style)GetValue(AverageLowStyleProperty);
            }
            set
            {
                SetValue(AverageLowStyleProperty, value);
            }
        }

        public Style MiddleLowStyle
        {
            get
            {
                return (Style)GetValue(MiddleLowStyleProperty);
            }
            set
            {
                SetValue(MiddleLowStyleProperty, value);
            }
        }

        public Style MiddleHighStyle
        {
            get
            {
                return (Style)GetValue(MiddleHighStyleProperty);
            }
            set
            {
                SetValue(MiddleHighStyleProperty, value);
            }
        }

        public bool ShowHistoricalPoints
        {
            get
            {
                return (bool)GetValue(ShowHistoricalPointsProperty);
            }
            set
            {
                SetValue(ShowHistoricalPointsProperty, value);
            }
        }

        public PredictedTrueRangeSeries()
        {
        }

        /// <summary>
        /// Returns (min, max) for the vertical axis, each widened by 5% of the span, or NaN for
        /// both when no usable result exists.
        /// </summary>
        public ValueTuple<float, float> GetMinMaxValue()
        {
            float min = float.NaN;
            float max = float.NaN;
            ViewIndicator viewIndicator = indicator;
            if (viewIndicator != null)
            {
                if (base.DataContext is ChartViewModel2 chartViewModel)
                {
                    BusinessServer.PredictedTrueRangeTwoMonthsResult predictedTrueRangeTwoMonthsResult = chartViewModel.GetPredictedTrueRange(viewIndicator);
                    if (predictedTrueRangeTwoMonthsResult != null && viewIndicator.IsActive != false)
                    {
                        // The computed extremes are used only when both months are missing. If one
                        // month is present, only that month sets the range.
                        if (predictedTrueRangeTwoMonthsResult.CurrentMonth == null && predictedTrueRangeTwoMonthsResult.PreviousMonth == null)
                        {
                            ValueTuple<float, float> extremes = ComputeExtremes(chartViewModel);
                            min = extremes.Item1;
                            max = extremes.Item2;
                        }
                        else
                        {
                            if (predictedTrueRangeTwoMonthsResult.CurrentMonth != null)
                            {
                                max = predictedTrueRangeTwoMonthsResult.CurrentMonth.MaximumHighValue;
                                // The range runs from the maximum low to the maximum high, so the
                                // average and middle levels fall inside it.
                                min = predictedTrueRangeTwoMonthsResult.CurrentMonth.MaximumLowValue;
                            }
                            // The previous month only widens the range when the indicator parameter
                            // named by this lookup is true. Each bound is merged on its own, so a
                            // NaN left over from a missing current month is replaced rather than
                            // passed into Math.Max or Math.Min.
                            if (predictedTrueRangeTwoMonthsResult.PreviousMonth != null && viewIndicator.Indicator.GetParameterValue<bool>(ResourceStrings.Lookup(130252), false))
                            {
                                float previousHigh = predictedTrueRangeTwoMonthsResult.PreviousMonth.MaximumHighValue;
                                max = (float.IsNaN(max) ? previousHigh : Math.Max(previousHigh, max));
                                float previousLow = predictedTrueRangeTwoMonthsResult.PreviousMonth.MaximumLowValue;
                                min = (float.IsNaN(min) ? previousLow : Math.Min(previousLow, min));
                            }
                        }
                    }
                }
            }
            // Any path that leaves a bound NaN keeps both returned bounds NaN, because the padding
            // is NaN too. Example: current month high 150 and low 130, previous month high 155 and
            // low 128 with the parameter true, give max 155 and min 128. The pad is 27 × 0.05 =
            // 1.35, so the result is (126.65, 156.35).
            float pad = (max - min) * 0.05f;
            return new ValueTuple<float, float>(min - pad, max + pad);
        }

        internal void SetIndicator(ViewIndicator viewIndicator)
        {
            indicator = viewIndicator;
            // ToDictionary throws on two items with the same name or on a null name, so item names
            // must be unique and set.
            indicatorItems = viewIndicator.IndicatorItems.ToDictionary((ViewIndicatorItem i) => i.Name, (ViewIndicatorItem i) => i);
        }

        /// <summary>
        /// Builds a label that carries the look-back count only when the symbol has a name. For
        /// example, the parameter default of 5 gives "Exposure:5" and a blank symbol name gives
        /// "Exposure". It dereferences indicator, so SetIndicator must have run.
        /// </summary>
        private string GetBarLabel(ChartViewModel2 chartViewModel)
        {
            int lookBackBars = indicator.Indicator.GetParameterValue("MaxBackLookBars", 5);
            if (string.IsNullOrWhiteSpace(chartViewModel.Symbol.Name))
            {
                return "Exposure";
            }
            return String.Format("Exposure:{0}", lookBackBars);
        }

        private Ellipse CreateEllipse(double diameter)
        {
            // The ellipse is leased from a shared object pool instead of being constructed, and
            // only its size is set here.
            Ellipse ellipse = ReusableObjectManager.LeaseObject<Ellipse>();
            ellipse.Width = diameter;
            ellipse.Height = diameter;
            return ellipse;
        }

        /// <summary>
        /// Prefers the series' own axis. Otherwise it falls back to the default axis of the
        /// enclosing ChartPanel's region. It returns null when neither exists, because the lookup
        /// chain is null-conditional.
        /// </summary>
        private NumericYAxis GetYAxis()
        {
            NumericYAxis numericYAxis = base.YAxis;
            if (numericYAxis == null)
            {
                numericYAxis = DependencyObjectHelper.FindParent<ChartPanel>(this)?.ChartRegionModel?.DefaultYAxis;
            }
            return numericYAxis;
        }

        /// <summary>
        /// Positions an element to the left of x with a 4-pixel gap, raised by 2 pixels. When
        /// placeBelow is true, its top sits at y. Otherwise, its bottom sits at y. DesiredSize is
        /// zero until the element has been measured, so the caller must measure it first. Example:
        /// a 40×12 element at x 200, y 100, placed above, gives Rect(156, 86, 40, 12).
        /// </summary>
        private AnnotatedBarSlot CreateAnnotation(FrameworkElement element, double xValue, double x, double y, bool placeBelow)
        {
            double top = placeBelow ? y : (y - element.DesiredSize.Height);
            return new AnnotatedBarSlot
            {
                Element = element,
                Placement = new Rect(x - element.DesiredSize.Width - 4.0, top - 2.0, element.DesiredSize.Width, element.DesiredSize.Height),
                Value = new Point(xValue, y)
            };
        }

        /// <summary>
        /// Returns null when the bar is null, when the move is neither bullish nor bearish, or when
        /// the bar did not reach the relevant average level. Otherwise, it returns the bar's
        /// extreme in screen coordinates together with the placeBelow flag that CreateAnnotation
        /// expects.
        /// </summary>
        private ValueTuple<bool, Point>? GetResultPoint(Shared.IBar bar, int barIndex, BusinessServer.PredictedTrueRangeResult result)
        {
            // Both scalers use the viewer's current window and viewport and honour each axis'
            // inversion, so the points match what is drawn. The y scaler reads the yAxis field,
            // which must be set before this call.
            ScalerParams xParams = new ScalerParams(base.SeriesViewer.ActualWindowRect, base.Viewport, base.XAxis.IsInverted);
            ScalerParams yParams = new ScalerParams(base.SeriesViewer.ActualWindowRect, base.Viewport, yAxis.IsInverted);
            // Bullish results mark the bar high only when it reaches the average high. The bool is
            // false for these marks, which are placed above the point.
            if (result.Move == BusinessServer.PredictedTrueRangeResultType.Bullish && bar != null)
            {
                if (!double.IsNaN(bar.High) && bar.High >= result.AverageHighValue)
                {
                    return new ValueTuple<bool, Point>(false, new Point(base.XAxis.GetScaledValue(barIndex, xParams), yAxis.GetScaledValue(bar.High, yParams)));
                }
            }
            // Bearish results mark the bar low only when it reaches the average low. The bool is true
            // for these marks, which are placed below the point.
            if (result.Move == BusinessServer.PredictedTrueRangeResultType.Bearish && bar != null)
            {
                if (!double.IsNaN(bar.Low) && bar.Low <= result.AverageLowValue)
                {
                    return new ValueTuple<bool, Point>(true, new Point(base.XAxis.GetScaledValue(barIndex, xParams), yAxis.GetScaledValue(bar.Low, yParams)));
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the bars from newest to oldest and finds the newest contiguous run that IsInResult
        /// accepts. firstIndex is the oldest index in that run and count is the run's length.
        /// Example: for six bars where only indices 2, 3 and 4 match, the walk passes 5 and
        /// collects 4, 3 and 2. It then stops at 1, giving firstIndex 2 and count 3.
        /// </summary>
        private bool TryFindResultRange(IEnumerable<Shared.IBar> bars, BusinessServer.PredictedTrueRangeResult result, out int firstIndex, out int count, out int lookForwardIndex)
        {
            firstIndex = -1;
            count = 0;
            lookForwardIndex = -1;
            // Count and ElementAt index into the sequence on each use, so the sequence must give
            // the same items each time it is enumerated.
            for (int i = bars.Count() - 1; i >= 0; i--)
            {
                // Null elements fail this type test and are skipped without ending a run that has
                // already started.
                if (bars.ElementAt(i) is Shared.IBar bar)
                {
                    if (bar is DataModel.LookForwardBar)
                    {
                        // Each LookForwardBar reached overwrites this index, so it ends as the
                        // oldest look-forward bar seen before the walk stops. It stays -1 when
                        // none is reached.
                        lookForwardIndex = i;
                    }
                    if (IsInResult(bar, result))
                    {
                        count++;
                        firstIndex = i;
                    }
                    else if (firstIndex != -1)
                    {
                        // Once a run has started, the first non-matching bar ends the search, so
                        // older matching runs are ignored.
                        break;
                    }
                }
            }
            // False means no bar matched; in that case count is 0 and both indices stay -1.
            return firstIndex != -1;
        }
    }
}
