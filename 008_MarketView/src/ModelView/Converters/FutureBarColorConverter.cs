/*
 * Colours a future bar by the sign of an int. Negative and positive values get a new brush that
 * mixes the theme gray "Content4" with the down or up candle colour, passing 0.7 to MixColors.
 * Zero gets the gray resource brush itself, and any non-int value leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ModelView.Converters {
    public class FutureBarColorConverter : IValueConverter {
		public static readonly FutureBarColorConverter Default = new FutureBarColorConverter();

        public object Convert(
            object value, Type targetType, object parameter,
            CultureInfo culture) {
			if (value is int) {
				var x = (int) value;
                var gray = MarketView.ResourceLookup.FindResource<SolidColorBrush>("Content4");

                if (x<0)
                {
                    var downColor = GetDownColor(parameter);
                    return new SolidColorBrush(Utility.Helpers.GdiHelper.MixColors(gray.Color, downColor.Color, 0.7));
                }
                else if (x>0)
                {
                    var upColor = GetUpColor(parameter);
                    return new SolidColorBrush(Utility.Helpers.GdiHelper.MixColors(gray.Color, upColor.Color, 0.7));
                }
                else
                    return gray;

			} else
				return Binding.DoNothing;
		}

        /// <summary>
        /// A ConverterParameter of "Indian" selects the IndianUp and IndianDown resources; any
        /// other parameter, or none, uses the candle colours.
        /// </summary>
        private SolidColorBrush GetUpColor(object parameter)
        {
            if(parameter is string)
            {
                var name = (string) parameter;
                if (name == "Indian")
                    return MarketView.ResourceLookup.FindResource<SolidColorBrush>("IndianUp");
            }

            return MarketView.ResourceLookup.FindResource<SolidColorBrush>("CandleUpColor");
        }

        private SolidColorBrush GetDownColor(object parameter)
        {
            if (parameter is string)
            {
                var name = (string)parameter;
                if (name == "Indian")
                    return MarketView.ResourceLookup.FindResource<SolidColorBrush>("IndianDown");
            }

            return MarketView.ResourceLookup.FindResource<SolidColorBrush>("CandleDownColor");
        }


        public object ConvertBack(
            object value, Type targetType, object parameter,
            CultureInfo culture
        ) => throw new NotSupportedException();
    }
}
