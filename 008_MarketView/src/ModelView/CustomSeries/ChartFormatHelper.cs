using System.Windows.Media;
using static TaldaDex.Code.ZigZagHarmonicPatterns;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Line formats for pattern drawings.
    /// </summary>
    internal static class ChartFormatHelper
    {
        /// <summary>
        /// Forecast patterns are drawn dashed; completed ones solid (null dash array).
        /// </summary>
        public static DoubleCollection GetDashArray(HarmonicPatternTypes patternTypes, int direction, bool predicted)
        {
            return predicted ? new DoubleCollection { 4, 4 } : null;
        }
    }
}
