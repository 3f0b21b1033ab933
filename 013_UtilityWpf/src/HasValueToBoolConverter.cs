/*
 * Reports whether a bound value counts as present. IsEmpty defines what empty means, and the
 * constructor flag chooses which way the answer points.
 */
namespace Utility.Wpf
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Data;
    using Utility.Helpers;

    public class HasValueToBoolConverter : IValueConverter
    {
        private readonly bool _defaultValue;
        public HasValueToBoolConverter(bool defaultValue) => _defaultValue = defaultValue;
        public HasValueToBoolConverter() : this(true) { }

        public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            var empty = IsEmpty(value);
            // When _defaultValue is true the result is !empty, so "abc" gives true and "" gives
            // false; when it is false the result equals empty. The parameterless constructor picks
            // true.
            return !(empty == _defaultValue);
        }

        /// <summary>
        /// Order matters: string is matched before IEnumerable, so strings use IsNullOrEmpty. NaN
        /// counts as empty. Types not listed, such as short or decimal, are empty only when null,
        /// so a short 0 counts as a value.
        /// </summary>
        public static bool IsEmpty(object? value)
        {
            switch (value)
            {
                case string str: return string.IsNullOrEmpty(str);
                case byte i: return i == 0;
                case int i: return i == 0;
                case long i: return i == 0;
                case float i: return i == 0f || float.IsNaN(i);
                case double i: return i == 0 || double.IsNaN(i);
                case IEnumerable i: return i.IsNone();
                case bool i: return !i;
                default: return value == null;
            }
        }
        public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
