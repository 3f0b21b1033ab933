namespace Utility.Wpf
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// The one-colour counterpart of InvertedColorConverter: for a background given as a
    /// SolidColorBrush, a Color or a colour string, it returns a black brush on light colours and
    /// a white brush on dark ones, e.g. for text drawn on it. Other values are returned unchanged.
    /// </summary>
    public class InvertedMonoBrushConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            Color color;
            switch (value)
            {
                case SolidColorBrush brush:
                    color = brush.Color;
                    break;
                case Color c:
                    color = c;
                    break;
                case string text when text.Length > 0:
                    color = (Color)ColorConverter.ConvertFromString(text);
                    break;
                default:
                    return value;
            }
            // Perceived brightness (ITU-R BT.601 weights) on the 0-255 scale; the midpoint splits
            // light from dark.
            var brightness = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
            return brightness > 127.5 ? Brushes.Black : Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
