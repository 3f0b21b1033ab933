/*
 * Assembly-internal crosshair modes; None is zero and therefore the default.
 */
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Features.ChartSimple
{
    internal enum CrosshairMode
    {
        None,
        ShowAll,
        VerticalOnly,
        HorizontalOnly
    }
}
