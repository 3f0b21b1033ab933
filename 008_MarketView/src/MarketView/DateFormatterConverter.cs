using System;

namespace MarketView
{
    /// <summary>
    /// Picks the label step of a chart's time axis, so that date labels keep a readable distance
    /// at any plot width.
    /// </summary>
    internal sealed class DateFormatterConverter
    {
        private const double MinLabelSpacing = 80d;

        /// <summary>
        /// Number of categories (bars) on the axis; 0 when not known, which labels every bar.
        /// </summary>
        public int CategoryCount { get; set; }

        /// <summary>
        /// Categories between two labels for a plot of the given width; at least 1. For example,
        /// 200 bars on 800 pixels give 10 labels, one every 20 bars.
        /// </summary>
        public double ComputeStep(double width)
        {
            if (width <= 0 || CategoryCount <= 0)
                return 1d;

            var labels = Math.Max(1d, Math.Floor(width / MinLabelSpacing));
            return Math.Max(1d, Math.Ceiling(CategoryCount / labels));
        }
    }
}
