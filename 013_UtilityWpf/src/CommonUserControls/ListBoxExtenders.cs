using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Utility.Wpf.Helpers;

namespace Utility.Wpf.CommonUserControls
{
    /// <summary>
    /// Attached properties for list boxes. ScrollWhileDragging scrolls the list while something is
    /// dragged over its top or bottom edge, so a drop target out of view can be reached.
    /// ScrollAnimationLength is how long, in milliseconds, each scroll step takes; 0 scrolls at
    /// once.
    /// </summary>
    public static class ListBoxExtenders
    {
        /// <summary>Height of the band at the top and bottom edge that starts scrolling.</summary>
        private const double EdgeSize = 20d;

        /// <summary>Pixels per step when the scroll viewer scrolls by pixel rather than by item.</summary>
        private const double PixelStep = 16d;

        public static readonly DependencyProperty ScrollWhileDraggingProperty =
            DependencyProperty.RegisterAttached("ScrollWhileDragging", typeof(bool), typeof(ListBoxExtenders),
                new PropertyMetadata(false, OnScrollWhileDraggingChanged));

        public static bool GetScrollWhileDragging(DependencyObject element)
        {
            return (bool)element.GetValue(ScrollWhileDraggingProperty);
        }

        public static void SetScrollWhileDragging(DependencyObject element, bool value)
        {
            element.SetValue(ScrollWhileDraggingProperty, value);
        }

        public static readonly DependencyProperty ScrollAnimationLengthProperty =
            DependencyProperty.RegisterAttached("ScrollAnimationLength", typeof(int), typeof(ListBoxExtenders),
                new PropertyMetadata(100));

        public static int GetScrollAnimationLength(DependencyObject element)
        {
            return (int)element.GetValue(ScrollAnimationLengthProperty);
        }

        public static void SetScrollAnimationLength(DependencyObject element, int value)
        {
            element.SetValue(ScrollAnimationLengthProperty, value);
        }

        /// <summary>
        /// Animation target on the ScrollViewer, whose own VerticalOffset is read-only; each
        /// change scrolls the viewer to it.
        /// </summary>
        private static readonly DependencyProperty AnimatedVerticalOffsetProperty =
            DependencyProperty.RegisterAttached("AnimatedVerticalOffset", typeof(double), typeof(ListBoxExtenders),
                new PropertyMetadata(0d, (s, e) => ((ScrollViewer)s).ScrollToVerticalOffset((double)e.NewValue)));

        private static void OnScrollWhileDraggingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
                return;
            element.PreviewDragOver -= HandlePreviewDragOver;
            if ((bool)e.NewValue)
                element.PreviewDragOver += HandlePreviewDragOver;
        }

        private static void HandlePreviewDragOver(object sender, DragEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var scrollViewer = element.FindFirstChild<ScrollViewer>();
            if (scrollViewer == null)
                return;

            var y = e.GetPosition(element).Y;
            int direction = y < EdgeSize ? -1 : y > element.ActualHeight - EdgeSize ? 1 : 0;
            if (direction == 0)
                return;

            // With CanContentScroll the offset counts items, otherwise pixels.
            var step = scrollViewer.CanContentScroll ? 1d : PixelStep;
            var target = Math.Max(0d, Math.Min(scrollViewer.ScrollableHeight, scrollViewer.VerticalOffset + direction * step));
            if (target == scrollViewer.VerticalOffset)
                return;

            var length = GetScrollAnimationLength(element);
            if (length <= 0)
            {
                // Drops a running animation, which would otherwise keep overriding the offset.
                scrollViewer.BeginAnimation(AnimatedVerticalOffsetProperty, null);
                scrollViewer.ScrollToVerticalOffset(target);
            }
            else
            {
                scrollViewer.BeginAnimation(AnimatedVerticalOffsetProperty,
                    new DoubleAnimation(scrollViewer.VerticalOffset, target, TimeSpan.FromMilliseconds(length)));
            }
        }
    }
}
