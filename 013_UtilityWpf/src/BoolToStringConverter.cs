namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// The parameter holds the two texts as "true text|false text". True gives the first, false
    /// and null the second. A non-bool value or a parameter without '|' gives Binding.DoNothing.
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var choice = Choose(value, parameter);
            return choice ?? Binding.DoNothing;
        }

        /// <summary>
        /// Picks the true or false part of a "true|false" parameter, or null when the value is no
        /// bool or the parameter has no two parts. Shared by the bool converters.
        /// </summary>
        internal static string? Choose(object? value, object? parameter)
        {
            if (value != null && value is not bool)
                return null;
            if (parameter is not string text)
                return null;
            var parts = text.Split('|');
            if (parts.Length != 2)
                return null;
            return value is true ? parts[0] : parts[1];
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
