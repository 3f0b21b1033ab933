using System;
using System.Globalization;
using Shared;

namespace MarketView
{
    /// <summary>
    /// Formats prices and indicator values by a display factor: decimals (Tenths ... Millionths),
    /// rounding (Hundreds, Thousands) or fractions of a point (Halves ... TwoFiftySixths, shown as
    /// whole'numerator). A value without a factor of its own (None/Default, Effective) takes its
    /// market's factor.
    /// </summary>
    internal static class MarketFormatter
    {
        public static string Invoke(DataModel.Market market, DisplayFactor factor, float? value)
        {
            if (!value.HasValue || float.IsNaN(value.Value) || float.IsInfinity(value.Value))
                return "";
            if (factor == DisplayFactor.None || factor == DisplayFactor.Effective)
                factor = market?.DisplayFactor ?? DisplayFactor.None;
            return Format(factor, value.Value);
        }

        public static string ToString(DataModel.Market market, DisplayFactor factor, object value)
        {
            if (value == null || !value.GetType().IsPrimitive)
                return "";
            return Invoke(market, factor, Convert.ToSingle(value, CultureInfo.InvariantCulture));
        }

        public static string ToPriceString(this DataModel.Market market, DisplayFactor factor, float? value) => Invoke(market, factor, value);

        public static string Format(this DataModel.Market market, float value) => Invoke(market, DisplayFactor.Effective, value);

        /// <summary>
        /// The value in the given factor; a factor that is not a price format (None) gives two
        /// decimals.
        /// </summary>
        public static string Format(DisplayFactor factor, float value)
        {
            var culture = CultureInfo.CurrentCulture;
            switch (factor)
            {
                case DisplayFactor.WholeNumber: return value.ToString("F0", culture);
                case DisplayFactor.Tenths: return value.ToString("F1", culture);
                case DisplayFactor.Hundredths: return value.ToString("F2", culture);
                case DisplayFactor.Thousandths: return value.ToString("F3", culture);
                case DisplayFactor.TenThousandths: return value.ToString("F4", culture);
                case DisplayFactor.HundredThousandths: return value.ToString("F5", culture);
                case DisplayFactor.Millionths: return value.ToString("F6", culture);
                case DisplayFactor.Hundreds: return (Math.Round(value / 100d) * 100d).ToString("F0", culture);
                case DisplayFactor.Thousands: return (Math.Round(value / 1000d) * 1000d).ToString("F0", culture);
                case DisplayFactor.Halves: return Fraction(value, 2, 0);
                case DisplayFactor.Quarters: return Fraction(value, 4, 0);
                case DisplayFactor.Eights: return Fraction(value, 8, 0);
                case DisplayFactor.Sixteenths: return Fraction(value, 16, 0);
                case DisplayFactor.ThirtySecondths: return Fraction(value, 32, 0);
                case DisplayFactor.SixtyFourths: return Fraction(value, 64, 0);
                case DisplayFactor.OneTwentyEights: return Fraction(value, 128, 0);
                case DisplayFactor.TwoFiftySixths: return Fraction(value, 256, 0);
                case DisplayFactor.ThirtySecondthsAndQuarters: return Fraction(value, 32, 4);
                case DisplayFactor.ThirtySecondsAndHalves: return Fraction(value, 32, 2);
                case DisplayFactor.Percent: return value.ToString("F2", culture) + "%";
                default: return value.ToString("F2", culture);
            }
        }

        /// <summary>
        /// The decimals a price in the factor needs; for a fraction, those of its smallest step.
        /// </summary>
        public static int DecimalPlaces(DisplayFactor factor)
        {
            switch (factor)
            {
                case DisplayFactor.WholeNumber:
                case DisplayFactor.Hundreds:
                case DisplayFactor.Thousands: return 0;
                case DisplayFactor.Tenths:
                case DisplayFactor.Halves: return 1;
                case DisplayFactor.Quarters: return 2;
                case DisplayFactor.Thousandths:
                case DisplayFactor.Eights: return 3;
                case DisplayFactor.TenThousandths:
                case DisplayFactor.Sixteenths: return 4;
                case DisplayFactor.HundredThousandths:
                case DisplayFactor.ThirtySecondths: return 5;
                case DisplayFactor.Millionths:
                case DisplayFactor.SixtyFourths:
                case DisplayFactor.ThirtySecondsAndHalves: return 6;
                case DisplayFactor.OneTwentyEights:
                case DisplayFactor.ThirtySecondthsAndQuarters: return 7;
                case DisplayFactor.TwoFiftySixths: return 8;
                default: return 2;
            }
        }

        /// <summary>
        /// whole'numerator of 1/denominator; with parts, the numerator gets one more digit for its
        /// fraction in 1/parts steps (quarters as 0, 2, 5, 7; halves as 0, 5), e.g. 110.5078125 in
        /// thirty-seconds and quarters is 110'162.
        /// </summary>
        private static string Fraction(float value, int denominator, int parts)
        {
            double abs = Math.Abs((double)value);
            double steps = Math.Round(abs * denominator * Math.Max(parts, 1));
            long whole = (long)(steps / (denominator * Math.Max(parts, 1)));
            double rest = steps - whole * denominator * Math.Max(parts, 1);
            string digits = denominator.ToString(CultureInfo.InvariantCulture).Length.ToString(CultureInfo.InvariantCulture);
            string text;
            if (parts > 1)
            {
                long numerator = (long)(rest / parts);
                int part = (int)(rest - numerator * parts);
                text = numerator.ToString("D" + digits, CultureInfo.InvariantCulture) + ((int)(part * 10 / parts)).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                text = ((long)rest).ToString("D" + digits, CultureInfo.InvariantCulture);
            }
            return (value < 0 ? "-" : "") + whole.ToString(CultureInfo.InvariantCulture) + "'" + text;
        }
    }

    /// <summary>
    /// Marks where the decimals start in a numeric format string.
    /// </summary>
    internal static class FormatConstants
    {
        public const string fractionPlaceHoldersPercent = ".";
    }
}
