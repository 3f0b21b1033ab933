/*
 * Maps one or several bound values to a Visibility. The result is Visible when there is a value
 * and otherwise the Visibility named by the converter parameter; emptiness comes from
 * HasValueToBoolConverter.IsEmpty.
 */
namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using Utility.Helpers;

    public class HasValueToVisibilityConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A null parameter means "Collapsed"; a parameter that is not a string makes the cast
            // throw InvalidCastException.
            var targetVisibility = ((string?)parameter ?? "Collapsed").ParseEnum(Visibility.Collapsed);
            if (HasValueToBoolConverter.IsEmpty(value))
                return targetVisibility;
            return Visibility.Visible;
        }
        public object Convert(object[]? values, Type targetType, object? parameter, CultureInfo culture)
        {
            var targetVisibility = ((string?)parameter ?? "Collapsed").ParseEnum(Visibility.Collapsed);
            // One non-empty value is enough for Visible. A null array gives the target visibility,
            // and so does an empty one, because All is true when there are no items.
            if (values?.All(HasValueToBoolConverter.IsEmpty) ?? true)
                return targetVisibility;
            return Visibility.Visible;
        }

        /// <summary>
        /// Both ConvertBack forms throw, so these converters only fit one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
