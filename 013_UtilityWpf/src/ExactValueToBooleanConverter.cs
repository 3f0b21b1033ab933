namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Compares the value to the parameter. With true, Convert returns whether they are equal
    /// (EqualsTo); with false, whether they differ (NotEqualsTo).
    /// </summary>
    public class ExactValueToBooleanConverter : IValueConverter
    {
        private readonly bool _whenEqual;

        public ExactValueToBooleanConverter(bool whenEqual)
        {
            _whenEqual = whenEqual;
        }

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return IsEqual(value, parameter) == _whenEqual;
        }

        /// <summary>
        /// Equal objects match, and so do values whose invariant text is the same, since a XAML
        /// parameter arrives as a string: 3 matches "3" and an enum value matches its name.
        /// </summary>
        public static bool IsEqual(object? value, object? parameter)
        {
            if (Equals(value, parameter))
                return true;
            if (value == null || parameter == null)
                return false;
            return string.Equals(
                System.Convert.ToString(value, CultureInfo.InvariantCulture),
                System.Convert.ToString(parameter, CultureInfo.InvariantCulture),
                StringComparison.Ordinal);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
