/*
 * Turns a color string into the string of its complementary color. It parses the string and reads
 * hue, saturation and lightness, then converts HSL to HSV. HSV2RGB then rebuilds RGB with the hue
 * rotated by 180 degrees. Input that is not a string is returned unchanged, and ConvertBack is not
 * supported.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace Utility.Wpf
{
	public class InvertedColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var colorString = value as string;
			if (colorString != null)
			{
				var color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colorString);
				// Alpha is forced to 255, so any transparency in the input is dropped and the
				// result is always opaque.
				var drawColor = System.Drawing.Color.FromArgb(255, color.R, color.G, color.B);

				var hue = drawColor.GetHue();
				var saturation = drawColor.GetSaturation();
				var lightness = drawColor.GetBrightness();

				// Converts HSL to HSV with v = l + s·min(l, 1−l) and s = 2(1 − l/v). For red, h 0,
				// s 1 and l 0.5 give v 1 and s 1, and the rotated hue of 180 yields #FF00FFFF.
				var v = lightness + (saturation * Math.Min((double)lightness, 1 - lightness));
				var s = v == 0 ? 0 : (2 * (1 - (lightness / v)));

				byte r;
				byte g;
				byte b;
				HSV2RGB(((hue + 180) % 360), s, v, out r, out g, out b);
				return String.Format("#FF{0:X2}{1:X2}{2:X2}", r, g, b);
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		private static void HSV2RGB(double hue, double saturation, double value, out byte red, out byte green, out byte blue)
		{
			// Finds the 60-degree sector of the hue wheel and the fraction into it. Hue is below
			// 360 after the modulo, so the default branch covers sector 5.
			var hi = (int)Math.Floor(hue / 60.0) % 6;
			var f = hue / 60.0 - Math.Floor(hue / 60.0);

			// Casting to byte truncates, so each channel rounds down.
			value = value * 255;
			var v = (byte)value;
			var p = (byte)(value * (1 - saturation));
			var q = (byte)(value * (1 - (f * saturation)));
			var t = (byte)(value * (1 - ((1 - f) * saturation)));

			switch (hi)
			{
				case 0:
					red = v;
					green = t;
					blue = p;
					break;
				case 1:
					red = q;
					green = v;
					blue = p;
					break;
				case 2:
					red = p;
					green = v;
					blue = t;
					break;
				case 3:
					red = p;
					green = q;
					blue = v;
					break;
				case 4:
					red = t;
					green = p;
					blue = v;
					break;
				default:
					red = v;
					green = p;
					blue = q;
					break;
			}
		}
	}
}
