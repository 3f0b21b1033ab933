using System.Windows.Media;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Frozen brushes, fit for use as dependency property defaults.
    /// </summary>
    internal static class BrushCreator
    {
        public static SolidColorBrush CreateSolid(byte red, byte green, byte blue)
        {
            var brush = new SolidColorBrush(Color.FromRgb(red, green, blue));
            brush.Freeze();
            return brush;
        }
    }
}
