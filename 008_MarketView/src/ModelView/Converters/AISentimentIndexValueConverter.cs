/*
 * Buckets a sentiment score into -1, 0 or 1 against a symmetric, settable threshold that defaults
 * to 70; null or unset input gives 0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ModelView.Converters {
    public class AISentimentIndexValueConverter : IValueConverter
    {   
        private int _threshold = 70;

        public static readonly AISentimentIndexValueConverter Default = new AISentimentIndexValueConverter();

        public int Threshold {
            get => _threshold;
            set => _threshold = value;
        }

        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture
        ) {
            if ( 
                value == null || 
                value == DependencyProperty.UnsetValue
            )  {
                return 0;
            }

            var x = (float) value;
            // Both bounds are inclusive: with threshold 70, 75 gives 1, -70 gives -1 and 69.9
            // gives 0; the value is unboxed directly as float.
            return (x >= this.Threshold) ? 1 : (x <= -this.Threshold ? -1 : 0);
        }

        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture
        ) => throw new NotSupportedException();
    }
}
