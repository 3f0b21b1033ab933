namespace ModelView.Views.Helpers
{
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    ///     A resource that picks up the DataContext of the element holding it, so that bindings and
    ///     converters outside the visual tree can reach it.
    /// </summary>
    public class DataContextSpy : Freezable
    {
        public static readonly DependencyProperty DataContextProperty =
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataContextSpy));

        public DataContextSpy()
        {
            // An empty binding follows the inherited DataContext of the host.
            BindingOperations.SetBinding(this, DataContextProperty, new Binding());
        }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new DataContextSpy();
        }
    }
}
