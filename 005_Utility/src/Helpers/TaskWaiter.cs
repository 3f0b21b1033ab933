/*
 * Runs functions one at a time on a thread-pool task while the caller blocks until each one
 * finishes, passing a single value through Wait and Then and recording the first exception. Both
 * methods hold _sync while they start the task, then sleep in Monitor.Wait. Monitor.Wait releases
 * the lock, so the task can take it, store its result, set finished and pulse the caller awake.
 * Once an exception is stored, later Wait and Then calls return at once without running anything.
 * Result then reports the last good value together with that exception.
 */
#region using

using System;

#endregion

namespace Utility.Helpers
{

    #region Class TaskWaiterResult

    public class TaskWaiterResult<TPayload>
    {
        /// <summary>
        /// Only code in this assembly can construct it; TaskWaiter.Result builds one on each read.
        /// </summary>
        internal TaskWaiterResult(TPayload result, System.Exception exceptionObj)
        {
            this.ExceptionObj = exceptionObj;
            Data = result;
        }

        #region properties
        public System.Exception ExceptionObj { get; private set; }
        public TPayload Data { get; private set;}
        #endregion
    }

    #endregion

    #region class TaskWaiter

    /// <summary>
    /// <para>
    /// Provides an object that you can use to kick off one parallel operation
    /// while wait for it.  Useful when you need to prepare a complicated expression
    /// or method, then do something concurrently, and then evaluate the complicated
    /// expression.
    /// </para>
    /// <para>
    /// Why is this useful?  Because if evaluating p like
    /// RunSomeLongOperation(ThisLongOperation()) a blocking method, the operations cannot proceed
    /// concurrently.  This object wraps the logic of setting up the call and instantiating a thread
    /// to do it.
    /// </para>
    /// </summary>
    /// <typeparam name="TPayload"></typeparam>
    public class TaskWaiter<TPayload>
    {
        private TPayload _result;
        /// <summary>
        /// Non-null after a step throws; while it is set, every later Wait or Then is skipped.
        /// </summary>
        private System.Exception _exception;

        private readonly object _sync = new object();

        public TaskWaiter(TPayload initial)
        {
            this._result = initial;
        }

        public TaskWaiter():this(default(TPayload))
        { }

        public TaskWaiter<TPayload> Wait(Func<TPayload> func)
        {
            if(null == this._exception)
            {
                // A local captured by the task lambda. It is read and written only under _sync, so
                // the loop below sees the task's write.
                bool finished = false;
                lock(_sync)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                        { 
                            lock(_sync)
                            {
                                try
                                {
                                    this._result = func();
                                }
                                catch (System.Exception unexpectException)
                                {
                                    // On failure _result keeps its previous value; the exception
                                    // is logged and kept for Result.
                                    this._exception = unexpectException;
                                    Logging.Log.Error(unexpectException);
                                }
                                finished = true;
                                System.Threading.Monitor.PulseAll(_sync);
                            }
                        }
                        , System.Threading.CancellationToken.None
                        , System.Threading.Tasks.TaskCreationOptions.None
                        , System.Threading.Tasks.TaskScheduler.Default);

                    // Monitor.Wait releases _sync so the task can enter its lock. finished is
                    // checked again after every wake-up, so a pulse for another waiter on the same
                    // lock cannot end the wait early.
                    while(!finished)
                        System.Threading.Monitor.Wait(_sync);
                }
            }
            return this;
        }

        public TaskWaiter<TPayload> Then(Func<TPayload,TPayload> transform)
        {
            if(null == this._exception)
            {
                bool finished = false;
                lock(this._sync)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            lock(this._sync)
                            {
                                try
                                {
                                    // transform receives the value left by the previous step, or
                                    // the constructor's initial value when Then is called first.
                                    this._result = transform(_result);
                                }
                                catch(System.Exception unexpectException)
                                {
                                    this._exception = unexpectException;
                                    Logging.Log.Error(unexpectException);
                                }
                                finished = true;
                                System.Threading.Monitor.PulseAll(this._sync);
                            }
                        }
                        , System.Threading.CancellationToken.None
                        , System.Threading.Tasks.TaskCreationOptions.None
                        , System.Threading.Tasks.TaskScheduler.Default);

                    // Same wait as in Wait: the caller wakes only after the transform has stored
                    // its result or its exception.
                    while(!finished)
                        System.Threading.Monitor.Wait(this._sync);
                }
            }
            return this;
        }

        #region properties

        public TaskWaiterResult<TPayload> Result
        {
            // Builds a new snapshot on every read without waiting, because Wait and Then return
            // only after their step has finished.
            get { return new TaskWaiterResult<TPayload>(this._result, this._exception); }
        }

        #endregion

    }

    #endregion

}
