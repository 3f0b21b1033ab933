namespace ModelView.CustomSeries
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using BusinessServer;
    using Infragistics.Controls.Charts;
    using MarketView;
    using ModelView.Models;
    using Shared;

    public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        /// <summary>
        /// State of the level-line sequence that MoveNext (PredictedTrueRangeSeries.7) steps through.
        /// </summary>
        private sealed partial class FrameworkElementIterator
        {
            private int state;
            private readonly int initialThreadId;
            private FrameworkElement currentElement;
            public PredictedTrueRangeSeries Owner;
            public ChartViewModel2 request;
            public PredictedTrueRangeResult result;
            public bool isAscending;
            private List<IBar> bars;
            private ScalerParams scalerParams;
            private double leftEdge, rightEdge, entryX, exitX, midX, highY, lowY, closeMidY;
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
                return new FrameworkElementIterator(0) { Owner = Owner, request = request, result = result, isAscending = isAscending };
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
    }
}
