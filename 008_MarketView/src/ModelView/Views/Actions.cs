using System.Windows.Controls;

namespace ModelView.Views
{
    /// <summary>
    /// Scroll steps for the legend's arrow buttons.
    /// </summary>
    internal static class Actions
    {
        public static void ScrollRightAction(ScrollViewer scroller) => scroller?.LineRight();

        public static void ScrollLeftAction(ScrollViewer scroller) => scroller?.LineLeft();
    }
}
