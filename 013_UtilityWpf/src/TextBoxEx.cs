/*
 * A TextBox that selects all of its text when it gains keyboard focus or is double-clicked. A
 * mouse-down handler stops the first click from undoing that selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Utility.Wpf
{
    public class TextBoxEx : TextBox
    {
        public TextBoxEx()
        {
            PreviewMouseLeftButtonDown += HandlePreviewMouseLeftButtonDown;
            GotKeyboardFocus += HandleGotKeyboardFocus;
            MouseDoubleClick += HandleMouseDoubleClick;
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest TextBox. If that box
        /// lacks focus, it is focused here and the event is marked handled, so the TextBox's own
        /// click handling does not place the caret and clear the selection. Clicks in a box that
        /// already has focus pass through normally.
        /// </summary>
        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
            while (dependencyObject != null && !(dependencyObject is TextBox))
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            TextBox textBox = dependencyObject as TextBox;
            if ((textBox != null) && (!textBox.IsKeyboardFocusWithin))
            {
                textBox.Focus();
                e.Handled = true;
            }
        }

        private void HandleGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SelectAll(sender);
        }

        private void HandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SelectAll(sender);
        }

        /// <summary>
        /// Shared by both handlers. A sender that is not a TextBox is ignored.
        /// </summary>
        private static void SelectAll(object sender)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                tb.SelectAll();
            }
        }
    }
}
