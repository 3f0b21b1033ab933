/*
 * Exposes application-wide settings from the shared ApplicationContext to bindings through a
 * single instance. Most properties read straight through to the context. The constructor
 * subscribes to the context's ShowContractChanged event so that ShowContracts raises a change
 * notification. The font size methods step the context's FontSizeKind within its minimum and
 * maximum and then raise FontSizeScale. The OpenAtStartup command takes a PinnedFile, classifies
 * it by file name, and hands either its name or null to the context's startup items for a
 * portfolio or IntelliScan.
 */
using System.Windows.Input;
using BusinessServer;
using ModelView.Commands;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// Contains the code to support startup
    /// </summary>
    internal sealed class SettingsViewModel : ObservableViewModel
    {
        /// <summary>
        /// Captured once when the singleton is built and used by every member.
        /// </summary>
        readonly ApplicationContext _applicationContext = ApplicationContext.Instance;

        #region Constructors
        /// <summary>
        /// Private so that Instance is the only object; the command it creates runs
        /// ExecuteOpenAtStartup.
        /// </summary>
        private SettingsViewModel()
        {
            _openAtStartupCommand = new DelegateCommand(ExecuteOpenAtStartup, null, false, true);
            // Attached for the life of the singleton; the handler ignores its arguments and only
            // re-raises ShowContracts so bindings re-read the context value.
            _applicationContext.ShowContractChanged += (a, b) =>
            {
                OnPropertyChanged(nameof(ShowContracts));
            };
    }
        #endregion Constructors

        #region Singlton
        public static SettingsViewModel Instance { get; } = new SettingsViewModel();
        #endregion Singlton

        #region Common startup
        public bool ShowContracts => _applicationContext.ShowContracts;
        public bool ShowPredictedBarStops => _applicationContext.ShowPredictedBarStops;
        public bool MultipleMonitors => _applicationContext.MultipleMonitors;

        public bool ScaleGridPrinting => _applicationContext.ScaleGridPrinting;

        /// <summary>
        /// Recomputed by the context on each read, so it reflects FontSizeKind after the step
        /// methods raise its change.
        /// </summary>
        public double FontSizeScale => _applicationContext.GetFontScale();

        public int DefaultFontSizeKind => _applicationContext.DefaultFontSizeKind;

        public int FontSizeKindMin => _applicationContext.FontSizeKindMin;
        public int FontSizeKindMax => _applicationContext.FontSizeKindMax;

        /// <summary>
        /// Directs the application scale to zoom up by one step.
        /// </summary>
        public void IncreaseFontSize()
        {
            // When FontSizeKind already equals the maximum, nothing changes and no notification is
            // raised.
            if (_applicationContext.FontSizeKind < FontSizeKindMax)
            {
                _applicationContext.FontSizeKind++;
                OnPropertyChanged(nameof(FontSizeScale));
            }
        }

        /// <summary>
        /// Directs the application scale to zoom down by one step.
        /// </summary>
        public void DecreaseFontSize()
        {
            // The same guard at the lower end: at the minimum, a decrease is a no-op.
            if (_applicationContext.FontSizeKind > FontSizeKindMin)
            {
                _applicationContext.FontSizeKind--;
                OnPropertyChanged(nameof(FontSizeScale));
            }
        }
        #endregion Common startup
        #region Start up setings from Options
        /// <summary>
        /// True if the context option is set or the advanced filter is not licensed, so an
        /// unlicensed user gets legacy filters whatever the option says.
        /// </summary>
        public bool LegacyIntellisScanFilters => _applicationContext.LegacyIntellisScanFilters || !ApplicationContext.Instance.IsAdvancedFilterLicensed;

        #endregion

        #region Open at startup
        public ICommand OpenAtStartup => _openAtStartupCommand;
        readonly ICommand _openAtStartupCommand;
        void ExecuteOpenAtStartup(object a)
        {
            // The command parameter is taken as a PinnedFile, and its file name alone decides the
            // document type.
            var item = a as PinnedFile;
            var documentType = FileInformation.GetFileType(item.FileName);

            // Files that are neither portfolios nor IntelliScans are ignored without any change to the
            // startup items.
            if (documentType == DocumentFileType.Invalid)
            {
                return;
            }
            else if (documentType == DocumentFileType.Portfolio)
            {
                // A pinned item passes its file name, and an unpinned one passes null for the same
                // document type.
                _applicationContext.StartupItems.OpenAtStartup(DocumentFileType.Portfolio, item.IsPinned ? item.FileName : null);
            }
            else if (documentType == DocumentFileType.IntelliScan)
            {
                _applicationContext.StartupItems.OpenAtStartup(DocumentFileType.IntelliScan, item.IsPinned ? item.FileName : null);
            }
            return;
        }
        #endregion StartupService
    }
}
