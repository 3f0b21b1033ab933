/*
 * Runs a delegate on a thread-pool task and lets the owner decide, through callbacks, whether to
 * keep waiting when it runs slow and whether to retry when it throws. ExecuteFuncAsync and
 * ExecuteActionAsync loop over attempts; each attempt either awaits Task.Run directly or goes
 * through a timed attempt method when a timeout is given. A slow attempt raises OnTakingTooLong
 * and parks on a TaskCompletionSource that CompleteTimeoutWait resolves. A thrown exception raises
 * OnFaulted and parks until CompleteFaultWait answers, so every handler of those events must lead
 * to the matching Complete call, or the wait never ends.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace MarketView
{
    /// <summary>
    /// Execute an action or Func on another thread, report when it takes too long, and ask
    /// whether to retry when it throws.
    /// </summary>
    internal sealed class ResilientInvoker
    {
        /// <summary>
        /// Pending answers shared by all calls on this instance; each is replaced on every new
        /// wait, so only the most recent wait can be answered.
        /// </summary>
        private TaskCompletionSource<bool> _cancelOnTakingTooLong, _cancelOnError;
        /// <summary>
        /// Property-style handlers: assigning replaces any earlier handler rather than adding to
        /// it.
        /// </summary>
        public EventHandler OnTakingTooLong { get; set; }
        public EventHandler<Exception> OnFaulted { get; set; }


        public async Task<A> ExecuteFuncAsync<A>(string operationName, Func<A> operation,
                                                 int? timeoutSeconds = null)
        {
            Trace.WriteLine($"[SA-{operationName}] Begin ExecuteAsyncWithAwaiter Main Task Thread ID: {Thread.CurrentThread.ManagedThreadId}");
            // Counts failures for the trace only; the post-increment means the first exception is
            // logged as 0.
            var failCounter = 0;
            var retry = true;
            while (retry)
            {
                try
                {
                    // With a timeout the attempt may end early with default(A) if the owner stops
                    // waiting; without one it simply awaits the delegate.
                    if (timeoutSeconds != null)
                        return await RunFuncAttemptAsync<A>(operation, timeoutSeconds.Value);
                    return await Task.Run(operation);
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"[SA-{operationName}] Exception {failCounter++} file {operationName} {e}", "Async Exception Handling");
                    // Retry continues only if CompleteFaultWait(true) is received; false ends the
                    // loop.
                    retry = await NotifyFaultAsync(e);
                }
            }

            // Reached only when the owner declines to retry, so callers cannot tell this default
            // from a real default result.
            return default;
        }

        /// <param name="timeoutSeconds">Time in seconds</param>
        public async Task<bool> ExecuteActionAsync(string operationName, Action action,
                                                   int? timeoutSeconds = null,
                                                   [System.Runtime.CompilerServices.CallerMemberName] string callerName = "")
        {
            Trace.WriteLine($"[SA-{operationName}] Begin ExecuteDelegateAsyncWithAwaiter");
            var failCounter = 0;
            var retry = true;
            while (retry)
            {
                try
                {
                    if (timeoutSeconds != null)
                        return await RunActionAttemptAsync(action, timeoutSeconds.Value, callerName);
                    // Exceptions from the action surface here and are handled by the catch below.
                    await Task.Run(action);
                    return true;
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"[SA-{operationName}] Exception {failCounter++} file {operationName} {e}", "Async Exception Handling");
                    retry = await NotifyFaultAsync(e);
                }
            }

            // False means the owner gave up after a failure; a timed attempt that was abandoned
            // also returns false, from RunActionAttemptAsync.
            return false;
        }

        /// <param name="timeoutSeconds">Timespan in seconds</param>
        private async Task<A> RunFuncAttemptAsync<A>(Func<A> func, int timeoutSeconds)
        {
            // The job starts before the timer, so the timeout covers its whole run, e.g. 5 seconds
            // gives a 5000 ms delay.
            var jobToExectueTask = Task.Run(func);
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                // The delay token is cancelled later only to stop the timer; it does not stop the
                // job.
                var taskDone = await Task.WhenAny(jobToExectueTask, Task.Delay(timeoutSeconds * 1000, cancellationTokenSource.Token));
                if (taskDone != jobToExectueTask)
                {
                    // A new source is created for each slow attempt, so CompleteTimeoutWait
                    // only answers the latest wait. It is set before raising OnTakingTooLong so
                    // that a handler which answers at once still finds it.
                    _cancelOnTakingTooLong = new TaskCompletionSource<bool>();
                    OnTakingTooLong?.Invoke(this, EventArgs.Empty);
                    // If the job already finished or has not started running, the wait for an
                    // answer is skipped and the job is awaited directly below.
                    if (jobToExectueTask.Status == TaskStatus.Running)
                    {
                        taskDone = await Task.WhenAny(jobToExectueTask, _cancelOnTakingTooLong.Task);
                        if (taskDone == _cancelOnTakingTooLong.Task)
                        {
                            // didn't finish in time.
                            if (!_cancelOnTakingTooLong.Task.Result)
                            {
                                cancellationTokenSource.Cancel(); // don't wait any more.
                                return default;
                            }
                        }

                        // Whether the job or this second delay finishes first, control falls
                        // through to awaiting the job itself.
                        taskDone = await Task.WhenAny(jobToExectueTask, Task.Delay(timeoutSeconds * 1000, cancellationTokenSource.Token));
                    }
                }
                cancellationTokenSource.Cancel();
                // Awaiting rethrows any exception from the job, which reaches the retry loop in
                // ExecuteFuncAsync.
                await jobToExectueTask;

                return jobToExectueTask.Result;
            }
        }


        /// <param name="timeoutSeconds">Timespan in seconds</param>
        private async Task<bool> RunActionAttemptAsync(Action action, int timeoutSeconds, string callerName)
        {
            // Same flow as RunFuncAttemptAsync, with true for completion and false for an
            // abandoned wait.
            var jobToExectueTask = Task.Run(action);
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                var taskDone = await Task.WhenAny(jobToExectueTask, Task.Delay(timeoutSeconds * 1000, cancellationTokenSource.Token));
                if (taskDone != jobToExectueTask)
                {
                    _cancelOnTakingTooLong = new TaskCompletionSource<bool>();
                    OnTakingTooLong?.Invoke(this, EventArgs.Empty);
                    if (jobToExectueTask.Status == TaskStatus.Running)
                    {
                        taskDone = await Task.WhenAny(jobToExectueTask, _cancelOnTakingTooLong.Task);
                        if (taskDone == _cancelOnTakingTooLong.Task)
                        {
                            // didn't finish in time.
                            if (!_cancelOnTakingTooLong.Task.Result)
                            {
                                cancellationTokenSource.Cancel(); // don't wait any more.
                                return false;
                            }
                        }

                        taskDone = await Task.WhenAny(jobToExectueTask, Task.Delay(timeoutSeconds * 1000, cancellationTokenSource.Token));
                    }
                }
                cancellationTokenSource.Cancel();
                // Rethrows the action's exception to ExecuteActionAsync for the retry question.
                await jobToExectueTask;

                return true;
            }
        }

        private async Task<bool> NotifyFaultAsync(Exception fault)
        {
            var message = GetFaultMessage(fault);
            // Created before OnFaulted is raised so a handler that answers synchronously finds it.
            _cancelOnError = new TaskCompletionSource<bool>();
            OnFaulted?.Invoke(this, fault);
            var cancelResult = await _cancelOnError.Task;
            // Cleared so a late CompleteFaultWait is a no-op once this wait is over.
            _cancelOnError = null;
            return cancelResult; // retry
        }

        public void CompleteTimeoutWait(bool action)
        {
            // TrySetResult ignores calls after the first answer, and the call does nothing before
            // any slow attempt has happened.
            _cancelOnTakingTooLong?.TrySetResult(action); // true keeps waiting, false stops waiting.
        }

        public void CompleteFaultWait(bool action)
        {
            _cancelOnError?.TrySetResult(action); // true retries, false gives up.
        }

        /// <summary>
        /// TimeoutException is matched before CommunicationException; any other exception gets the
        /// generic message.
        /// </summary>
        internal static string GetFaultMessage(Exception exception)
        {
            return
                exception switch // https://learn.microsoft.com/en-us/dotnet/fundamentals/runtime-libraries/system-timeoutexception
                { // Socket closed, or some other timeout problem. https://learn.microsoft.com/en-us/dotnet/framework/wcf/diagnosing-and-troubleshooting-communication-exceptions-and-faults
                    TimeoutException _ => "Connexion takes too long. Check the configuration of the communication module.",
                    System.ServiceModel.CommunicationException _ => "Check the configuration of the communication module.",
                    _ => "Unknown Error. The service may be unable to process the request."
                };
        }
    }
}
