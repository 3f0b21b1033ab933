using System;
using System.Collections.Generic;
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
            // The product database that the data service lists is downloaded before the data layer
            // opens it, with the account the global settings hold. Its errors are logged, so the start
            // goes on offline with the database it has; a subscription error is left in the task.
            DataMgr.GlobalSettings.Startup(new List<Exception>());
            var download = new DownloadTODS(null);
            var database = Task.Run(() => download.ProcessDatabaseFile(false));
            Task.WaitAny(database);
            // The first Instance access starts each of them.
            _ = DataMgr.Instance;
            _ = BusinessMgr.Instance;
            StartDataUpdate(download, database);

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
        /// The rest of the data update, in the background: the other files the data service lists, its
        /// bar deletes since the start of records, and the currency exchange rates. A subscription error
        /// (of the database's download or of the files'), which DownloadTODS leaves to its caller, ends
        /// the file update and is shown on the UI thread.
        /// </summary>
        private static void StartDataUpdate(DownloadTODS download, Task database)
        {
            Task.Run(async () =>
            {
                try
                {
                    await database;
                    await download.ProcessNonDatabaseFiles(false);
                    download.RunClearCacheTasks(DateTime.MinValue);
                }
                catch (Exception ex) when (ex.IsDataSubscriptionException())
                {
                    ModelView.Views.DataSubcriptionErrorDialog.ShowSubscriptionError();
                }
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
