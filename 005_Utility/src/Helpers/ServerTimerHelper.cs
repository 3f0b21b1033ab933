using System;
using System.Threading;
using System.Threading.Tasks;

namespace Utility.Helpers
{
    /// <summary>
    /// Runs work later on the caller's synchronisation context, the UI thread when called from it;
    /// without one, on the thread pool.
    /// </summary>
    public static class ServerTimerHelper
    {
        public static Task WaitAsync(Action action) =>
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None,
                SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default);
    }
}
