/*
 * Defines an attached property that holds a ChartOverlay on a chart, so that assigning it detaches
 * the previous overlay and attaches the new one.
 */
using System.Windows;
using Infragistics.Controls.Charts;

namespace MarketView
{
    /// <summary>
    /// Attaches a chart overlay to a XamDataChart.
    /// </summary>
    internal sealed class XamDataChartBehavior : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            ResourceStrings.Lookup(73114),
            typeof(ChartOverlay),
            typeof(XamDataChartBehavior),
            new PropertyMetadata(null, (d, e) => OnValueChanged(d as XamDataChart, e.OldValue as ChartOverlay, e.NewValue as ChartOverlay)));

        public XamDataChartBehavior()
        {
        }

        public static ChartOverlay GetValue(DependencyObject target)
        {
            return target.GetValue(ValueProperty) as ChartOverlay;
        }

        public static void SetValue(DependencyObject target, ChartOverlay behavior)
        {
            target.SetValue(ValueProperty, behavior);
        }

        /// <summary>
        /// The old overlay is detached before the new one is attached, and clearing the value to
        /// null only detaches.
        /// </summary>
        private static void OnValueChanged(XamDataChart chart, ChartOverlay oldValue, ChartOverlay newValue)
        {
            if (chart != null)
            {
                if (oldValue != null)
                {
                    oldValue.Detach(chart);
                }
                if (newValue != null)
                {
                    newValue.Attach(chart);
                }
            }
        }
    }
}
