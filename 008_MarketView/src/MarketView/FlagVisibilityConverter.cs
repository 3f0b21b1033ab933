/*
 * Collapses an element unless its first bound value is true, and any unset binding value collapses
 * it too. The second value must unbox as an int, but its number is discarded, so only the boolean
 * decides.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace MarketView
{
    internal sealed class FlagVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        public FlagVisibilityConverter() { }

        public static readonly FlagVisibilityConverter Default = new FlagVisibilityConverter();

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue shows up while a source is not yet resolved, so checking for it first
            // keeps the casts below from seeing it.
            if (values.Any(a => a == DependencyProperty.UnsetValue))
            {
                return Visibility.Collapsed;
            }

            (var alwaysOn, _) = ((bool)values[0], (int)values[1]);
            return alwaysOn ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
