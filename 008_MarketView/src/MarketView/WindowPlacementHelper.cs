/*
 * Saves a WPF window's position, size and state as a pipe-separated string and restores it later,
 * falling back to a given size when the saved rectangle fits on no screen. GetSettings writes the
 * five fields that ApplySettings parses back. Screen working areas are in pixels, so they are
 * divided by a scale measured from the application's main window before being compared with window
 * coordinates.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Utility.Helpers;

namespace MarketView
{
	internal static class WindowPlacementHelper
	{
		public static void ApplySettings(Window window, string settings, Size defaultSize)
		{
			var scale = System.Windows.Application.Current.MainWindow.GetDpiScale();
			// A null string gives an empty array, so anything but exactly five fields, as in
			// "10|20|800|600|Normal", gets the default size.
			var parts = settings?.Split(new[] { '|' }) ?? new string[] { };
			if (parts.Length == 5)
			{
				double left;
				double top;
				double width;
				double height;
				WindowState state;
				try
				{
					left = double.Parse(parts[0], CultureInfo.InvariantCulture);
					top = double.Parse(parts[1], CultureInfo.InvariantCulture);
					width = double.Parse(parts[2], CultureInfo.InvariantCulture);
					height = double.Parse(parts[3], CultureInfo.InvariantCulture);
					state = (WindowState)Enum.Parse(typeof(WindowState), parts[4]);
				}
				catch (Exception exception)
				{
					// On a parse failure the window is left untouched; not even the default size
					// is applied.
					ErrorLogger.Log(exception, $"Can not parse window position '{settings}'");
					return;
				}
				if (IsOnAnyScreen(scale, new Rect(left, top, width, height)))
				{
					window.Left = left;
					window.Top = top;
					window.Width = width;
					window.Height = height;
					window.WindowState = state;
					// Manual makes WPF honour Left and Top instead of centering the window.
					window.WindowStartupLocation = WindowStartupLocation.Manual;
				}
				else
				{
					ApplyDefaultSize(window, defaultSize);
				}
			}
			else
			{
				ApplyDefaultSize(window, defaultSize);
			}
		}

		public static void CenterOnScreen(Window window, double horizontalMargin, double verticalMargin)
		{
			var scale = System.Windows.Application.Current.MainWindow.GetDpiScale();
			// Only half the width and height are tested, so the window counts as on a screen when
			// its top-left quarter fits there.
			var bounds = new Rect(window.Left, window.Top, window.Width * 0.5, window.Height * 0.5);
			var screen = Screen.AllScreens.FirstOrDefault(s => s.ContainsRect(scale, bounds)) ?? Screen.PrimaryScreen;
			// Nothing changes unless the window is wider or taller than the working area; for
			// example, 1920 pixels at scale 1.5 is 1280 units, so a 1400-wide window with margin
			// 20 becomes 1240 wide.
			if (!(window.Width > screen.WorkingArea.Width / scale.X) && !(window.Height > screen.WorkingArea.Height / scale.Y))
			{
				return;
			}
			var width = screen.WorkingArea.Width / scale.X - 2 * horizontalMargin;
			var height = screen.WorkingArea.Height / scale.Y - 2 * verticalMargin;
			ApplyDefaultSize(window, new Size(width, height));
		}

		public static Point GetDpiScale(this Window window)
		{
			// Maps 100 units to screen pixels; at 150% DPI the points lie 150 pixels apart, giving
			// a scale of 1.5.
			var origin = window.PointToScreen(new Point(0, 0));
			var offset = window.PointToScreen(new Point(100, 100));
			return new Point((offset.X - origin.X) / 100, (offset.Y - origin.Y) / 100);
		}

		private static void ApplyDefaultSize(Window window, Size size)
		{
			window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			window.Width = size.Width;
			window.Height = size.Height;
		}

		private static bool IsOnAnyScreen(Point scale, Rect bounds)
		{
			return LinqHelper.IsAny(Screen.AllScreens, s => s.ContainsRect(scale, bounds));
		}

		private static bool ContainsRect(this Screen screen, Point scale, Rect bounds)
		{
			var left = screen.WorkingArea.Left / scale.X;
			var top = screen.WorkingArea.Top / scale.Y;
			var width = screen.WorkingArea.Width / scale.Y;
			var height = screen.WorkingArea.Height / scale.Y;
			var area = new Rect(left, top, width, height);
			// Edges are inclusive, so a window exactly filling the working area still counts as
			// contained.
			return bounds.Left >= area.Left && bounds.Right <= area.Right && bounds.Top >= area.Top && bounds.Bottom <= area.Bottom;
		}

		internal static string GetSettings(Window window)
		{
			var top = window.Top;
			var left = window.Left;
			var height = window.ActualHeight;
			var width = window.ActualWidth;
			var state = window.WindowState;
			// RestoreBounds keeps the normal-size rectangle, so reopening restores it while the
			// saved state brings back minimized or maximized.
			if (ValueHelper.In(state, new[] { WindowState.Minimized, WindowState.Maximized }))
			{
				top = window.RestoreBounds.Top;
				left = window.RestoreBounds.Left;
				height = window.RestoreBounds.Height;
				width = window.RestoreBounds.Width;
			}
			// Invariant culture keeps the decimal point matching the parsing in ApplySettings.
			return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}|{4}", left, top, width, height, state);
		}
	}
}
