using System.Windows.Media;

namespace Themes
{
    /// <summary>
    /// One choice of the crosshair's line: its name and the dash pattern it draws with (null draws a
    /// solid line).
    /// </summary>
    public sealed class CrosshairLineType
    {
        public string Text { get; set; }

        public DoubleCollection Value { get; set; }
    }
}
