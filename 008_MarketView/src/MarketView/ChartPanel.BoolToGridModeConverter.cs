/*
 * Maps a bool binding value onto the Infragistics chart GridMode, so a flag can switch chart
 * gridlines on or off through one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Infragistics.Controls.Charts;

namespace MarketView
{
    internal sealed partial class ChartPanel : UserControl, RegionChartControl, ChartControl, ICrosshairPlotView, IComponentConnector
    {
        private sealed class BoolToGridModeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // True draws gridlines behind the series and false hides them; a null or non-bool
                // value fails the unboxing cast and throws.
                return (bool)value ? GridMode.BehindSeries : GridMode.None;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The mapping works one way only, so a two-way binding would throw here.
                throw new NotSupportedException();
            }
        }
    }
}
