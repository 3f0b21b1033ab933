using System;
using System.Globalization;
using System.Windows.Data;

namespace MarketView
{
    /// <summary>
    /// A value converter made of two functions; a missing function hands the value on unchanged.
    /// </summary>
    internal sealed class DelegateConverter : IValueConverter
    {
        private readonly Func<object, CultureInfo, object> convert;
        private readonly Func<object, CultureInfo, object> convertBack;

        public DelegateConverter(Func<object, CultureInfo, object> convert, Func<object, CultureInfo, object> convertBack)
        {
            this.convert = convert;
            this.convertBack = convertBack;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            convert == null ? value : convert(value, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            convertBack == null ? value : convertBack(value, culture);
    }
}
