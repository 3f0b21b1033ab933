using System.Windows.Media;

namespace Utility.Helpers
{
    /// <summary>
    /// Colour arithmetic for the converters.
    /// </summary>
    internal static class GdiHelper
    {
        /// <summary>
        /// Blends two colours channel by channel: ratio of the first and the rest of the second.
        /// </summary>
        internal static Color MixColors(Color first, Color second, double ratio)
        {
            byte Mix(byte a, byte b) => (byte)System.Math.Round(a * ratio + b * (1 - ratio));
            return Color.FromArgb(Mix(first.A, second.A), Mix(first.R, second.R), Mix(first.G, second.G), Mix(first.B, second.B));
        }
    }
}
