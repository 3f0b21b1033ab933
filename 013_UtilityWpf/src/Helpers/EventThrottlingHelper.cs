/*
 * Delays actions on a Dispatcher, measuring from the previous Execute call. Each call replaces any
 * pending timer, so only the latest action runs. The action is scheduled for one interval after
 * the previous call, or with no delay if that moment has already passed.
 */
using System;
using System.Windows.Threading;

namespace Utility.Wpf.Helpers
{
    public sealed class EventThrottlingHelper
    {
        private readonly TimeSpan _interval;
        private DispatcherTimer _timer;
        /// <summary>
        /// Starts a year in the past, so the first call waits the full interval.
        /// </summary>
        private DateTime _timerStarted = DateTime.UtcNow.AddYears(-1);

        public EventThrottlingHelper(TimeSpan interval)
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
			var now = DateTime.UtcNow;
			var intervalInMS = _interval.TotalMilliseconds;
			if (now.Subtract(_timerStarted).TotalMilliseconds < intervalInMS)
			{
				// For example, with an interval of 300 ms and a previous call 100 ms ago, the new
				// timer waits 200 ms.
				intervalInMS -= (int)now.Subtract(_timerStarted).TotalMilliseconds;
			}
			_timer = new DispatcherTimer(TimeSpan.FromMilliseconds(Math.Max(0, intervalInMS)), priority, (s, e) =>
            {
                if (_timer != null)
                {
                    _timer?.Stop();
                    _timer = null;
                    action.Invoke();
                }
            }, dispatcher);
            _timer.Start();
            _timerStarted = now;
        }
    }
}
