/*
 * Turns a Thickness into its string form for one-way display bindings.
 */
namespace MarketView
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    class ThicknessConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or one that is not a Thickness makes the unboxing throw.
            Thickness current = (Thickness)value;
            return current.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
