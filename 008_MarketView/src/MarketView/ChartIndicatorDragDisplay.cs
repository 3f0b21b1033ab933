using System.Windows.Controls;
using Shared;

namespace MarketView
{
    /// <summary>
    /// The marker a chart panel shows while a legend entry is dragged over it; Axis is the axis an
    /// indicator dropped there goes to (none: the indicator keeps its own).
    /// </summary>
    internal sealed class ChartIndicatorDragDisplay : ContentControl
    {
        public AxisType? Axis { get; set; }

        public void UpdateDisplay()
        {
            InvalidateVisual();
        }
    }
}
