using System.Windows.Controls;

namespace MarketView
{
    /// <summary>
    /// A chart surface that holds gauges: the canvas they are drawn on, and whether they are scaled
    /// to fit it.
    /// </summary>
    internal interface ChartControl
    {
        Canvas DrawingCanvas { get; }

        bool AutoFitControls { get; }
    }
}
