using System.Collections.Generic;
using Shared;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// The value ranges of one chart region's left and right axes and the indicators plotted in
    /// that region, from which the ranges are worked out.
    /// </summary>
    internal sealed class AxisRangeSet
    {
        private readonly List<ViewIndicator> indicators = new List<ViewIndicator>();

        public AxisRangeSet(Region region)
        {
            Region = region;
        }

        public Region Region { get; }

        public ValueRange Left { get; } = new ValueRange();

        public ValueRange Right { get; } = new ValueRange();

        public IEnumerable<ViewIndicator> Indicators => indicators;

        /// <summary>
        /// The range of the given axis; the right axis's for Right, otherwise the left one's.
        /// </summary>
        public ValueRange GetAxisRange(AxisType axisType) => axisType == AxisType.Right ? Right : Left;

        /// <summary>
        /// Takes the indicator into the region, so the ranges are worked out again with it.
        /// </summary>
        public void Stale(ViewIndicator indicator)
        {
            if (!indicators.Contains(indicator))
                indicators.Add(indicator);
        }

        public void RemoveIndicator(ViewIndicator indicator)
        {
            indicators.Remove(indicator);
        }

        public void Reset()
        {
            indicators.Clear();
            Left.Min = Left.Max = 0d;
            Right.Min = Right.Max = 0d;
        }
    }
}
