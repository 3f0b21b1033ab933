/*
 * Applies a small arithmetic formula, taken from the converter parameter, to a numeric binding
 * value. Convert turns the value into a double using the binding culture and hands it to
 * ApplyMath, which splits the formula on '|' and runs each step through Op in order. A null value,
 * a missing or empty parameter, or a value that cannot become a double is returned unchanged.
 */
namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class MathConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is null)
                return value;
            if (parameter is not string format || format.Length == 0)
                return value;
            double numValue;
            try
            {
                numValue = System.Convert.ToDouble(value, culture.NumberFormat);
            }
            catch
            {
                return value;
            }
            // The result is a boxed double whatever targetType asks for.
            return ApplyMath(numValue, format, culture);
        }

        private double ApplyMath(double value, string formula, CultureInfo culture)
        {
            // Example: 5 with "+10|*2" goes 5 -> 15 -> 30. Empty entries are dropped, so "+1||*3"
            // acts like "+1|*3" and every step has at least one character.
            var steps = formula.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var result = value;
            foreach (var step in steps)
                result = Op(result, step, culture);
            return result;
        }

        private double Op(double value, string formula, CultureInfo culture)
        {
            // The first character picks the operation: '+' adds, '*' multiplies, '-' subtracts and
            // ':' divides. The rest of the step is the operand.
            var operation = formula[0];
            var parameter = formula.Substring(1);
            var parameterMax = parameter.IndexOf('|');
            var limit = double.NaN;
            if (parameterMax > -1)
            {
                var rest = parameter.Substring(parameterMax + 1);
                parameter = parameter.Substring(0, parameterMax);

                if (!double.TryParse(rest, NumberStyles.Any, culture, out  limit))
                    limit = double.NaN;
            }

            // If the operand does not parse, or the operation is unknown, this step is skipped and
            // the running value is kept.
            if (!double.TryParse(parameter, NumberStyles.Any, culture, out var operand))
                return value;

            var result = value;
            switch (operation)
            {
                case '+':
                    result += operand;
                    if (!double.IsNaN(limit))
                        result = Math.Min(limit, result);
                    break;
                case '*':
                    result *= operand;
                    if (!double.IsNaN(limit))
                        result = Math.Min(limit, result);
                    break;
                case '-':
                    result -= operand;
                    if (!double.IsNaN(limit))
                        result = Math.Max(limit, result);
                    break;
                case ':':
                    // Division by zero follows IEEE rules and throws no exception: 5 gives
                    // positive infinity and 0 gives NaN.
                    result /= operand;
                    if (!double.IsNaN(limit))
                        result = Math.Max(limit, result);
                    break;
                default:
                    return value;
            }
            return result;
        }

        /// <summary>
        /// Returns Binding.DoNothing, so a two-way binding never writes back to its source.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
