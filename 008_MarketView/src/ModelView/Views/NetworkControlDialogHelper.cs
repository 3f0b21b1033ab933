/*
 * Shows a window modally and rebuilds the open NetworkControl window both when the dialog loads
 * and when it closes. Each step is logged with the window's type, size and position. The handlers
 * stay attached for this one ShowDialog call only.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MarketView;

namespace ModelView.Views
{
    public static class NetworkControlDialogHelper
    {
        public static bool? ShowAppDialog(this Window window)
        {
            RoutedEventHandler loadedHandler = (sender, args) =>
            {
                var target = sender as Window;
                Logger.Add(string.Format("Show NetworkControl App Dialog Loaded {0} {1} {2} {3} {4} {5}",
                    target.GetType().Name,
                    target.Left,
                    target.Top,
                    target.Width,
                    target.Height,
                    target.Title));
                // Recreate returns at once when no NetworkControl window is open, so the dialog
                // also works without one.
                NetworkControl.Recreate();
            };
            EventHandler closedHandler = (sender, args) =>
            {
                var target = sender as Window;
                Logger.Add(string.Concat(new string[] {
                    "Show NetworkControl App Dialog Closed ",
                    target.GetType().Name,
                    " [",
                    target.Title,
                    "]" }));
                NetworkControl.Recreate();
            };
            // ShowDialog blocks until the window closes, so both Loaded and Closed fire while
            // these handlers are attached.
            window.Loaded += loadedHandler;
            window.Closed += closedHandler;
            try
            {
                Logger.Add(string.Format("Show NetworkControl App Dialog {0} {1} {2} {3} {4}",
                    window.GetType().Name,
                    window.Left,
                    window.Top,
                    window.Width,
                    window.Height));
                return window.ShowDialog();
            }
            finally
            {
                // The handlers are removed even if ShowDialog throws, so showing the same window
                // object again does not add a second pair.
                window.Loaded -= loadedHandler;
                window.Closed -= closedHandler;
            }
        }
    }

}
