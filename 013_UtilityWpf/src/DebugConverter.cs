namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Passes the value through unchanged in both directions and writes it to the debug output,
    /// prefixed by the parameter, so a binding's values can be watched.
    /// </summary>
    public class DebugConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            System.Diagnostics.Debug.WriteLine($"{parameter} Convert: {value ?? "null"} -> {targetType}");
            return value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            System.Diagnostics.Debug.WriteLine($"{parameter} ConvertBack: {value ?? "null"} -> {targetType}");
            return value;
        }
    }
}
