using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Infragistics.Controls.Charts;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Small helpers the custom series share.
    /// </summary>
    internal static class SeriesExtensions
    {
        /// <summary>
        /// True for an empty rectangle or one with no width or no height.
        /// </summary>
        public static bool IsSizeZero(this Rect rect) => rect.IsEmpty || rect.Width == 0 || rect.Height == 0;

        /// <summary>
        /// False when either coordinate is NaN or infinite.
        /// </summary>
        public static bool IsValid(this Point point) => !double.IsNaN(point.X) && !double.IsInfinity(point.X) && !double.IsNaN(point.Y) && !double.IsInfinity(point.Y);

        public static void SetValue(ref this Point point, double x, double y)
        {
            point.X = x;
            point.Y = y;
        }

        /// <summary>
        /// A copy of the brush at the given opacity; the brush itself is left as it is.
        /// </summary>
        public static T WithOpacity<T>(this T brush, double opacity) where T : Brush
        {
            var copy = (T)brush.Clone();
            copy.Opacity = opacity;
            return copy;
        }

        /// <summary>
        /// Redraws the series whose property changed.
        /// </summary>
        public static void SchedulePropertyUpdated(this DependencyObject series) => (series as Series)?.RenderSeries(false);

        /// <summary>
        /// Clips a drawn shape to the series' own clip area.
        /// </summary>
        public static Binding AreaClipBinding(this Series series) => new Binding(nameof(UIElement.Clip)) { Source = series };
    }
}
