/*
 * A single shared view model decides whether an upgrade should be offered and signals the start of
 * an upgrade or installer to listeners. DetermineIfNewVersionIsAvailable checks two required files
 * and compares the calling assembly's version with UpgradeVersion. If they differ, it records that
 * version, refreshes product details through Task_DownloadNewProductInfo and builds the installer
 * path. Subscribers to UpgradeStarting are kept in _upgradeStarting, a field declared in the other
 * part of the class, and are updated without locks.
 */
using MarketView;
using System.Threading;

namespace ModelView.ViewModels
{
    public partial class UpgradeNotificationViewModel
    {
        public UpgradeNotificationViewModel()
        {

        }

        /// <summary>
        /// The instance is created on first use of the type, and RaiseUpgradeStarting always passes
        /// it as the sender.
        /// </summary>
        public static UpgradeNotificationViewModel Instance { get; }
          = new UpgradeNotificationViewModel();

        public event System.EventHandler UpgradeStarting
        {
            add
            {
                // This is a compare-and-swap loop. The new handler is combined into a snapshot,
                // which is stored only if the field still holds that snapshot; otherwise the loop
                // retries with the value CompareExchange returned, so concurrent subscriptions are
                // not lost.
                System.EventHandler current = _upgradeStarting;
                System.EventHandler read;
                do
                {
                    read = current;
                    System.EventHandler combined = System.Delegate.Combine(read, value) as System.EventHandler;
                    current = Interlocked.CompareExchange(ref _upgradeStarting, combined, read);
                } while (current != read);
            }
            remove
            {
                System.EventHandler current = _upgradeStarting;
                System.EventHandler read;
                do
                {
                    read = current;
                    // Removal mirrors add. Removing the last handler leaves null, and removing one
                    // that was never added leaves the list unchanged.
                    System.EventHandler remaining = System.Delegate.Remove(read, value) as System.EventHandler;
                    current = Interlocked.CompareExchange(ref _upgradeStarting, remaining, read);
                } while (current != read);
            }
        }


        public bool ShutdownOnExit { get; internal set; }

        // ---------------------------------------------------------------------
        // app that called this VM determines if there is a new version on the 
        // server that needs updating
        // ---------------------------------------------------------------------
        public bool DetermineIfNewVersionIsAvailable()
        {
            // Returns false if either file is missing, the version is empty or it equals the
            // recorded UpgradeVersion. After one true result, the same caller gets false unless
            // UpgradeVersion was reset.
            if (API.FileDownloader.IsAnyMissing(new string[] { ResourceStrings.Lookup(104044), ResourceStrings.Lookup(104071) })
                || string.IsNullOrEmpty(System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString())
                || System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString() == UpgradeVersion)
            {
                return false;
            }

            // Assign new version
            UpgradeVersion = System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString();

            // Update our viewmodel with latest version info.
            Task_DownloadNewProductInfo();

            // This uses UpgradeVersion after the refresh, which may have set it to null;
            // string.Concat treats null as empty.
            InstallerPath = System.IO.Path.Combine(System.IO.Path.GetTempPath()
                                                           , string.Concat(System.AppDomain.CurrentDomain.FriendlyName, UpgradeVersion, ResourceStrings.Lookup(7562)));

            return true;
        }

        internal void RaiseUpgradeStarting()
        {
            // The field is copied to a local first, so a concurrent removal cannot null it between
            // the check and the call.
            System.EventHandler e = _upgradeStarting;
            if (e == null) return;
            e(Instance, System.EventArgs.Empty);
        }

        internal void StartInstaller()
        {
            // No state changes here; only PropertyChanged is raised with a looked-up name for
            // listeners to act on.
            OnPropertyChanged(ResourceStrings.Lookup(104078));
        }
    }
}
