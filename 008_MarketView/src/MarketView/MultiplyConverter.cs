/*
 * Scales a bound double by a factor given as the converter parameter; it only converts one way.
 */
namespace MarketView
{
    using System;
    using System.Windows.Data;

    class MultiplyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parameter is the factor as a string, parsed with the invariant culture, not the
            // culture argument.
            double scale = 0;
            if (parameter != null)
                double.TryParse((string)parameter, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out scale);

            // A missing, unparsable or zero factor gives NaN rather than zero; for example,
            // parameter "0.5" with value 200 gives 100.
            if (scale == 0)
                return double.NaN;

            // The value must be a boxed double; any other type makes the cast throw.
            return (double)value * scale;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
