/*
 * Extension methods walk the WPF element tree in both directions. Downward searches use only
 * VisualTreeHelper children. Upward searches go through GetParent, which prefers the content or
 * logical parent and falls back to the visual parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Utility.Wpf.Helpers
{
    public static class DependencyObjectHelper
    {
        /// <summary>
        /// Yields current first, even when it is null, then each descendant depth-first with every
        /// node before its own children.
        /// </summary>
        public static IEnumerable<DependencyObject> VisualDescendants(this DependencyObject current)
        {
            yield return current;
            if (current is null) yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
            {
                var next = VisualTreeHelper.GetChild(current, i);
                foreach (var child in next.VisualDescendants())
                    yield return child;
            }
        }
        public static IEnumerable<T> VisualDescendants<T>(this DependencyObject current)
        {
            return current.VisualDescendants().OfType<T>();
        }
        /// <summary>
        /// Starts from the parent, never current itself, and returns null once the walk passes the
        /// root.
        /// </summary>
        public static T? FindParent<T>(this DependencyObject? current) where T : DependencyObject
        {
            if (current is null) return default(T);

            var parent = GetParent(current);
            return parent as T ?? FindParent<T>(parent);
        }
        public static bool HasParent<T>(this DependencyObject? current) where T : DependencyObject
        {
            if (current is null) return false;

            var parent = GetParent(current);
            if (parent is T) return true;

            return HasParent<T>(parent);
        }
        /// <summary>
        /// The name match is ordinal and case-sensitive; parents that are not FrameworkElements are
        /// stepped over and the walk continues.
        /// </summary>
        public static bool HasParentWithName(this DependencyObject? current, string name)
        {
            if (current is null) return false;

            var parent = GetParent(current);
            if (parent is null) return false;

            if (parent is FrameworkElement fe && fe.Name == name) return true;

            return parent.HasParentWithName(name);
        }
        public static T? FindFirstChild<T>(this DependencyObject? current, Func<T, bool>? predicate = null) where T : DependencyObject
        {
            return current.FindFirstChild(x => (x is T t) && (predicate?.Invoke(t) ?? true)) as T;
        }
        /// <summary>
        /// Tests all direct children before descending, then searches each child's subtree in turn.
        /// The result is therefore not strictly breadth-first: a match three levels under the first
        /// child wins over one two levels under the second. current itself is never tested.
        /// </summary>
        public static DependencyObject? FindFirstChild(this DependencyObject? current, Func<DependencyObject, bool> predicate)
        {
            if (predicate is null) throw new ArgumentNullException(nameof(predicate));

            if (current is null) return null;

            var children = VisualTreeHelper.GetChildrenCount(current);
            for (int i = 0; i < children; i++)
            {
                var child = VisualTreeHelper.GetChild(current, i);
                if (predicate(child)) return child;
            }
            for (int i = 0; i < children; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(current, i);
                child = child.FindFirstChild(predicate);
                if (child != null) return child;
            }
            return null;
        }
        /// <summary>
        /// ContentElements try ContentOperations.GetParent, then their logical parent, and never
        /// reach VisualTreeHelper, which accepts only visuals. A FrameworkElement's logical Parent
        /// wins when set; otherwise the visual parent is used.
        /// </summary>
        private static DependencyObject? GetParent(DependencyObject current)
        {
            if (current is null) return null;

            if (current is ContentElement contentElement)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return parent;

                var fce = contentElement as FrameworkContentElement;
                return fce?.Parent;
            }

            if (current is FrameworkElement frameworkElement)
            {
                DependencyObject parent = frameworkElement.Parent;
                if (parent != null) return parent;
            }

            return VisualTreeHelper.GetParent(current);
        }
        /// <summary>
        /// The walk moves upward while nodes are Visuals, and the null past the root is not a
        /// Visual, so it ends with false. A null checkParent matches that null and gives true.
        /// </summary>
        public static bool IsChildOf(this DependencyObject current, DependencyObject checkParent)
        {
            if (!(current is Visual)) return false;
            var parent = GetParent(current);
            if (parent == checkParent) return true;
            return parent.IsChildOf(checkParent);
        }
        /// <summary>
        /// Pass Hidden instead of the Collapsed default to keep the element's layout space when the
        /// value is false.
        /// </summary>
        public static Visibility ToVisibility(this bool value, Visibility invisibleOption = Visibility.Collapsed)
        {
            return value ? Visibility.Visible : invisibleOption;
        }
    }
}
