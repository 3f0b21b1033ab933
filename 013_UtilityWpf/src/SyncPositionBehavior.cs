/*
 * Lays a Canvas over another element, SyncTo, by positioning the Canvas through its own Margin. On
 * every LayoutUpdated of the Canvas, it finds the deepest visual ancestor the two elements share.
 * It maps SyncTo's top-left corner into that ancestor's coordinates and sets the Canvas's Margin,
 * Width and Height to match, adjusted by the behavior's Margin. The shared ancestor is cached
 * after it is first found, unless VolatileParent is true, in which case it is searched for again
 * on every pass.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Utility.Wpf
{
    /// <summary>
    /// Use this behavior to synchronize the position and size of the AssociatedObject with the position and size of another container.
    /// Margin property is respected so taht there would be spasing.
    /// </summary>
    public class SyncPositionBehavior : Behavior<Canvas>
    {
        public static readonly DependencyProperty SyncToProperty =
            DependencyProperty.Register("SyncTo", typeof(FrameworkElement), typeof(SyncPositionBehavior));

        /// <summary>
        /// When true, the shared ancestor is searched for on every layout pass instead of being
        /// cached.
        /// </summary>
        public static readonly DependencyProperty VolatileParentProperty =
            DependencyProperty.Register("VolatileParent", typeof(bool), typeof(SyncPositionBehavior));

        /// <summary>
        /// Left and Top shift the Canvas right and down, while Right and Bottom are only subtracted
        /// from the size. For example, Margin 5 on a SyncTo 100 wide gives a left offset of 5 and a
        /// width of 95, so the Canvas still ends at SyncTo's right edge.
        /// </summary>
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register("Margin", typeof(Thickness), typeof(SyncPositionBehavior));

        private FrameworkElement _commonParent;

        public FrameworkElement SyncTo
        {
            get { return (FrameworkElement)GetValue(SyncToProperty); }
            set { SetValue(SyncToProperty, value); }
        }

        public bool VolatileParent
        {
            get { return (bool)GetValue(VolatileParentProperty); }
            set { SetValue(VolatileParentProperty, value); }
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Left/Top alignment makes Margin act as a plain offset from the parent's top-left
            // corner, which the position calculation relies on.
            AssociatedObject.HorizontalAlignment = HorizontalAlignment.Left;
            AssociatedObject.VerticalAlignment = VerticalAlignment.Top;
            AssociatedObject.LayoutUpdated += HandleLayoutUpdated;
        }

        private void HandleLayoutUpdated(object sender, System.EventArgs e)
        {
            SynchronizePositions();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LayoutUpdated -= HandleLayoutUpdated;
            base.OnDetaching();
        }

        private void SynchronizePositions()
        {
            if (_commonParent == null || VolatileParent)
            {
                _commonParent = FindCommonParent();
            }
            if (_commonParent != null && SyncTo != null)
            {
                Rect associatedObjectPosition = GetAssociatedObjectPosition();
                Rect syncToPosition = GetSyncToPosition();

                // Values are written only when the rectangle built from the Canvas's Margin and
                // Width/Height differs from SyncTo's, because each write starts another layout
                // pass.
                if (associatedObjectPosition != syncToPosition)
                {
	                AssociatedObject.Margin = new Thickness(syncToPosition.X + Margin.Left, syncToPosition.Y + Margin.Top, 0d, 0d);
	                // Clamped at zero so that a Right or Bottom margin larger than SyncTo cannot
	                // give a negative size, which WPF rejects.
	                AssociatedObject.Width = System.Math.Max(0d, syncToPosition.Width - Margin.Right);
	                AssociatedObject.Height = System.Math.Max(0d, syncToPosition.Height - Margin.Bottom);
                }
            }
        }

        private Rect GetSyncToPosition()
        {
            // Maps SyncTo's origin into the coordinate space of the shared ancestor.
            Point syncPosition = SyncTo.TranslatePoint(new Point(0, 0), _commonParent);
            return new Rect(syncPosition.X, syncPosition.Y, SyncTo.ActualWidth, SyncTo.ActualHeight);
        }

        private Rect GetAssociatedObjectPosition()
        {
            // Uses the Canvas's own set values (Margin offset, Width, Height) rather than its
            // actual size, matching what SynchronizePositions writes.
            return new Rect(
                AssociatedObject.Margin.Left, AssociatedObject.Margin.Top,
                AssociatedObject.Width, AssociatedObject.Height);
        }

        private FrameworkElement FindCommonParent()
        {
            // Both chains are reversed so they run root first, and walking while they match leaves
            // the deepest shared element. For example, [Window, Grid, Canvas] and [Window, Grid,
            // Border, Button] give Grid. If SyncTo is null or no root is shared, the result is
            // null and syncing is skipped.
            List<FrameworkElement> parents = AllParents(AssociatedObject).Reverse().ToList();
            List<FrameworkElement> syncParents = AllParents(SyncTo).Reverse().ToList();
            int pos = 0;
            FrameworkElement commonParent = null;
            while (pos < parents.Count && pos < syncParents.Count && parents[pos] == syncParents[pos])
            {
                commonParent = parents[pos++];
            }
            return commonParent;
        }

        private IEnumerable<FrameworkElement> AllParents(FrameworkElement startingWith)
        {
            // Yields the element itself first, then walks up the visual tree, stopping at the
            // first ancestor that is not a FrameworkElement.
            while (startingWith != null)
            {
                yield return startingWith;
                startingWith = VisualTreeHelper.GetParent(startingWith) as FrameworkElement;
            }
        }
    }
}
