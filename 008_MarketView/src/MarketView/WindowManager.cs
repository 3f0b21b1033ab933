using System;
using System.Collections.Generic;
using System.Windows;

namespace MarketView
{
    /// <summary>
    /// Shows the application's modeless windows and keeps them until they close.
    /// </summary>
    public static class WindowManager
    {
        private static readonly List<Window> windows = new List<Window>();

        public static void AddWindow(Window window)
        {
            windows.Add(window);
            window.Closed += OnClosed;
            window.Show();
        }

        private static void OnClosed(object sender, EventArgs e)
        {
            var window = (Window)sender;
            window.Closed -= OnClosed;
            windows.Remove(window);
        }
    }
}
