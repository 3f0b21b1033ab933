/*
 * Value converters for custom lines and computed table values, each returning a boolean for a
 * binding. They differ on unusable input: Binding.DoNothing keeps the target's current value,
 * false sets it off, and null leaves a nullable target empty. None converts back, since each
 * ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MarketView
{
    /// <summary>
    /// True only for a CustomLine that shows its profit calculator or target shooter toolbar. An unset value leaves the target
    /// untouched.
    /// </summary>
    internal sealed class CustomLineVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public CustomLineVisibilityConverter() { }

        public static readonly CustomLineVisibilityConverter Default = new CustomLineVisibilityConverter();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object returnValue = System.Windows.Data.Binding.DoNothing;
            if (value != DependencyProperty.UnsetValue)
            {
                var line = value as DataModel.CustomLine;
                // Unlike an unset value, a null value or one that is not a CustomLine gives false
                // rather than DoNothing.
                returnValue = line != null && (line.ShowProfitCalc || line.ShowTargetShooter);
            }
            return returnValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
    internal sealed class CustomLineLinkTypeConverter : System.Windows.Data.IValueConverter
    {
        public CustomLineLinkTypeConverter() { }

        public static readonly CustomLineLinkTypeConverter Default = new CustomLineLinkTypeConverter();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var line = value as CustomLine2;
            if (line == null)
            {
                return System.Windows.Data.Binding.DoNothing;
            }
            // The parameter must be a boxed CustomLineLinkType, or the cast throws. The result is
            // true only when the line's link type equals it.
            return line.LinkType == (Shared.CustomLineLinkType)parameter;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
    internal sealed class CustomLineLinkGroupConverter : System.Windows.Data.IValueConverter
    {
        public CustomLineLinkGroupConverter() { }

        public static readonly CustomLineLinkGroupConverter Default = new CustomLineLinkGroupConverter();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object returnValue = System.Windows.Data.Binding.DoNothing;
            // Null and unset values give DoNothing. Any other value is taken as a CustomLine2 and
            // the parameter as a CustomLineLinkGroup, and CustomLineLinkMapper.IsLinkTypeInGroup
            // decides membership.
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                var line = value as CustomLine2;
                returnValue = CustomLineLinkMapper.IsLinkTypeInGroup((ModelView.Models.CustomLineLinkGroup)parameter, line.LinkType);
            }
            return returnValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
    internal sealed class ComputedValueThresholdConverter : System.Windows.Data.IValueConverter
    {
        public ComputedValueThresholdConverter() { }

        public static readonly ComputedValueThresholdConverter Default = new ComputedValueThresholdConverter();

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string columnName = parameter as string;
            var computedValue = value as ModelView.Models.ComputedValue;
            // A missing ComputedValue or an empty column name gives null, as do a missing entry
            // and a non-float value below, so the target gets no answer rather than false.
            if (computedValue == null || string.IsNullOrEmpty(columnName))
            {
                return null;
            }

            var holder = computedValue[columnName];
            if (holder == null)
            {
                return null;
            }

            // The as-cast accepts only a boxed float, so a boxed double or int yields no value and
            // returns null.
            float? number = holder.Value as float?;
            if (!number.HasValue)
            {
                return null;
            }
            // Only strictly positive values count: 0.5f gives true, while 0f and -1f give false.
            return number > 0f;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
