/*
 * Bindable state for the upgrade dialog: product details from persisted server version data,
 * download progress counters, and text derived from them. Task_DownloadNewProductInfo reads the
 * persisted response and builds the installer URL from the global settings. It then fills the
 * product properties, whose setters go through the base class's SetProperty. Counter setters use
 * SetPropertyWithDependents and pass the name of the text property computed from them, so that
 * text is notified together with the counter. Derived text properties have no backing fields and
 * are rebuilt on every read.
 */
using BusinessServer;
using MarketView;
using System;
using System.Linq;


namespace ModelView.ViewModels
{
    public partial class UpgradeNotificationViewModel : Models.ObservableModelBase
    {
        private string _productVersion, _productName, _upgradeVersion;
        private bool _forceUpdate, _transferSuccessful;
        private string _installerName;
        private string _serverUpdateMessage;
        private bool _transferInProgress;
        private int _percentageCompleted;
        private long _totalBytesToReceive;
        private long _bytesReceived;
        /// <summary>
        /// This field is written only by CompareExchange in the event accessors and is read into a
        /// local when the event is raised.
        /// </summary>
        private EventHandler _upgradeStarting = default;

        private void Task_DownloadNewProductInfo()
        {
            string path = API.FileDownloader.VersionInfoPath;
            string accessToken = API.FileDownloader.AccessToken;
            TODSVersionAPIResponse todsVersionAPIResponse = API.FileDownloader.ReadPersistedWebserverVersionInfo(path, accessToken);
            // With no persisted response, UpgradeVersion becomes null, so LocalUpdateMessage uses
            // its versionless text. The other product properties keep their old values.
            if (todsVersionAPIResponse == null)
            {
                this.UpgradeVersion = null;
                return;
            }

            GlobalSettingsManager sm = GlobalSettingsManager.Instance;
            // If either server setting is missing, the method returns early and every product
            // property, including UpgradeVersion, is left unchanged.
            if (string.IsNullOrEmpty(sm.TomorrowOrYesterday_ServerURI) || string.IsNullOrEmpty(sm.TomorrowOrYesterday_ServerBaseURI))
            {
                return;
            }

            // Try to generate a fully qualified path-and-filename we can download
            string url = string.Empty;
            // When InstallerName is empty, url stays empty, and the upgrade window reports that
            // there is nothing to download.
            if (!string.IsNullOrEmpty(todsVersionAPIResponse.InstallerName))
            {
                url = string.Concat(todsVersionAPIResponse.InstallerName, ResourceStrings.Lookup(105060), sm.TomorrowOrYesterday_ServerURI, ResourceStrings.Lookup(105081), sm.TomorrowOrYesterday_ServerBaseURI);

                string replacement = string.Empty;
                Uri uri = new Uri(url);
                url = uri.AbsoluteUri.Replace(uri.Query, replacement);
            }

            ProductName = todsVersionAPIResponse.ProductName;
            ProductVersion = todsVersionAPIResponse.ProductVersion;
            // ForceUpdate is assigned through its setter, so it notifies; ShutdownOnExit then
            // receives the same value.
            ShutdownOnExit = ForceUpdate = todsVersionAPIResponse.ForceUpdate;
            InstallerName = url;
            ServerUpdateMessage = todsVersionAPIResponse.UpdateMessage;
        }

        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                SetProperty(ref this._productName, value, nameof(ProductName));
            }
        }
     
        public string ProductVersion
        {
            get
            {
                return _productVersion;
            }
            set
            {
                SetProperty(ref this._productVersion, value, nameof(ProductVersion));
            }
        }

        public string UpgradeVersion
        {
            get
            {
                return _upgradeVersion;
            }
            set
            {
                SetProperty(ref this._upgradeVersion, value, nameof(UpgradeVersion));
            }
        }

        public bool ForceUpdate
        {
            get
            {
                return _forceUpdate;
            }
            set
            {
                SetProperty(ref this._forceUpdate, value, nameof(ForceUpdate));
            }
        }

        public bool TransferSuccessful
        {
            get
            {
                return this._transferSuccessful;
            }
            set
            {
                SetProperty(ref this._transferSuccessful, value, nameof(TransferSuccessful));
            }
        }

        public string InstallerName
        {
            get
            {
                return this._installerName;
            }
            set
            {
                SetProperty(ref this._installerName, value, nameof(InstallerName));
            }
        }

        /// <summary>
        /// DetermineIfNewVersionIsAvailable sets this without notification. ChangeInstallerPath
        /// sets it and raises a change under a looked-up name.
        /// </summary>
        public string InstallerPath { get; private set; }

        public void ChangeInstallerPath(string newPath)
        {
            this.InstallerPath = newPath;
            OnPropertyChanged(ResourceStrings.Lookup(104248));
        }

        public string LocalUpdateMessage
        {
            get
            {
                // A null or empty UpgradeVersion selects the template without a version; otherwise
                // the version is placed before the application's friendly name.
                if (string.IsNullOrEmpty(this.UpgradeVersion))
                {
                    return string.Concat(ResourceStrings.Lookup(104275), AppDomain.CurrentDomain.FriendlyName, ResourceStrings.Lookup(104378));
                }
                else
                {
                    return string.Concat(ResourceStrings.Lookup(104433), UpgradeVersion, ResourceStrings.Lookup(104480), AppDomain.CurrentDomain.FriendlyName, ResourceStrings.Lookup(104378));
                }
            }
        }

        // ---------------------------------------------------------------------
        // The server can place a message in the [ServerUpdateMessage] property
        // ---------------------------------------------------------------------
        public string ServerUpdateMessage
        {
            get
            {
                return this._serverUpdateMessage;
            }
            set
            {
                SetProperty(ref this._serverUpdateMessage, value, nameof(ServerUpdateMessage));
            }
        }

        public string ProgressText
        {
            get
            {
                // The checks run in order: ShutdownOnExit, then TransferInProgress, then
                // TransferSuccessful, then the fallback. A forced update that is mid-transfer
                // therefore shows the first text, not the in-progress text.
                return ShutdownOnExit
                           ? ResourceStrings.Lookup(104539)
                           : TransferInProgress
                               ? ResourceStrings.Lookup(104614)
                               : TransferSuccessful
                                   ? ResourceStrings.Lookup(104655)
                                   : ResourceStrings.Lookup(104692);
            }
        }

        public bool TransferInProgress
        {
            get
            {
                return this._transferInProgress;
            }

            set
            {
                SetProperty(ref this._transferInProgress, value, nameof(TransferInProgress));
            }
        }

        public int PercentageCompleted
        {
            get
            {
                return this._percentageCompleted;
            }
            set
            {
                // Listing TextPercentageCompleted makes a bound percentage label refresh whenever
                // the number changes.
                SetPropertyWithDependents(ref this._percentageCompleted, value, new string[] { nameof(PercentageCompleted), nameof(TextPercentageCompleted) });
            }
        }

        public long TotalBytesToReceive
        {
            get
            {
                return this._totalBytesToReceive;
            }

            set
            {
                SetPropertyWithDependents(ref this._totalBytesToReceive, value, new string[] { nameof(TotalBytesToReceive), nameof(TotalBytesToReceivePromptText) });
            }
        }

        public string TotalBytesToReceivePromptText
        {
            get
            {
                // Bytes are divided by 1,000,000.0 in floating point, giving decimal megabytes.
                // For example, 2,500,000 bytes becomes 2.5, which is then placed into the
                // looked-up format.
                return string.Format(ResourceStrings.Lookup(104960), this.TotalBytesToReceive / 1000000.0);
            }
        }

        public long BytesReceived
        {
            get
            {
                return this._bytesReceived;
            }

            set
            {
                SetPropertyWithDependents(ref this._bytesReceived, value, new string[] { nameof(BytesReceived), nameof(BytesReceivedPromptText) });
            }
        }

        public string BytesReceivedPromptText
        {
            get
            {
                // This uses the same format and divisor as TotalBytesToReceivePromptText, so
                // received and total amounts appear in the same unit.
                return string.Format(ResourceStrings.Lookup(104960), this.BytesReceived / 1000000.0);
            }
        }

        public string TextPercentageCompleted
        {
            get
            {
                // The integer percentage is inserted into its own looked-up format and is
                // recomputed on every read.
                return string.Format(ResourceStrings.Lookup(105049), this.PercentageCompleted);
            }
        }


    }
}
