/*
 * Lets an element take on the name scope of the element that owns a proxy. Node finds that owner
 * through Freezable's non-public InheritanceContext property. Setting the attached Source property
 * on a target triggers OnSourceChanged, which reads the owner's name scope and schedules copying
 * it onto the target on the target's dispatcher.
 */
namespace Utility.Wpf
{
    using System.Reflection;
    using System.Windows;
    using System.Windows.Markup;
    using Utility.Wpf.Helpers;

    public class LogicalNodeProxy : Freezable
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(
            "Source", typeof(LogicalNodeProxy), typeof(LogicalNodeProxy),
            new PropertyMetadata(default(LogicalNodeProxy), OnSourceChanged));

        private DependencyObject? _node;
        /// <summary>
        /// Each access repeats the reflection lookup until a context is found. After that the owner
        /// is cached and the proxy frozen, so later reads return the cached object.
        /// </summary>
        public  DependencyObject? Node {
            get {
                if (_node is null)
                {
                    // Use reflection to access the (non-public)
                    // InheritanceContext property.
                    var pinfo = typeof(Freezable).GetProperty(
                        "InheritanceContext", BindingFlags.Instance | BindingFlags.NonPublic)!;
                    _node = pinfo.GetValue(this, null) as DependencyObject;
                    if (_node is not null)
                    {
                        Freeze();
                    }
                }
                return _node;
            }
        }

        public static LogicalNodeProxy GetSource(DependencyObject obj)
        {
            return (LogicalNodeProxy)obj.GetValue(SourceProperty);
        }
        public static void SetSource(DependencyObject dobj, LogicalNodeProxy? value)
        {
            dobj.SetValue(SourceProperty, value);
        }
        private static void OnSourceChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
            // Nothing happens when Source is cleared, when the proxy has no inheritance context
            // yet, or when the owner has no name scope; in those cases the target keeps its own
            // scope.
            if (e.NewValue is not LogicalNodeProxy nso || nso.Node == null)
                return;
            if (NameScope.GetNameScope(nso.Node) is not {} scope)
                return;
            // The assignment is queued at Normal priority on the target's dispatcher through
            // DispatcherObjectHelper.Enqueue instead of running inline.
            DispatcherObjectHelper.Enqueue(dobj.Dispatcher,
                () => NameScope.SetNameScope(dobj, scope),
                System.Windows.Threading.DispatcherPriority.Normal);
        }

        // This Freezable derived class shouldn't be instanced normally
        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this factory to make clones; the copy starts with no cached owner.
            return new LogicalNodeProxy();
        }
    }
}
