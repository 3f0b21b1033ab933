/*
 * Blends two colours channel by channel, weighting color1 by amount and color2 by the rest; for
 * example, amount 0.5 with R values 200 and 100 gives R 150.
 */
using System.Windows.Media;

namespace Utility.Wpf.Helpers
{
    public static class ColorHelper
    {
        public static Color CombineColors(Color color1, Color color2, double amount = 0.5)
        {
            byte a = (byte)(color1.A * amount + color2.A * (1 - amount));
            byte r = (byte)(color1.R * amount + color2.R * (1 - amount));
            byte g = (byte)(color1.G * amount + color2.G * (1 - amount));
            byte b = (byte)(color1.B * amount + color2.B * (1 - amount));
            return Color.FromArgb(a, r, g, b);
        }
    }
}
