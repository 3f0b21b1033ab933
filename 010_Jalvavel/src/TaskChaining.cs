/*
 * Then continues a task with a function that returns a second task. It exposes that second task's
 * outcome as one task through a TaskCompletionSource. Both continuations run synchronously on the
 * completing thread.
 */
using System;
using System.Threading.Tasks;

internal static class TaskChaining
{
    public static Task<TNext> Then<TFirst, TNext>(this Task<TFirst> first, Func<TFirst, Task<TNext>> next)
    {
        if (first == null)
        {
            throw new ArgumentNullException("first");
        }

        if (next == null)
        {
            throw new ArgumentNullException("next");
        }

        var completion = new TaskCompletionSource<TNext>();
        first.ContinueWith(firstCompleted =>
        {
            if (first.IsFaulted)
            {
                // Passes the inner exceptions rather than the aggregate, so the result's Exception
                // stays one level deep.
                completion.TrySetException(first.Exception.InnerExceptions);
                return;
            }

            if (first.IsCanceled)
            {
                completion.TrySetCanceled();
                return;
            }

            try
            {
                // Result is safe to read here because the first task has neither faulted nor been
                // cancelled.
                var nextTask = next(first.Result);
                if (nextTask == null)
                {
                    // A null follow-on task is reported as cancellation.
                    completion.TrySetCanceled();
                }
                else
                {
                    nextTask.ContinueWith(nextCompleted =>
                    {
                        if (nextTask.IsFaulted)
                        {
                            completion.TrySetException(nextTask.Exception.InnerExceptions);
                            return;
                        }

                        if (nextTask.IsCanceled)
                        {
                            completion.TrySetCanceled();
                            return;
                        }

                        // Completes with the follow-on task's value only when it ended without
                        // fault or cancellation.
                        completion.TrySetResult(nextTask.Result);
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
            }
            catch (Exception exception)
            {
                // An exception thrown by next itself becomes the fault of the returned task.
                completion.TrySetException(exception);
            }
        }, TaskContinuationOptions.ExecuteSynchronously);

        return completion.Task;
    }
}
