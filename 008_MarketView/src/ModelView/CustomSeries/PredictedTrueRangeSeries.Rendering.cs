namespace ModelView.CustomSeries
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using BusinessServer;
    using Infragistics.Controls.Charts;
    using MarketView;
    using ModelView.Models;
    using Shared;
    using Utility.Helpers;

    public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        /// <summary>
        /// This is the colour of the upward lines and marks, the counterpart of DownBrush.
        /// </summary>
        public static readonly DependencyProperty UpBrushProperty = DependencyProperty.Register(nameof(UpBrush), typeof(Brush), typeof(PredictedTrueRangeSeries), new PropertyMetadata(Brushes.Green));

        public Brush UpBrush
        {
            get { return (Brush)GetValue(UpBrushProperty); }
            set { SetValue(UpBrushProperty, value); }
        }

        /// <summary>
        /// Level labels: the given size and brush, bold or not.
        /// </summary>
        private sealed class BoldableLabelFormatter
        {
            public double FontSize { get; set; } = 12;
            public bool IsBold { get; set; }
            public Brush Foreground { get; set; }

            public void ApplyBoldableStyle(TextBlock text)
            {
                text.FontSize = FontSize;
                text.FontWeight = IsBold ? FontWeights.Bold : FontWeights.Normal;
                text.Foreground = Foreground;
            }
        }

        /// <summary>
        /// Move labels: the label over a move's high is bold, the one under its low is not.
        /// </summary>
        private sealed class AlternatingLabelFormatter
        {
            public Brush Foreground { get; set; }

            public void ApplyFirstStyle(TextBlock text)
            {
                text.Foreground = Foreground;
                text.FontWeight = FontWeights.Bold;
            }

            public void ApplySecondStyle(TextBlock text)
            {
                text.Foreground = Foreground;
                text.FontWeight = FontWeights.Normal;
            }
        }

        /// <summary>
        /// The bubble on the last bar: its caption in the bubble's brush, the value inside the
        /// bubble in white.
        /// </summary>
        private sealed class BrushLabelFormatter
        {
            public Brush Foreground { get; set; }
            public double FontSize { get; set; } = 12;
            public double AltFontSize { get; set; } = 12;

            public void ApplyBrushStyle(TextBlock text)
            {
                text.Foreground = Foreground;
                text.FontSize = FontSize;
            }

            public void ApplyAltStyle(TextBlock text)
            {
                text.Foreground = Brushes.White;
                text.FontSize = AltFontSize;
                text.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// The result label beside a bar's markers.
        /// </summary>
        private sealed class LabelStyle
        {
            public Brush Foreground { get; set; }
            public double FontSize { get; set; } = 12;

            public void ApplyValueStyle(TextBlock text)
            {
                text.Foreground = Foreground;
                text.FontSize = FontSize;
            }
        }

        /// <summary>
        /// Tests a bar against one past year's move: it belongs to the move's month, or falls on the
        /// move's first day.
        /// </summary>
        private sealed class MoveFilter
        {
            public PredictedTrueRangeSeries Series;
            public PredictedTrueRangeMove Move;

            internal bool MatchesMove(IBar bar) => bar.StartTime >= Move.StartDate && bar.StartTime < Move.StartDate.AddMonths(1);

            internal bool MatchesMoveAlt(IBar bar) => bar.EndTime > Move.StartDate && bar.StartTime < Move.StartDate.AddMonths(1);

            internal bool IsSameDayAsMove(IBar bar) => bar.StartTime.Date == Move.StartDate.Date;
        }

        /// <summary>
        /// Bar readers shared by the queries of this series.
        /// </summary>
        private sealed class DelegateCache
        {
            public static readonly DelegateCache Instance = new DelegateCache();

            internal float ReadLowPrice(IBar bar) => bar.LowPrice;
            internal float ReadHighPrice(IBar bar) => bar.HighPrice;
            internal float ReadLowValue(IBar bar) => bar.Low;
            internal float ReadHighValue(IBar bar) => bar.High;
            internal bool HasNonNullCloseFlag(IBar bar) => bar != null && !float.IsNaN(bar.Close);
            internal bool IsNotNullBar(IBar bar) => bar != null;
        }

        /// <summary>
        /// State of the level-line sequence that MoveNext (PredictedTrueRangeSeries.LevelLines) steps through.
        /// </summary>
        private sealed partial class FrameworkElementIterator
        {
            private int state;
            private readonly int initialThreadId;
            private FrameworkElement currentElement;
            public PredictedTrueRangeSeries Owner;
            public ChartViewModel2 chart;
            public PredictedTrueRangeResult result;
            public bool showLabels;
            private List<IBar> bars;
            private ScalerParams scalerParams;
            private double leftEdge, rightEdge, entryY, exitY, midY, highY, lowY, closeMidY;
            private Brush lineBrush;
            private double lineThickness;
            private AnnotatedBarSlot[] placements;
            private int placementIndex;
            private AnnotatedBarSlot currentPlacement;

            public FrameworkElementIterator(int state)
            {
                this.state = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            IEnumerator<FrameworkElement> IEnumerable<FrameworkElement>.GetEnumerator()
            {
                if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    return this;
                }
                return new FrameworkElementIterator(0) { Owner = Owner, chart = chart, result = result, showLabels = showLabels };
            }

            IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<FrameworkElement>)this).GetEnumerator();

            void IDisposable.Dispose()
            {
            }
        }

        /// <summary>
        /// The move labels of GenerateVisuals: enumerates CreatePredictedTrueRangeElements for the
        /// result, bars and indicator it is given.
        /// </summary>
        private sealed class PredictedTrueRangeElementsIterator : IEnumerable<UIElement>
        {
            public PredictedTrueRangeElementsIterator(int state)
            {
            }

            public PredictedTrueRangeSeries Owner { get; set; }
            public IEnumerable<IBar> Bars { get; set; }
            public ViewIndicator Indicator { get; set; }
            public PredictedTrueRangeResult Result { get; set; }

            public IEnumerator<UIElement> GetEnumerator() => Owner.CreatePredictedTrueRangeElements(Result, Bars, Indicator).GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// The series' drawing, which RenderSeriesOverride starts: the level lines and their labels
        /// for the current month's prediction, the past years' move labels when
        /// ShowHistoricalPoints is set, and the bubble on the last bar. Nothing is drawn without a
        /// chart model, an indicator or a prediction.
        /// </summary>
        protected override IEnumerable<UIElement> CreateUIElements()
        {
            yAxis = GetYAxis();
            if (yAxis == null || indicator == null || !(DataContext is ChartViewModel2 chart))
                yield break;

            var result = chart.GetPredictedTrueRange(indicator)?.CurrentMonth;
            if (result == null)
                yield break;

            IEnumerable<FrameworkElement> levels = new FrameworkElementIterator(-2) { Owner = this, chart = chart, result = result, showLabels = true };
            foreach (var element in levels)
                yield return element;

            if (ShowHistoricalPoints)
            {
                var bars = chart.HistoryViewBars.WhereAssigned().Union(chart.FutureViewBars.WhereAssigned()).ToList();
                foreach (var element in GenerateVisuals(bars, indicator, result))
                    yield return element;
            }

            foreach (var element in GetMarker(chart))
                yield return element;
        }
    }
}
