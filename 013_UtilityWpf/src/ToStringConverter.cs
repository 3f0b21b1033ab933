namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Turns the value into text. A string parameter is used as the format of a formattable value,
    /// e.g. "N2" or "yyyy-MM-dd". Null stays null.
    /// </summary>
    public class ToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is IFormattable formattable && parameter is string format)
                return formattable.ToString(format, culture);
            return value?.ToString();
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
