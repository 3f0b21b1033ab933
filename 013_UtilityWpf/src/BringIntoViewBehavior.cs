/*
 * Scrolls a Selector so that a newly selected item is visible. Attaching subscribes to
 * SelectionChanged and detaching unsubscribes. Each change brings the container of the first added
 * item into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Utility.Wpf
{
    public class BringIntoViewBehavior : Behavior<Selector>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += HandleSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.SelectionChanged -= HandleSelectionChanged;
            }
        }

        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used. ContainerFromItem gives null when no
                // container exists for that item, and then nothing is scrolled.
                var formControl = AssociatedObject.ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) as FrameworkElement;
                if (formControl != null)
                {
                    formControl.BringIntoView();
                }
            }
        }
    }
}
