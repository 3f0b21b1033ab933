namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Gives the first Visibility when the value equals the parameter and the second otherwise,
    /// with the same equality as ExactValueToBooleanConverter.
    /// </summary>
    public class ExactValueToVisibilityConverter : IValueConverter
    {
        private readonly Visibility _whenEqual;
        private readonly Visibility _otherwise;

        public ExactValueToVisibilityConverter(Visibility whenEqual, Visibility otherwise)
        {
            _whenEqual = whenEqual;
            _otherwise = otherwise;
        }

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return ExactValueToBooleanConverter.IsEqual(value, parameter) ? _whenEqual : _otherwise;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
