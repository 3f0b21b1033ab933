/*
 * Removes the minimize and/or maximize buttons from a WPF window by clearing Win32 style bits.
 * RemoveButtons records the requested configuration on the window in an attached property and
 * subscribes to SourceInitialized, because the native handle only exists from then on. The handler
 * reads the style with GetWindowLong, clears the chosen bits and writes it back with
 * SetWindowLong. It then clears the stored value and unsubscribes itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Utility.Wpf.Helpers
{
	public static class DialogWindowHelper
	{
		[DllImport("user32.dll")]
		static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// Carries the requested configuration on each window from RemoveButtons to
		/// SourceInitialized, so one static handler can serve many windows.
		/// </summary>
		internal class DialogWindowHelperTag : DependencyObject
		{
			public static DependencyProperty WindowMinMaxBehaviorProperty =
				DependencyProperty.RegisterAttached(
				"WindowMinMaxBehavior",
				typeof(WindowSystemButtonsConfiguration),
				typeof(DialogWindowHelperTag),
				new FrameworkPropertyMetadata(WindowSystemButtonsConfiguration.Standard));


			public static void SetWindowMinMaxBehavior(DependencyObject dobj, WindowSystemButtonsConfiguration value)
			{
				dobj?.SetValue(WindowMinMaxBehaviorProperty, value);
			}

			public static WindowSystemButtonsConfiguration GetWindowMinMaxBehavior(DependencyObject dobj)
			{
				return (WindowSystemButtonsConfiguration)dobj?.GetValue(WindowMinMaxBehaviorProperty);
			}
		}

		/// <summary>
		/// GWL_STYLE selects the window style word; WS_MAXIMIZEBOX and WS_MINIMIZEBOX are the
		/// title-bar button bits within it.
		/// </summary>
		const int GWL_STYLE = -16;
		const int WS_MAXIMIZEBOX = 0x10000;
		const int WS_MINIMIZEBOX = 0x20000;
		public static Window RemoveButtons(this Window window, WindowSystemButtonsConfiguration behavior)
		{
			// Standard is also the property default, so asking for it attaches no handler and
			// changes nothing.
			if (window != null && behavior != WindowSystemButtonsConfiguration.Standard)
			{
				DialogWindowHelperTag.SetWindowMinMaxBehavior(window, behavior);
				window.SourceInitialized += HandleSourceInitialized;
			}
			return window;
		}

		private static void HandleSourceInitialized(object sender, EventArgs e)
		{
			var window = sender as Window;
			if (window != null)
			{
				var handle = new WindowInteropHelper(window).Handle;
				// Without a handle nothing is changed, and both the subscription and the stored
				// value remain in place.
				if (handle != IntPtr.Zero)
				{
					var behavior = DialogWindowHelperTag.GetWindowMinMaxBehavior(window);
					var styles = GetWindowLong(handle, GWL_STYLE);
					// Any other value, such as Standard, leaves the bits as they were, though the
					// style is still written back.
					switch (behavior)
					{
						case WindowSystemButtonsConfiguration.NoMinimizeButton:
							styles &= ~WS_MINIMIZEBOX;
							break;
						case WindowSystemButtonsConfiguration.NoMaximizeButton:
							styles &= ~WS_MAXIMIZEBOX;
							break;
						case WindowSystemButtonsConfiguration.NoMinimizeAndMaximizeButtons:
							styles &= ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
							break;
					}
					SetWindowLong(handle, GWL_STYLE, styles);
					window.ClearValue(DialogWindowHelperTag.WindowMinMaxBehaviorProperty);
					window.SourceInitialized -= HandleSourceInitialized;
				}
			}
		}
	}
}
