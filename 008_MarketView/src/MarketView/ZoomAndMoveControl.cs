using System.Windows;

namespace MarketView
{
    /// <summary>
    /// The area in which the application's views are zoomed and moved: the main window's area
    /// while it is shown normally, else the screen's work area.
    /// </summary>
    public static class ZoomAndMoveControl
    {
        public static Rect GetScrollViewArea()
        {
            var main = Application.Current?.MainWindow;
            if (main == null || !main.IsVisible || main.WindowState != WindowState.Normal)
            {
                return SystemParameters.WorkArea;
            }
            return new Rect(main.Left, main.Top, main.ActualWidth, main.ActualHeight);
        }
    }
}
