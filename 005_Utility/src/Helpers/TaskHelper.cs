/*
 * Extension methods that start tasks and continuations so that each delegate runs inside a
 * Log.NamedThread scope, which lets log lines be traced back to the work that wrote them. Most
 * overloads read the current log thread name on the calling thread, before any work is queued, and
 * join it to the given name. A task named "Load" started from a thread named "Main" therefore logs
 * as "Main->Load". The StartNew overloads that take a plain Action, or an Action<T> with state,
 * use the given name alone. GetTextResult turns a task into short text for display.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utility.Logging;

#endregion

namespace Utility.Helpers
{
    public static class TaskHelper
    {
        /// <summary>
        /// A null task gives "Unknown". A task that has not run to completion gives its status
        /// name, such as "Running" or "Faulted". A completed task gives its result formatted as
        /// text, which is empty when the result is null. Result is read only after RanToCompletion
        /// is confirmed, so the read never blocks.
        /// </summary>
        public static string GetTextResult<T>(this Task<T> task)
        { 
            if(null == task)
                return "Unknown";

            return task.Status != TaskStatus.RanToCompletion ? string.Format("{0}", task.Status) : string.Format("{0}", task.Result);
        }

        #region Custom Threads

        //Starts a TPL task, uses Log.NamedThread to name the thread so that we can un-scramble our logs.
        public static Task<T> StartNew<T>(this TaskFactory factory, string threadName, Func<T> function)
        {


            // Read here rather than inside the lambda, because inside it the worker thread would
            // report its own name instead of the caller's.
            string parentThreadName = Log.GetLogThreadName();
            return factory.StartNew(() =>
            {
                // The object from Log.NamedThread is disposed when function returns or throws; an
                // exception still faults the returned task.
                using (Log.NamedThread(parentThreadName + "->" + threadName))
                {
                    return function.Invoke();
                }
            });
        }

        //Starts a TPL task, uses Log.NamedThread to name the thread so that we can un-scramble our logs.
        public static Task StartNew(this TaskFactory factory, string threadName, Action action, System.Threading.CancellationToken cancellationToken, TaskCreationOptions creationOptions, TaskScheduler scheduler)
        {
            string parentThreadName = Log.GetLogThreadName();
            return factory.StartNew(() =>
            {
                using (Log.NamedThread(parentThreadName + "->" + threadName))
                {
                    action.Invoke();
                }
            }, cancellationToken, creationOptions, scheduler);
        }

        /// <summary>
        /// The parent name is captured when the continuation is registered, not when the antecedent
        /// task finishes.
        /// </summary>
        public static Task ContinueWith(this Task task, string threadName, Action<Task> continuationAction, System.Threading.CancellationToken cancellationToken, TaskContinuationOptions continuationOptions, TaskScheduler scheduler)
        {
            string parentThreadName = Log.GetLogThreadName();
            return task.ContinueWith(t =>
            {
                using (Log.NamedThread(parentThreadName + "->" + threadName))
                {
                    continuationAction.Invoke(t);
                }
            }, cancellationToken, continuationOptions, scheduler);
        }

        public static Task ContinueWith(this Task task, string threadName, Action<Task> continuationAction, TaskScheduler scheduler)
        {
            string parentThreadName = Log.GetLogThreadName();
            return task.ContinueWith(t =>
            {
                using (Log.NamedThread(parentThreadName + "->" + threadName))
                {
                    continuationAction.Invoke(t);
                }
            }, scheduler);
        }

        public static Task ContinueWith(this Task task, string threadName, Action<Task> continuationAction)
        {
            string parentThreadName = Log.GetLogThreadName();
            return task.ContinueWith(t =>
            {
                using (Log.NamedThread(parentThreadName + "->" + threadName))
                {
                    continuationAction.Invoke(t);
                }
            });
        }

        public static Task ContinueWith<T>(this Task<T> task, string threadName, Action<Task<T>> continuationAction)
        {
            string parentThreadName = Log.GetLogThreadName();
            return task.ContinueWith(t =>
            {
                using (Log.NamedThread(parentThreadName + "->" + threadName))
                {
                    continuationAction.Invoke(t);
                }
            });
        }

        public static Task ContinueWith(this Task task, string threadName, Action<Task> continuationAction, TaskContinuationOptions continuationOptions)
        {
            string parentThreadName = Log.GetLogThreadName();
            return task.ContinueWith(t =>
            {
                using (Log.NamedThread(parentThreadName + "->" + threadName))
                {
                    continuationAction.Invoke(t);
                }
            }, continuationOptions);
        }

        public static Task ContinueWith(this IEnumerable<Task> tasks, string threadName, Action continuationAction)
        {
            // No continuation options are passed, so this runs once every task has finished,
            // whether it succeeded, faulted or was cancelled. The continuation receives no task,
            // so any failures must be read from the input tasks. The sequence is enumerated once,
            // by ToArray.
            return Task.WhenAll(tasks.ToArray()).ContinueWith(threadName, t =>
            {
                continuationAction.Invoke();
            });
        }

        //Starts a TPL task, uses Log.NamedThread to name the thread so that we can un-scramble our logs.
        public static Task StartNew(this TaskFactory factory, string threadName, Action action)
        {
            return factory.StartNew(() =>
            {
                // Unlike the overloads above, no parent name is prefixed here.
                using (Log.NamedThread(threadName))
                {
                    action.Invoke();
                }
            });
        }

        //Starts a TPL task, uses Log.NamedThread to name the thread so that we can un-scramble our logs.
        public static Task StartNew<T>(this TaskFactory factory, string threadName, Action<T> action, T state)
        {
            return factory.StartNew(() =>
            {
                using (Log.NamedThread(threadName))
                {
                    // state is captured when StartNew is called and is passed unchanged to action
                    // on the worker thread.
                    action.Invoke(state);
                }
            });
        }

        #endregion

    }
}
