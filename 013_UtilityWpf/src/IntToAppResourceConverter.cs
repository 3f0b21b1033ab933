namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// The parameter lists resource keys by number as "key for 0|key for 1|..."; the application
    /// resource under the chosen key is returned. A number outside the list, a missing resource
    /// or a non-int value gives Binding.DoNothing.
    /// </summary>
    public class IntToAppResourceConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not int number)
                return Binding.DoNothing;
            return BoolToAppResourceConverter.FindResource(IntToStringConverter.Choose(number, parameter));
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
