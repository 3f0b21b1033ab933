/*
 * Turns a binding value into a bool by comparing it as a number with the converter parameter,
 * using the comparison chosen at construction. Convert runs both inputs through TryParse, which
 * widens float, double and int to double and parses strings. If either input fails, or the kind is
 * not one of the three handled, the binding is left untouched with Binding.DoNothing. ConvertBack
 * never writes back.
 */
namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class CompareConverter : IValueConverter
    {
        private readonly CompareConverterKind _kind;

        public CompareConverter(CompareConverterKind kind)
        {
            _kind = kind;
        }

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (!TryParse(value, out var dvalue))
                return Binding.DoNothing;
            if (!TryParse(parameter, out var dparameter))
                return Binding.DoNothing;

            // Example: value 3 with parameter "5" gives true for LessThan and false for Equal and
            // GreaterThan. A NaN on either side makes all three comparisons false.
            switch (_kind)
            {
                case CompareConverterKind.Equal:
                    return dvalue == dparameter;
                case CompareConverterKind.LessThan:
                    return dvalue < dparameter;
                case CompareConverterKind.GreaterThan:
                    return dvalue > dparameter;
                default:
                    return Binding.DoNothing;
            }
        }
        /// <summary>
        /// Strings go through double.TryParse without a culture argument, so the thread's current
        /// culture applies, not the converter's culture. Any other type, such as long, decimal or
        /// null, fails.
        /// </summary>
        private bool TryParse(object? value, out double dvalue)
        {
            switch (value)
            {
                case float i:
                    dvalue = i;
                    break;
                case double i:
                    dvalue = i;
                    break;
                case int i:
                    dvalue = i;
                    break;
                default:
                    if (value is not string str || !double.TryParse(str, out dvalue))
                    {
                        dvalue = double.NaN;
                        return false;
                    }
                    break;
            }
            return true;
        }
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
