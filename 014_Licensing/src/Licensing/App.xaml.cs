/*
 * Application entry point. It sets up logging and crash reporting, logs screen and OS details,
 * purges old logs and imports setup logs, and optionally opens a network control window. It then
 * hands the arguments to ApplicationHost.Instance.Main. The finally block lowers the log level and
 * shuts logging down even when the host throws. OnStartup adds a domain exception handler, OnExit
 * notifies the host, and ApplicationExit shuts down the model context only if the host started.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using ModelView;
using ModelView.Properties;
using Utility;
using Utility.Logging;

namespace Licensing
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public sealed partial class VantageApplication
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // The logging bootstrap and crash handler are set up before any Log call below.
            LoggingBootstrapper.Initialize();
            CrashReporter.AddUnhandledExceptionHandler();
            Utility.Debug.Setup(Log.Level.Trace);
            Log.Init();

            Log.AddLog("UI");
            ApplicationDebug.AddLogSink();

            Log.Write(string.Format("Screen: {0}, {1}, {2}, {3}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight, SystemParameters.MaximizedPrimaryScreenWidth, SystemParameters.MaximizedPrimaryScreenHeight));
            Log.Write(string.Format("OS Version: {0}, Elevated: {1}", OperatingSystem.VersionString, OperatingSystem.IsElevated));
            // Log files older than 30 days are removed before the setup logs are merged into the
            // log.
            Log.PurgeOlderThan(TimeSpan.FromDays(30));
            Log.ReadLogsFromFile(ApplicationPaths.Current.SetupLogFolder, "Setup Log*.txt", Log.AppLevel, true);

            StartNetwork();

            try
            {
                // Flushes the buffered startup entries before control passes to the host.
                Log.Flush();
                ApplicationHost.Instance.Main(args);
                // The message box appears only with the "MsgOnExit" switch. It blocks after the
                // host returns and before logging shuts down.
                if (CommandLine.Has("MsgOnExit"))
                {
                    Log.Write("Showing message box before exit...");
                    var result = MessageBox.Show("ZalveFen is about to exit. Click OK to continue... ");
                }
            }
            finally
            {
                // Raising the threshold to Error before Shutdown limits what is written during
                // shutdown.
                Log.SetLogLevel(Log.Level.Error);
                Log.Shutdown();
            }
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // If the host never started, there is no context to shut down.
            if (ApplicationHost.Instance.IsStarted)
            {
                ModelView.Models.ApplicationContext.Shutdown();
            }

        }

        protected override void OnExit(ExitEventArgs e)
        {
            ApplicationHost.Instance.OnApplicationExit();
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            ApplicationDomain.AddUnhandledExceptionHandler();
            base.OnStartup(e);
        }

        private static void StartNetwork()
        {
            try
            {
                // Without the "NetworkControl" switch nothing is created. Any exception while
                // creating or showing the window is logged and swallowed, so startup continues.
                if (!CommandLine.Has("NetworkControl")) return;

                new ModelView.Views.NetworkControl().Show();
            }
            catch (Exception e)
            {
               e.Log("Error starting network control");
            }
        }
    }
}
