/*
 * Shows the legend scroll controls unless the content is narrower than the viewport.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ModelView.Views
{
    public class CustomLegendScrollViewVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double viewPortWidth = (double)values[0];
            // The offset is cast but does not affect the result.
            _ = (double)values[1];
            double extentWidth = (double)values[2];
            // Equal widths give Visible.
            return extentWidth < viewPortWidth ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
