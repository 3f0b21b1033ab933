namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Utility.Helpers;

    /// <summary>
    /// The reverse of HasValueToVisibilityConverter: an empty value is Visible, and any other value
    /// gets the Visibility named by the parameter, defaulting to Collapsed.
    /// </summary>
    public class NoValueToVisibilityConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var targetVisibility = ((string?)parameter ?? "Collapsed").ParseEnum(Visibility.Collapsed);
            if (HasValueToBoolConverter.IsEmpty(value))
                return Visibility.Visible;
            return targetVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
