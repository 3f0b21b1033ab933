/*
 * Carries a DataContext on a Freezable, the WPF base type that gains an inheritance context inside
 * resources, so bindings can reach it from there. DataContextProperty reuses the framework's
 * DataContext property through AddOwner instead of registering a new one. DebugName is only a
 * stored label.
 */
namespace Utility.Wpf
{
    using System.Windows;

    public class DataContextProxy : Freezable
    {
        public static readonly DependencyProperty DataContextProperty =
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataContextProxy));
        public static readonly DependencyProperty DebugNameProperty =
            DependencyProperty.Register("DebugName", typeof(string), typeof(DataContextProxy));

        public object DataContext
        {
            get => GetValue(DataContextProperty);
            set => SetValue(DataContextProperty, value);
        }

        public string DebugName
        {
            get => (string)GetValue(DebugNameProperty);
            set => SetValue(DebugNameProperty, value);
        }

        // This Freezable derived class shouldn't be instanced normally
        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this factory to make clones; it returns a new, empty proxy.
            return new DataContextProxy();
        }

        protected override void OnChanged()
        {
            base.OnChanged();
        }
    }
}
