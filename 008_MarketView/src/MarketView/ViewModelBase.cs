/*
 * A base for WPF view models that tracks busy and dirty flags with change notifications, hands out
 * a shared cancellation token, and registers routed command bindings with CommandManager per
 * class. Changes to IsBusy and IsRequestingBars also re-announce IsBusyCalculating, which combines
 * them. Command bindings are recorded both in CommandManager's class-wide registry, keyed by the
 * runtime type, and in this instance's own collection. Dispose uses that collection to take this
 * instance's bindings back out of the registry and releases the cancellation source.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;
using System.Collections.Specialized;
using ModelView;

namespace MarketView
{
    #region Class ViewModelBase
    /// <summary>
    /// Base class for user interface related classes.
    /// </summary>
    internal abstract class ViewModelBase : ObservableViewModel, IDisposable
    {
        protected bool BusyState;
        #region Properties
        /// <summary>
        /// Indicates whether this object is busy with a long running process.
        /// </summary>
        public bool IsBusy
        {
            get { return BusyState; }
            set
            {
                // Only a real change of value raises the extra notifications, so the derived
                // IsBusyCalculating is re-announced before IsBusyChanged listeners run.
                if (SetProperty(ref BusyState, value, nameof(IsBusy)))
                {
                    OnPropertyChanged(nameof(IsBusyCalculating));
                    OnIsBusyChanged();
                }
            }
        }

        public event EventHandler IsBusyChanged;

        protected virtual void OnIsBusyChanged()
        {
            // The delegate is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null to invoke.
            EventHandler handler = IsBusyChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected bool DirtyState;

        public virtual bool IsDirty
        {
            get {return DirtyState;}
            set {
                // IsDirtyChanged fires only when SetProperty reports a changed value, so setting
                // the same value twice raises it once.
                if (SetProperty(ref DirtyState, value, nameof(IsDirty))) {
                    OnIsDirtyChanged();
                }
            }
        }

        public event EventHandler IsDirtyChanged;

        protected virtual void OnIsDirtyChanged()
        {
            EventHandler handler = IsDirtyChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private bool _isBusyCalculating;
        /// <summary>
        /// Indicates whether this item is busy calculating.
        /// </summary>
        public bool IsBusyCalculating
        {
            get
            {
                // True if any of the three flags is set; for example IsBusy true with the backing
                // field false still reads true. The setter notifies only this property, and the
                // other two flags re-announce it themselves.
                return IsRequestingBars || _isBusyCalculating || IsBusy;
            }
            set
            {
                SetProperty(ref _isBusyCalculating, value, nameof(IsBusyCalculating));
            }
        }

        private bool _isRequestingBars;
        public bool IsRequestingBars
        {
            get
            {
                return _isRequestingBars;
            }
            set
            {
                // Bar requests feed into IsBusyCalculating, so a changed value must re-announce
                // that derived property too.
                if (SetProperty(ref _isRequestingBars, value, nameof(IsRequestingBars))) {
                    OnPropertyChangedExpression(() => IsBusyCalculating);
                }
            }
        }
        #endregion

        #region Cancellation
        /// <summary>
        /// Guards creation, cancellation and disposal of CancellationSource so these never
        /// interleave.
        /// </summary>
        private readonly object _syncCancellation = new object();
        protected CancellationTokenSource CancellationSource;
        protected CancellationToken GetCancellationToken()
        {
            lock (_syncCancellation)
            {
                // The source is created lazily and reused, so every caller gets the same token
                // until ResetCancellation clears it. A token that has been cancelled stays
                // cancelled until then.
                if (CancellationSource == null)
                    CancellationSource = new CancellationTokenSource();
                return CancellationSource.Token;
            }
        }

        public bool IsCancellationRequested
        {
            get
            {
                // The field is read once into a local so a concurrent reset between the null check
                // and the use cannot yield null.
                var cts = CancellationSource;
                if (cts == null)
                    return false;
                return cts.IsCancellationRequested;
            }
        }
        public void CancelOperations()
        {
            lock (_syncCancellation)
            {
                // Does nothing when no token was ever handed out or when cancellation is already
                // requested, so repeated calls are harmless.
                if (CancellationSource == null || CancellationSource.IsCancellationRequested)
                    return;

                CancellationSource.Cancel(false);
                var ct = CancellationSource.Token;
                if (ct.CanBeCanceled)
                    ct.WaitHandle.WaitOne();
            }
        }

        internal void ResetCancellation()
        {
            lock (_syncCancellation)
            {
                // After this, the next GetCancellationToken call creates a fresh, uncancelled
                // source.
                if (CancellationSource != null)
                    CancellationSource.Dispose();
                CancellationSource = null;
            }
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cancellation state is released first, then this instance's command bindings are
                // withdrawn from the class-wide registry.
                ResetCancellation();
                RemoveOwnClassCommandBindings();
            }
        }

        private void RemoveOwnClassCommandBindings()
        {
            // CommandManager keeps class bindings in a non-public static field, so it is read by
            // reflection. The dictionary maps a type to its CommandBindingCollection.
            var classWideCommandBindings = (HybridDictionary)typeof(CommandManager).GetField("_classCommandBindings", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField).GetValue(null);
            lock (classWideCommandBindings.SyncRoot)
            {
                // The registry entry is shared by every instance of the same runtime type, so only
                // the bindings this instance added are removed.
                var classCommandBindings = (CommandBindingCollection)classWideCommandBindings[GetType()];
                if (classCommandBindings == null)
                    return;
                foreach (CommandBinding cb in _commandBindings)
                    classCommandBindings.Remove(cb);
                // The type's entry is dropped once no bindings remain for it.
                if (classCommandBindings.Count == 0)
                    classWideCommandBindings.Remove(GetType());
            }
        }
        #endregion

        #region Command Bindings
        readonly System.Windows.Input.CommandBindingCollection _commandBindings = new System.Windows.Input.CommandBindingCollection();

        public CommandBindingCollection CommandBindings
        {
            get { return _commandBindings; }
        }

        protected void AddCommandBinding(RoutedCommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            // Without an executed handler nothing is registered, and the null result is ignored
            // silently.
            if (executed == null)
                return;
            var cb = CommandHandlers.CreateCommandBinding(command, executed, canExecute);
            // Each binding goes into both the class-wide registry and the local collection; the
            // local copy is what Dispose uses to find it again. Calling this twice for one command
            // adds two bindings.
            CommandManager.RegisterClassCommandBinding(GetType(), cb);
            CommandBindings.Add(cb);
        }
        protected void AddAsyncCommandBinding(RoutedCommand command, ExecutedRoutedEventAsyncHandler executed, CanExecuteRoutedEventHandler canExecute = null)
        {
            if (executed == null)
                return;
            // Same as AddCommandBinding, but the binding is built from an asynchronous executed
            // handler.
            var cb = CommandHandlers.CreateAsyncCommandBinding(command, executed, canExecute);
            CommandManager.RegisterClassCommandBinding(GetType(), cb);
            CommandBindings.Add(cb);
        }

        protected void SetCommandHandlers(RoutedCommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            // A null command leaves all bindings unchanged.
            if (command == null)
                return;

            // Bindings for this command are first removed from this instance's collection and then
            // from the class-wide registry for the runtime type.
            RemoveClassWideCommandHandler(_commandBindings, command, executed, canExecute);

            RegisterClassWideCommandHandlersIfNecessary(command, executed, canExecute);

            AddClassWideCommandHandlersObjectHandler(command, executed);
            AddClassWideCanExecuteObjectHandler(command, canExecute);

        }

        private void RemoveClassWideCommandHandler(CommandBindingCollection commandBindingCollection, RoutedCommand routedCommand, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            if (commandBindingCollection == null)
                return;

            // The loop runs backwards so that RemoveAt does not shift entries that have not yet
            // been visited.
            for (int i = commandBindingCollection.Count - 1; i >= 0; i--)
            {
                if (commandBindingCollection[i] == null)
                    continue;

                // Bindings are matched by command reference. The given handlers are unsubscribed
                // before the binding itself is removed.
                if (routedCommand == commandBindingCollection[i].Command)
                {
                    commandBindingCollection[i].CanExecute -= canExecute;
                    commandBindingCollection[i].Executed -= executed;
                    commandBindingCollection.RemoveAt(i);
                }
            }
        }

        private void RegisterClassWideCommandHandlersIfNecessary(RoutedCommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            var type = typeof(CommandManager);
            var classWideCommandBindings = (HybridDictionary)type.GetField("_classCommandBindings", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField).GetValue(null);

            var currentType = GetType();

            // This is null when no class binding has yet been registered for this type, and
            // RemoveClassWideCommandHandler then returns at once.
            var classCommandBindings = (CommandBindingCollection)classWideCommandBindings[currentType];

            RemoveClassWideCommandHandler(classCommandBindings, command, executed, canExecute);

            // As in Dispose, an emptied entry is removed from the registry.
            if (classCommandBindings != null && classCommandBindings.Count == 0)
                classWideCommandBindings.Remove(currentType);
        }

        private void AddClassWideCanExecuteObjectHandler(RoutedCommand command, CanExecuteRoutedEventHandler canExecute)
        {
            foreach (CanExecuteRoutedEventHandler handler in canExecute.GetInvocationList())
                canExecute = (CanExecuteRoutedEventHandler)Delegate.Remove(canExecute, handler);
        }

        private void AddClassWideCommandHandlersObjectHandler(RoutedCommand command, ExecutedRoutedEventHandler executed)
        {
            foreach (ExecutedRoutedEventHandler handler in executed.GetInvocationList())
                executed = (ExecutedRoutedEventHandler)Delegate.Remove(executed, handler);
        }
        #endregion
    }
    #endregion

}
