using System;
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

            splash.SetProgressText("Checking the license...");
            if (!SetupLicense())
            {
                splash.HideSplash();
                MessageBox.Show("No license covers this version of ZalveFen.");
                return;
            }

            splash.SetProgressText("Loading data...");
            PathManager.SetProductAssembly();
            // The first Instance access starts each of them.
            _ = DataMgr.Instance;
            _ = BusinessMgr.Instance;

            splash.SetProgressText("Starting...");
            _ = ModelView.Models.ApplicationContext.Instance;
            IsStarted = true;

            // The main window is the application's; the splash closes when the message loop starts,
            // and the application exits when the main window closes.
            var mainView = new ModelView.Views.MainView();
            application.MainWindow = mainView;
            ModelView.ApplicationServices.Startup();
            application.Dispatcher.BeginInvoke(new Action(splash.Close));
            application.Run(mainView);
        }

        public void OnApplicationExit() => Log.ApplicationEnded();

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
