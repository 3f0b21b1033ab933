using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Utility.Logging;

namespace ModelView.Views.VP9Upgrade
{
	/// <summary>
	/// Control setters and text and log helpers of the upgrade dialog.
	/// </summary>
	internal static class UpgradeDialogExtensions
	{
		public static void SetVisibility(this UIElement element, Visibility visibility) => element.Visibility = visibility;

		public static void Set(this RangeBase range, double value) => range.Value = value;

		public static void Set(this ToggleButton toggle, bool? isChecked) => toggle.IsChecked = isChecked;

		public static void Set(this TextBlock text, string value) => text.Text = value;

		public static string FormatInvariant(this string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

		public static void LogDebug(this Exception exception) => Log.Info(exception, "Ignored");
	}
}
