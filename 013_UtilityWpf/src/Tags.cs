/*
 * Gives any DependencyObject two extra attached value slots, usable from XAML or code: a double
 * that defaults to 0 and a string that defaults to an empty string.
 */
using System.Windows;

namespace Utility.Wpf
{
	public class Tags : DependencyObject
	{
		public static DependencyProperty DoubleTag1Property = DependencyProperty.RegisterAttached("DoubleTag1", typeof(double), typeof(Tags), new FrameworkPropertyMetadata((double)0));
		public static void SetDoubleTag1(DependencyObject dobj, double value)
		{
			// The null-conditional call ignores a null target.
			dobj?.SetValue(DoubleTag1Property, value);
		}
		public static double GetDoubleTag1(DependencyObject dobj)
		{
			return (double)dobj?.GetValue(DoubleTag1Property);
		}

		public static DependencyProperty StringTag1Property = DependencyProperty.RegisterAttached("StringTag1", typeof(string), typeof(Tags), new FrameworkPropertyMetadata(""));

		public static void SetStringTag1(DependencyObject dobj, string value)
		{
			dobj?.SetValue(StringTag1Property, value);
		}
		public static string GetStringTag1(DependencyObject dobj)
		{
			// For a null target, this getter returns null.
			return (string)dobj?.GetValue(StringTag1Property);
		}
	}
}
