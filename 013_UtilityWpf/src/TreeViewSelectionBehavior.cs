/*
 * Exposes a TreeView's selection as a bindable SelectedItem property. Each SelectedItemChanged of
 * the TreeView copies the new item into SelectedItem. In the other direction, setting SelectedItem
 * selects it in the tree only when the value is itself a TreeViewItem; any other value is stored
 * but selects nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Utility.Wpf
{
    public class TreeViewSelectionBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof (TreeViewSelectionBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue as TreeViewItem;
            if (newValue != null)
            {
                // Setting IsSelected raises SelectedItemChanged, which writes the same value back.
                // Because the dependency property value is unchanged, the callback does not run
                // again, so there is no loop.
                newValue.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
