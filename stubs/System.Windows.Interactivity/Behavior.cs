// Stand-in for the System.Windows.Interactivity library, which no package registry serves:
// only the behavior base class that the project's behaviors derive from. Attach and Detach
// really set and clear the associated object and call OnAttached and OnDetaching.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// A reusable piece of behavior attached to one object of type T at a time.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        /// <summary>Sets the associated object and calls OnAttached.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        /// <summary>Calls OnDetaching while the object is still set, then clears it.</summary>
        public void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
