using System;
using System.Threading.Tasks;
using System.Windows;
using BusinessServer;
using Jalvavel.Agent;
using Shared;
using Slps;
using Utility.Logging;
using VPApp;

namespace Licensing
{
    /// <summary>
    /// Runs the application: the splash, the licence, the data layer and the application context,
    /// then the main window and the application's message loop.
    /// </summary>
    internal sealed class ApplicationHost
    {
        private ApplicationHost()
        {
        }

        public static ApplicationHost Instance { get; } = new ApplicationHost();

        /// <summary>
        /// True once the application context has started; only then is it shut down at exit.
        /// </summary>
        public bool IsStarted { get; private set; }

        public void Main(string[] args)
        {
            Log.ApplicationStarted();
            var application = new VantageApplication();
            application.InitializeComponent();

            var splash = new SplashWindow();
            splash.ShowSplash();

            if (!SetupLicense())
            {
                splash.HideSplash();
                MessageBox.Show("No license covers this version of ZalveFen.");
                return;
            }

            PathManager.SetProductAssembly();
            // The first Instance access starts each of them.
            _ = DataMgr.Instance;
            _ = BusinessMgr.Instance;
            StartDataUpdate();

            _ = ModelView.Models.ApplicationContext.Instance;
            IsStarted = true;

            // The main window is the application's; the splash closes when the message loop starts,
            // and the application exits when the main window closes.
            var mainView = new ModelView.Views.MainView();
            application.MainWindow = mainView;
            ModelView.ApplicationServices.Startup();
            // The upgrade check made at start, whose answer the main window's upgrade popup takes
            // (ApplyStartupCheckResult); the version the notice was last dismissed for is not offered again.
            ModelView.ViewModels.UpgradeNotificationViewModel.Instance.UpgradeVersion = ModelView.Properties.Settings.Default.LastUpgradeVersionChecked;
            ModelView.ApplicationServices.Instance.ShowPopupIfUpgradeIsAvailable();
            application.Dispatcher.BeginInvoke(new Action(splash.Close));
            application.Run(mainView);
        }

        public void OnApplicationExit() => Log.ApplicationEnded();

        /// <summary>
        /// The data update, in the background: the files the data service lists (the product database,
        /// then the others), its bar deletes since the start of records, and the currency exchange rates.
        /// </summary>
        private static void StartDataUpdate()
        {
            var download = new DownloadTODS(null);
            Task.Run(async () =>
            {
                await download.ProcessDatabaseFile(false);
                await download.ProcessNonDatabaseFiles(false);
                download.RunClearCacheTasks(DateTime.MinValue);
            });
            CurrencyExchangeManager.UpdateCurrencyExchangeCache(false);
        }

        /// <summary>
        /// Reads the licence, renews it when due; false when no licence covers this version.
        /// </summary>
        private static bool SetupLicense()
        {
            SpAgent.Product.Stores.ForInitialization().Initialize();
            License.Update();
            if (LicenseOperations.IsRenewalNeeded())
            {
                LicenseOperations.ActivateAndUpdate();
            }
            return License.CheckIfProductVersionAllowed();
        }
    }
}
