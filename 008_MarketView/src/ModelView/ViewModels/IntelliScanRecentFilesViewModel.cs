/*
 * Provides the one shared recent-files list for IntelliScan documents, passing the IntelliScan
 * document type to the base class. Its constructor subscribes to setting changes so bindings on
 * RecentFiles refresh. Visible follows whether the IntelliScan feature is enabled.
 */
using MarketView;

namespace ModelView.ViewModels
{
    internal sealed class IntelliScanRecentFilesViewModel : RecentFilesViewModelBase
    {
        #region Singleton Properties

        /// <summary>
        /// Gets the IntelliScanRecentFilesViewModel Singleton Instance.
        /// </summary>
        public static IntelliScanRecentFilesViewModel Instance { get; } = new IntelliScanRecentFilesViewModel();
        #endregion //Singleton Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of IntelliScanRecentFilesViewModel.
        /// </summary>
        private IntelliScanRecentFilesViewModel() : base(BusinessServer.DocumentFileType.IntelliScan)
        {
            // Fires on any setting change, not only recent-file ones, and before the new value is
            // stored.
            Properties.Settings.Default.SettingChanging +=
                (s, e) => OnPropertyChanged("RecentFiles");
        }
        #endregion //Constructors

        #region Properties
        public bool Visible
        {
            get
            {
                return IntelliScanViewModel2.IsFeatureEnabled;
            }
        }
        #endregion //Properties
    }
}
