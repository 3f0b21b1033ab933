/*
 * Extends Canvas to raise OnChildAdded and OnChildRemoved when a visual child changes, passing the
 * affected child as the event argument and running the base handling between the two events.
 */
using System.Windows;
using System.Windows.Controls;

namespace Utility.Wpf.Controls
{
    public class DrawingCanvas : Canvas
    {
        public event System.EventHandler<DependencyObject> OnChildAdded;
        public event System.EventHandler<DependencyObject> OnChildRemoved;

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // Both checks run on the same call, so when one child replaces another the added child
            // is reported before the removed one.
            if (visualAdded != null)
            {

                OnChildAdded?.Invoke(this, visualAdded);
            }

            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            if (visualRemoved != null)
            {
                OnChildRemoved?.Invoke(this, visualRemoved);
            }
        }
    }
}
