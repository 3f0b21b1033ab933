/*
 * Lets code reach a view's crosshair canvas and plot panel through one interface.
 */
using System.Windows;
using System.Windows.Controls;

namespace MarketView
{
    internal interface ICrosshairPlotView
    {
        Canvas CrosshairCanvas { get; }

        FrameworkElement PlotPanel { get; }
    }
}
