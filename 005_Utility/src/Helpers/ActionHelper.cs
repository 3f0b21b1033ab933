/*
 * Extension helpers that re-run a failing delegate, pausing with Thread.Sleep between attempts,
 * plus a helper that runs an action after a fixed delay on a thread-pool task. The three retry
 * methods share one loop: call the delegate, report the exception, rethrow once attempts are used
 * up, otherwise sleep and go round again. They count differently. The void Retry takes the total
 * number of attempts. The Func and async versions take the number of retries after the first call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Utility.Logging;

namespace Utility.Helpers
{
    public static class ActionHelper
    {
        /// <summary>
        /// Retry the specified action n number of times at x intervals.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="numTries">Number of tries.</param>
        /// <param name="retryTimeout">Timeout between tries.</param>
        public static void Retry(
            this Action action, int numTries, TimeSpan retryTimeout)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Set after the first failure, so the "Retrying..." and "Retry successful" messages
            // appear only on later attempts.
            bool isRetrying = false;
            do
            {
                try
                {
                    if (isRetrying)
                    {
                        Log.Info("Retrying...");
                    }
                    action();
                    if (isRetrying)
                    {
                        Log.Info("Retry successful");
                    }
                }
                catch (Exception e)
                {
                    Log.Info(e, "Failed in RetryAction. Retries left: {0}", numTries - 1);
                    // numTries counts total attempts: with 3, the third failure drops it to 0 and
                    // rethrows. A value of 0 or 1 still allows one attempt. A bare throw keeps the
                    // original stack trace.
                    if (--numTries <= 0)
                    {
                        throw;
                    }
                    Log.Trace("Sleeping {0} until next retry", retryTimeout);
                    Thread.Sleep(retryTimeout);
                    isRetrying = true;
                    continue;
                }
                break;
            } while (numTries > 0);
        }

        /// <summary>
        /// Retry action for numRetries with retryTimeout; the (optional) error
        /// function is called for each exception
        /// </summary>
        /// <returns>The retry.</returns>
        /// <param name="action">Action.</param>
        /// <param name="numRetries">Number retries.</param>
        /// <param name="retryTimeout">Retry timeout.</param>
        /// <param name="errorAction">(optional) Error action.</param>
        /// <typeparam name="R">value type of return</typeparam>
        public static R Retry<R>(this Func<R> action,
                                 int numRetries,
                                 TimeSpan retryTimeout,
                                 Action<Exception> errorAction = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            do
            {
                try
                {
                    return action();
                }
                catch (Exception e)
                {
                    // errorAction sees every exception, including the final one that is rethrown.
                    if (errorAction != null)
                    {
                        errorAction(e);
                    }
                    // numRetries counts retries after the first call. With 2, the loop condition
                    // decrements it to 1 and then 0, so the third failure rethrows. A value of 0
                    // or less gives exactly one attempt.
                    if (numRetries <= 0)
                    {
                        throw;
                    }
                    else
                    {
                        Thread.Sleep(retryTimeout);
                    }
                }
            } while (numRetries-- > 0);
            return default(R);
        }

        public static async Task<R> RetryAsync<R>(
            Func<Task<R>> action, int numRetries, TimeSpan retryTimeout)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            bool isRetrying = false;
            do
            {
                try
                {
                    if (isRetrying)
                    {
                        Log.Info("Retrying...");
                    }
                    var task = action();
                    await task;
                    if (isRetrying)
                    {
                        Log.Info("Retry successful");
                    }
    
                    // The task has already completed after the await, so Result returns at once. A
                    // failure surfaces from the await as the task's own exception, not as an
                    // AggregateException, and is caught below.
                    return task.Result;
                }
                catch (Exception e)
                {
                    // The logged count is the value before the loop condition decrements it.
                    // Attempts are counted as in the synchronous Func overload.
                    Log.Info(e, $"Error occurred. {numRetries} retries left.");
                    if (numRetries <= 0)
                    {
                        throw;
                    }
                    Log.Trace("Sleeping {0} until next retry", retryTimeout);
                    Thread.Sleep(retryTimeout);
                    isRetrying = true;
                    continue;
                }
            } while (numRetries-- > 0);

            return default(R);
        }

        /// <summary>
        /// Bounds checked against RunAfterDelay's delay: from 10 milliseconds up to 24 hours, both
        /// inclusive.
        /// </summary>
        static readonly TimeSpan lowestTimeSpan = TimeSpan.FromMilliseconds(10f);
        static readonly TimeSpan highestTimeSpan = TimeSpan.FromHours(24);

        //This is not a reliable timer!  The process can pause (swap) the wait and the count can be affected.  Externally check the validity of the value.
        public static async Task RunAfterDelay(
          Action action,TimeSpan delay,int count,CancellationToken cancellationToken)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            if (delay > highestTimeSpan || delay < lowestTimeSpan)
                throw new ArgumentException($"{nameof(delay)} cannot be less than {lowestTimeSpan} and greater than {highestTimeSpan}");

            // A count of 0 runs until cancelled. A positive count stops after that many calls.
            if (count < 0)
                throw new ArgumentException("count must be non-negative with 0 means continue to run indefinetely");

            int counter = 0;
            // The loop runs on a thread-pool task. The awaited task completes when the loop ends,
            // faults if action throws, and is cancelled if the token fires during Task.Delay.
            await Task.Run(async () =>
            {
                for (; ; )
                {
                    // Each pass waits a full delay before calling action, so the first call comes
                    // one delay after the start.
                    await Task.Delay(delay, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    action();

                    if (count == 0)
                        continue;

                    // With a count of 3, counter reaches 3 after the third call and the loop ends.
                    if (++counter >= count)
                        break;
                }
            });
        }

    }
}
