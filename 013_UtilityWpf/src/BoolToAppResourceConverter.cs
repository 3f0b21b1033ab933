namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// The parameter holds two resource keys as "true key|false key"; the resource found under the
    /// chosen key in the application's resources is returned. A missing key or no running
    /// application gives Binding.DoNothing.
    /// </summary>
    public class BoolToAppResourceConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return FindResource(BoolToStringConverter.Choose(value, parameter));
        }

        /// <summary>
        /// The application resource under key, or Binding.DoNothing. Shared by the resource
        /// converters.
        /// </summary>
        internal static object FindResource(string? key)
        {
            if (key == null)
                return Binding.DoNothing;
            return Application.Current?.TryFindResource(key) ?? Binding.DoNothing;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
