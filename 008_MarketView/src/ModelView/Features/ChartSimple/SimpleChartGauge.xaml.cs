/*
 * Two gauge item shapes, Circle and Arrow; Circle is value zero.
 */
using Infragistics.Controls.Charts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ModelView.Features.ChartSimple
{
    public enum GaugeItemShape
    {
        Circle,
        Arrow
    }
}
