namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// For a MultiBinding: true when every value is true. A value that is not a bool, such as an
    /// unset binding, counts as false; no values give false.
    /// </summary>
    public class AndConverter : IMultiValueConverter
    {
        public object Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
        {
            return values != null && values.Length > 0 && values.All(v => v is true);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
