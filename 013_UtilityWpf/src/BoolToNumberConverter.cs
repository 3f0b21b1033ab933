namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// The parameter holds the two numbers as "true number|false number" in invariant format, e.g.
    /// "1|0.5" for an opacity; without a parameter true gives 1 and false 0. The number is given in
    /// the target type when that is another number type.
    /// </summary>
    public class BoolToNumberConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var text = BoolToStringConverter.Choose(value, parameter ?? "1|0");
            if (text == null || !double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
                return Binding.DoNothing;
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type != null && type != typeof(double) && (type.IsPrimitive || type == typeof(decimal)))
                return System.Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            return number;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
