using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace ModelView
{
    /// <summary>
    /// MouseWheelValueChangeSupported: set to false on a window or panel, the mouse wheel no longer
    /// changes the value of the combo boxes and range controls (sliders, spinners) inside it.
    /// </summary>
    public static class ThreeControlsScrollViewer
    {
        public static readonly DependencyProperty MouseWheelValueChangeSupportedProperty = DependencyProperty.RegisterAttached("MouseWheelValueChangeSupported", typeof(bool), typeof(ThreeControlsScrollViewer), new PropertyMetadata(true, HandleSupportedChanged));

        public static bool GetMouseWheelValueChangeSupported(DependencyObject element) => (bool)element.GetValue(MouseWheelValueChangeSupportedProperty);

        public static void SetMouseWheelValueChangeSupported(DependencyObject element, bool value) => element.SetValue(MouseWheelValueChangeSupportedProperty, value);

        private static void HandleSupportedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element))
                return;
            element.PreviewMouseWheel -= HandlePreviewMouseWheel;
            if (!(bool)e.NewValue)
                element.PreviewMouseWheel += HandlePreviewMouseWheel;
        }

        private static void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            for (var node = e.OriginalSource as DependencyObject; node != null && node != sender; node = VisualTreeHelper.GetParent(node))
            {
                if ((node is ComboBox combo && !combo.IsDropDownOpen) || node is RangeBase)
                {
                    e.Handled = true;
                    return;
                }
            }
        }
    }
}
