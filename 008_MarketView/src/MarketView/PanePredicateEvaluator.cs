using System.Windows;
using System.Windows.Media;

namespace MarketView
{
    /// <summary>
    /// Whether a view may not be dropped into a pane: true when the pane lies outside the element
    /// of the given name, the area that views of its kind belong to.
    /// </summary>
    internal static class PanePredicateEvaluator
    {
        internal static bool Evaluate(FrameworkElement pane, string areaName)
        {
            for (DependencyObject current = pane; current != null;
                 current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null))
            {
                if (current is FrameworkElement element && element.Name == areaName)
                    return false;
            }

            return true;
        }
    }
}
