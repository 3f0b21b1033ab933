/*
 * Polls the machine's network interfaces every five seconds and raises StatusChanged when their
 * count, order, names or operational states differ from the previous poll. The timer is one-shot
 * and is rearmed after each check, so the timer's own checks never overlap. Start must run before
 * any check.
 */
using System;
using System.Net.NetworkInformation;

namespace Utility.Net {
    public class NetworkStatusObserver {
        public static event EventHandler<EventArgs> StatusChanged;
        private static NetworkInterface[] lastInterfaces;
        private static System.Threading.Timer checkTimer;

        public static void Start() {
            // A period of -1 disables repetition; CheckNetworkStatus rearms the timer after each
            // run, whether it failed or not.
            checkTimer = new System.Threading.Timer(CheckNetworkStatusTimer, null, 5000, -1);
            lastInterfaces = NetworkInterface.GetAllNetworkInterfaces();
        }

        public static void Stop() {
            checkTimer.Dispose();
        }

        private static void CheckNetworkStatusTimer(object state) {
            try {
                CheckNetworkStatus();
            } catch (Exception) {
                // A failed check is skipped; the next one is already scheduled.
            }
        }

        public static void CheckNetworkStatus() {
            try {
                if (NetworkStatusChanged()) {
                    RaiseStatusChanged();
                }
            } finally {
                try {
                    checkTimer.Change(5000, -1);
                } catch (ObjectDisposedException) {
                    // Stop disposed the timer while this check was running.
                }
            }
        }

        /// <summary>
        /// When called from a poll, the event is raised on the timer thread with a null sender.
        /// </summary>
        public static void RaiseStatusChanged() {
            if (StatusChanged != null) {
                StatusChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compares interfaces position by position, so a reordering counts as a change; the
        /// finally stores the new snapshot on every path.
        /// </summary>
        private static bool NetworkStatusChanged() {
            var currentInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            try {
                if (currentInterfaces.Length != lastInterfaces.Length) {
                    return true;
                }
                for (int i = 0; i < currentInterfaces.Length; i++) {
                    if (IsDifferent(lastInterfaces[i], currentInterfaces[i])) {
                        return true;
                    }
                }
                return false;
            } finally {
                lastInterfaces = currentInterfaces;
            }
        }

        private static bool IsDifferent(NetworkInterface interface1, NetworkInterface interface2) {
            return interface1.Name != interface2.Name || interface1.OperationalStatus != interface2.OperationalStatus;
        }
    }
}
