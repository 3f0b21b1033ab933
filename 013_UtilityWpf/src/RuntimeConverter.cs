/*
 * Wraps plain delegates as an IValueConverter so conversions can be supplied in code. Each
 * direction calls its delegate with only the value and the culture, so targetType and parameter
 * are ignored. A direction without a delegate returns Binding.DoNothing.
 */
namespace Utility.Wpf
{
    using System;
    using System.Collections.Concurrent;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Utility.Helpers;

    public class RuntimeConverter : IValueConverter
    {
        private readonly Func<object?, CultureInfo, object?>? _converter;
        private readonly Func<object?, CultureInfo, object?>? _converterBack;

        /// <summary>
        /// converterBack defaults to null, which leaves ConvertBack returning Binding.DoNothing so
        /// the source is never updated.
        /// </summary>
        public RuntimeConverter(
            Func<object?, CultureInfo, object?>? converter,
            Func<object?, CultureInfo, object?>? converterBack = null)
        {
            _converter = converter;
            _converterBack = converterBack;
        }

        public object? Convert(
            object? value,
            Type targetType, object? parameter, CultureInfo culture)
        {
            if (_converter == null)
                return Binding.DoNothing;

            // Whatever the delegate returns, including null or Binding.DoNothing, goes straight
            // back to the binding.
            return _converter.Invoke(value, culture);
        }

        public object? ConvertBack(
            object? value,
            Type targetType, object? parameter, CultureInfo culture)
        {
            if (_converterBack == null)
                return Binding.DoNothing;

            return _converterBack.Invoke(value, culture);
        }
    }
}
