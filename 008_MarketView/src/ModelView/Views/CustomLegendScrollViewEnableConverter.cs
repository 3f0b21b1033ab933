/*
 * Decides whether a legend scroll arrow is enabled from the viewport width, horizontal offset and
 * extent width. "Right" stays enabled while content remains past the viewport, "Left" while the
 * offset is above zero, and any other parameter gives true.
 */
using System;
using System.Windows.Data;

namespace ModelView.Views
{
    public class CustomLegendScrollViewEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var viewPortWidth = (double)values[0];
            var offsetX = (double)values[1];
            var extentWidth = (double)values[2];
            var enable = true;
            if ("Right".Equals((string)parameter))
            {
                // Example: viewport 300, offset 200, extent 500 gives 500 < 499.999999, which is
                // false, so the arrow is disabled.
                enable = offsetX + viewPortWidth < (extentWidth - 0.000001);
            }
            else if ("Left".Equals((string)parameter))
            {
                enable = offsetX > 0;
            }
            return enable;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
