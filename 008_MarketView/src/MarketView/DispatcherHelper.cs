namespace MarketView
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Various helper routines for using the Dispatcher.
    /// </summary>
    internal static class DispatcherHelper
    {
        #region Fields

        /// <summary>
        ///     Delegate function for dispatching.
        /// </summary>
        private static readonly DispatcherOperationCallback ExitFrameOperation = ExitFrame;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the dispatcher.
        /// </summary>
        private static Dispatcher Dispatcher => Application.Current?.Dispatcher;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Execute messages until the queue is empty.
        /// </summary>
        /// <param name="priority">A DispatcherPriority that indicates priority preemption.</param>
        public static void PumpFrames(DispatcherPriority priority)
        {
            // create a new Dispatcher Frame (a nested message dispatcher)
            var frame = new DispatcherFrame();

            // dispatch a callback to the current message queue, when getting called,
            // this callback will end the nested message loop
            // note that the priority of this callback should be lower than the priority of messages that need to be processed
            var exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(priority, ExitFrameOperation, frame);

            // pump the nested message loop, the nested message loop will
            // immediately process the messages left inside the message queue
            Dispatcher.PushFrame(frame);

            // If the "exit operation" has not been completed, cancel it.
            if (exitOperation.Status != DispatcherOperationStatus.Completed)
            {
                // Aborting keeps a queued exit callback from running later against a frame that
                // has already ended.
                exitOperation.Abort();
            }
        }

        /// <summary>
        ///     Queues idle work on the UI dispatcher.
        /// </summary>
        /// <param name="priority">
        ///     The priority.
        /// </param>
        public static void InvokeIdleWork(DispatcherPriority priority = DispatcherPriority.ApplicationIdle)
        {
            // Runs a generation 1 collection once the dispatcher reaches the given priority, by
            // default when the application is idle.
            Action clear = () => { GC.Collect(1); };
            BeginInvokeOnUi(clear, priority);
        }

        /// <summary>
        /// Performs no work.
        /// </summary>
        public static void PumpFrames()
        {
        }

        /// <summary>
        /// Invokes the action on the UI dispatcher.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="priority">The priority.</param>
        public static void InvokeOnUi(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // With no running application there is no dispatcher, and the action is silently
            // skipped rather than run inline.
            var dispatcher = Dispatcher;
            if (dispatcher == null)
            {
                return;
            }

            // Blocks the caller until the action has run on the UI thread.
            dispatcher.Invoke(action, priority);
        }

        /// <summary>
        /// Begins invoking the action on the UI dispatcher.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="priority">The priority.</param>
        public static void BeginInvokeOnUi(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // The action is dropped without running when no application dispatcher exists.
            var dispatcher = Dispatcher;
            if (dispatcher == null)
            {
                return;
            }
            dispatcher.BeginInvoke(action, priority);
        }

        /// <summary>
        /// Queues a refresh on the UI dispatcher.
        /// </summary>
        public static void ScheduleIdleWork()
        {
            var dispatcher = Dispatcher;
            if (dispatcher == null)
            {
                return;
            }

            // Queued at the default priority so that command CanExecute states are re-queried on
            // the UI thread.
            dispatcher.BeginInvoke((Action)(() => CommandManager.InvalidateRequerySuggested()));
        }

        /// <summary>
        /// Runs the work action on a background task and posts its completion or error to the dispatcher.
        /// </summary>
        /// <param name="dispatcher">
        /// The dispatcher.
        /// </param>
        /// <param name="workAction">
        /// The work action to perform.
        /// </param>
        /// <param name="completedWorkAction">
        /// The completed work action to perform after the work action.
        /// </param>
        /// <param name="errorHandler">
        /// Called when problem encountered -- usually because dispatcher is not running.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Happens if the work action is null.
        /// </exception>
        public static void InvokeWithCallbacks(this Dispatcher dispatcher, Action workAction, Action completedWorkAction = null, Action<Exception> errorHandler = null)
        {
            if (workAction == null)
            {
                throw new ArgumentNullException("workAction");
            }

            // The task is started and then dropped; callers cannot await it, and any errors only
            // reach errorHandler.
            var operation = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The work runs on a thread-pool thread, so it must not touch UI objects
                    // directly.
                    workAction();

                    // The completion callback is posted only after the work succeeds; it is
                    // skipped when the work throws.
                    if (completedWorkAction != null)
                    {
                        // Post the completed work to the Dispatcher.
                        dispatcher.BeginInvoke(completedWorkAction);
                    }
                }
#pragma warning disable S2221 // "Exception" should not be caught when not required by called methods
                catch (Exception ex)
#pragma warning restore S2221 // "Exception" should not be caught when not required by called methods
                {
                    // Without an error handler the exception is swallowed and nothing is reported.
                    if (errorHandler != null)
                    {
                        // The exception is captured in the closure so the handler receives it on
                        // the dispatcher thread.
                        dispatcher.BeginInvoke((Action)(() => errorHandler(ex)));
                    }
                }
            });
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Delegate function to exit a frame.
        /// </summary>
        /// <param name="obj">
        ///     The parameter made available by the dispatcher.
        /// </param>
        /// <returns>
        ///     Returned object.
        /// </returns>
        private static object ExitFrame(object obj)
        {
            // Setting Continue to false makes PushFrame return once the pending messages ahead of
            // this callback have been processed.
            if (obj is DispatcherFrame frame)
            {
                frame.Continue = false;
            }

            return null;
        }

        #endregion
    }
}
