/*
 * Turns a null or DateTime.MinValue date into null so the target shows no date, and passes other
 * dates through. This is one-way only.
 */
using System;
using System.Windows.Data;

namespace ModelView.Converters
{
    public class MinDateToNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A value that is neither null nor a boxed DateTime makes this cast throw, and the
                // catch turns that into null.
                var date = (DateTime?)value;
                bool clear = !date.HasValue ||
                    date.Value == DateTime.MinValue;

                return clear ? null : date;
            }
            catch (Exception) { return null; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

    }
}
