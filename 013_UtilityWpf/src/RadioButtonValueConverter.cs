namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Binds a radio button's IsChecked to a value: the button is checked when the value equals
    /// the parameter, and checking it writes the parameter back, as an enum value when the source
    /// is an enum. Unchecking writes nothing, so the checked button of the group decides.
    /// </summary>
    public class RadioButtonValueConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return ExactValueToBooleanConverter.IsEqual(value, parameter);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not true)
                return Binding.DoNothing;
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type != null && type.IsEnum && parameter is string name)
                return Enum.Parse(type, name);
            return parameter;
        }
    }
}
