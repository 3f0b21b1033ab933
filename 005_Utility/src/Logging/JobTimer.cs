/*
 * Wraps System.Threading.Timer to run a job after InitialDelay and then, when Recurring is set,
 * every Interval, raising events around each run. Set the properties and add an OnInterval handler
 * before calling Start, which passes EventObject to the timer as the callback state. Each tick
 * runs on a thread-pool thread inside a logging scope named "LoggingJob". It raises
 * OnBeforeInterval, then OnInterval, then OnAfterInterval, even if the job throws. Stop raises
 * OnStop, then halts and disposes the timer.
 */
using System;
using System.Threading;

namespace Utility.Logging
{
    public class JobTimer
    {
        private Timer timer;

        public delegate void TimerEventHandler(object eventObject);
        public event TimerEventHandler OnStart;
        public event TimerEventHandler OnInterval;
        public event TimerEventHandler OnStop;
        public event TimerEventHandler OnBeforeInterval;
        public event TimerEventHandler OnAfterInterval;

        /// <summary>
        /// Minus one millisecond, which Threading.Timer treats as infinite: no first tick, or no
        /// repeat.
        /// </summary>
        public readonly TimeSpan DISABLE = new TimeSpan(0, 0, 0, 0, -1);

        public JobTimer()
        {
        }

        public JobTimer(TimeSpan interval, TimerEventHandler handler) : this(interval, handler, false)
        {
        }

        public JobTimer(TimeSpan interval, TimerEventHandler handler, bool startNow) : this()
        {
            Recurring = true;
            Interval = interval;
            // The first run comes one interval after Start, not immediately.
            InitialDelay = interval;
            OnInterval += handler;
            if (startNow)
            {
                Start();
            }
        }

        void TimerCallbackMethod(object state)
        {
            using (Log.NamedThread("LoggingJob"))
            {
                OnBeforeInterval?.Invoke(state);
                try
                {
                    OnInterval(state);
                }
                finally
                {
                    // Runs even when the job throws, after which the exception still leaves the
                    // callback.
                    OnAfterInterval?.Invoke(state);
                }
            }
        }

        public bool Recurring { get; set; }

        public TimeSpan Interval { get; set; }

        public TimeSpan InitialDelay { get; set; } = new TimeSpan(0, 0, 0);

        public object EventObject { get; set; }

        public void Start()
        {
            try
            {
                if (OnInterval == null)
                {
                    // Thrown inside the try, so the catch below wraps it again as the inner
                    // exception of a second TimerException.
                    throw new TimerException("Working event [OnInterval] is not implemented.");
                }

                OnStart?.Invoke(EventObject);
                // Each Start creates a new timer and overwrites the field, so Stop acts only on
                // the latest one.
                timer = new System.Threading.Timer(TimerCallbackMethod, EventObject, InitialDelay, Recurring ? Interval : DISABLE);
            }
            catch (Exception exc)
            {
                throw new TimerException("Error occurred during job start", exc);
            }
        }

        public void Stop()
        {
            try
            {
                OnStop?.Invoke(EventObject);

                // Before any Start, Stop only raises OnStop.
                if (timer != null)
                {
                    //1. stop current interval
                    timer.Change(DISABLE, DISABLE);
                    //2. release timer resources when interval komplett finished
                    timer.Dispose();
                }
            }
            catch (Exception exc)
            {
                throw new TimerException("Error occurred during job stop", exc);
            }
        }

        public class TimerException : Exception
        {
            public TimerException()
            {
            }

            public TimerException(string message) : base(message)
            {
            }

            public TimerException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }
    }
}
