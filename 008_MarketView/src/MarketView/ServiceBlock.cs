using System;
using System.Collections.ObjectModel;
using System.Threading;
using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// The service calls that the network control holds while it is enabled: each item is a call
    /// waiting at a break or for a timeout, which the control can release.
    /// </summary>
    public class ServiceBlock : ObservableCollection<ServiceBlock.ServiceBlockItem>
    {
        public bool IsEnabled { get; set; }

        public class ServiceBlockItem
        {
            public ServiceBlockItem(string name, ServiceWait service)
            {
                Name = name;
                Service = service;
            }

            public string Name { get; }

            public ServiceWait Service { get; }

            public string Output { get; private set; }

            /// <summary>
            /// Records what was done with the call and writes it to the log.
            /// </summary>
            public void PrepareOutputAndSaveData(string text)
            {
                Output = Name + ": " + text;
                Log.Write("Network control: " + Output);
            }

            /// <summary>
            /// Lets the call go on past the break where it waits.
            /// </summary>
            public void SkipCurrentBreak() => Service.Release();
        }
    }

    /// <summary>
    /// A wait that a service call makes at a break: until it is released or its timeout passes.
    /// </summary>
    public class ServiceWait
    {
        private readonly object sync = new object();
        private DateTime? deadline;
        private bool released;

        /// <summary>
        /// Blocks the calling thread; true when released, false when the timeout passed.
        /// </summary>
        public bool Wait(TimeSpan timeout)
        {
            lock (sync)
            {
                released = false;
                deadline = DateTime.UtcNow + timeout;
                while (!released)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(sync, left ?? Timeout.InfiniteTimeSpan);
                }
                return true;
            }
        }

        /// <summary>
        /// Stops the timer: the call then waits until it is released.
        /// </summary>
        public void SkipWaiting() => SetDeadline(null);

        /// <summary>
        /// Ends the wait after the given time instead; zero ends it now.
        /// </summary>
        public void SkipWaiting(TimeSpan wait) => SetDeadline(DateTime.UtcNow + wait);

        public void Release()
        {
            lock (sync)
            {
                released = true;
                Monitor.PulseAll(sync);
            }
        }

        private void SetDeadline(DateTime? value)
        {
            lock (sync)
            {
                deadline = value;
                Monitor.PulseAll(sync);
            }
        }
    }
}
