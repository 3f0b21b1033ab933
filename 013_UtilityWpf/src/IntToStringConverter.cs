namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// The parameter lists texts by number as "text for 0|text for 1|...". A number outside the
    /// list, or no parameter, gives the number itself as text; a non-int value gives
    /// Binding.DoNothing.
    /// </summary>
    public class IntToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not int number)
                return Binding.DoNothing;
            return Choose(number, parameter) ?? number.ToString(culture);
        }

        /// <summary>
        /// The part of a '|'-separated parameter at index number, or null when there is none.
        /// Shared by the int converters.
        /// </summary>
        internal static string? Choose(int number, object? parameter)
        {
            if (parameter is not string text)
                return null;
            var parts = text.Split('|');
            return number >= 0 && number < parts.Length ? parts[number] : null;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
