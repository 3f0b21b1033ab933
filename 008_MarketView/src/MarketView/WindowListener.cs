using System;
using System.Collections.Generic;
using System.Windows;

namespace MarketView
{
    /// <summary>
    /// Tracks whether windows are open: a window added as open counts as open until it closes.
    /// </summary>
    public static class WindowListener
    {
        private static readonly Dictionary<Window, bool> openWindows = new Dictionary<Window, bool>();

        public static void AddListener(Window window, bool isOpen)
        {
            openWindows[window] = isOpen;
            window.Closed += OnClosed;
        }

        public static bool IsOpen(Window window) => openWindows.TryGetValue(window, out var isOpen) && isOpen;

        private static void OnClosed(object sender, EventArgs e)
        {
            var window = (Window)sender;
            window.Closed -= OnClosed;
            openWindows.Remove(window);
        }
    }
}
