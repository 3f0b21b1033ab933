/*
 * Debounces actions on a dispatcher: repeated calls for the same method restart a single timer,
 * and only the latest action runs once the interval passes with no new call. The timers live in
 * one static dictionary keyed by the action's MethodInfo. One lock guards that dictionary, and it
 * is shared by all dispatchers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;

namespace Utility.Wpf.Helpers
{
    public static class DispatcherObjectHelper
    {
        static readonly Dictionary<MethodInfo, DispatcherTimer> invokeOnceTimers;
        static readonly object invokeOnceTimesSync;

        static DispatcherObjectHelper()
        {
            invokeOnceTimesSync = new object();
            invokeOnceTimers = new Dictionary<MethodInfo, DispatcherTimer>();
        }

        public static void Enqueue(this Dispatcher dispatcher, Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            dispatcher.BeginInvoke(action, priority);
        }
        /// <summary>
        /// Example: calls at 0 ms and 100 ms with a 300 ms interval run the second action once, at
        /// about 400 ms. The interval and dispatcher from the first call stay in effect until the
        /// timer fires.
        /// </summary>
        public static void BeginInvokeOnceWithDelay(this Dispatcher dispatcher, Action action, TimeSpan interval)
        {
            lock (invokeOnceTimesSync)
            {
                DispatcherTimer timer;
                if (invokeOnceTimers.TryGetValue(action.Method, out timer))
                {
                    timer.Stop();
                }
                else
                {
                    timer = (invokeOnceTimers[action.Method] = new DispatcherTimer(interval, DispatcherPriority.Normal, InvokeOnceTimer_Tick, dispatcher));
                }
                timer.Tag = action;
                timer.Start();
            }
        }
        private static void InvokeOnceTimer_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            if (timer is null) return;
            var action = timer.Tag as Action;
            if (action != null)
            {
                lock (invokeOnceTimesSync)
                {
                    timer.Stop();
                    // The entry is removed before the action runs, so the action can schedule
                    // itself again and get a fresh timer.
                    invokeOnceTimers.Remove(action.Method);
                }
                action();
            }
        }
    }
}
