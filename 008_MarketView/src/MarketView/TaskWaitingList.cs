using System;
using System.Threading.Tasks;

namespace MarketView
{
    /// <summary>
    /// Waits for a number of signals: Reset sets how many are expected, each Signal counts one
    /// down, and WaitAsync ends when all have come, on Clear, or after the timeout.
    /// </summary>
    internal sealed class TaskWaitingList
    {
        private readonly object sync = new object();
        private int expected;
        private TaskCompletionSource<bool> done = Completed();

        private static TaskCompletionSource<bool> Completed()
        {
            var source = new TaskCompletionSource<bool>();
            source.SetResult(true);
            return source;
        }

        public void Reset(int count)
        {
            lock (sync)
            {
                expected = count;
                done = count > 0 ? new TaskCompletionSource<bool>() : Completed();
            }
        }

        public void Signal()
        {
            lock (sync)
            {
                if (expected > 0 && --expected == 0)
                    done.TrySetResult(true);
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                expected = 0;
                done.TrySetResult(false);
            }
        }

        /// <summary>
        /// True when every expected signal came before the timeout.
        /// </summary>
        public async Task<bool> WaitAsync(TimeSpan timeout)
        {
            Task<bool> wait;
            lock (sync)
                wait = done.Task;
            return await Task.WhenAny(wait, Task.Delay(timeout)) == wait && wait.Result;
        }
    }
}
