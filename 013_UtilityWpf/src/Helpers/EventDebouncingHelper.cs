/*
 * Debounces actions on a Dispatcher. Each Execute call stops the pending timer and starts a new
 * one, so only the last action runs, once a full interval passes with no further call. For
 * example, with 300 ms, calls at 0, 100 and 250 ms run only the third action, at 550 ms.
 */
using System;
using System.Windows.Threading;

namespace Utility.Wpf.Helpers
{
    public sealed class EventDebouncingHelper
    {
        private readonly TimeSpan _interval;
        private DispatcherTimer _timer;

        public EventDebouncingHelper(TimeSpan interval)
        {
            _interval = interval;
        }

        public void Execute(Action action, DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher dispatcher = null)
        {
            _timer?.Stop();
            _timer = null;
            if (dispatcher == null)
            {
                dispatcher = Dispatcher.CurrentDispatcher;
            }

            _timer = new DispatcherTimer(_interval, priority, (s, e) =>
            {
                if (_timer != null)
                {
                    _timer?.Stop();
                    _timer = null;
                    action.Invoke();
                }
            }, dispatcher);
            _timer.Start();
        }
    }
}
