/*
 * Splash window that shows the version and one of three edition looks: Free, Plus or Enterprise.
 * The constructor builds the version text, adding the Updated value on a new line when one exists.
 * It then chooses the visuals from two checks. Each check first honours DisableFeature switches
 * and returns false after logging any exception. HideSplash, ShowSplash and SetProgressText go
 * through Dispatcher.Invoke, so callers on other threads can use them. OnStateChanged forces the
 * window back to Normal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ModelView;
using Utility;
using Utility.Logging;

namespace VPApp
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();

            var version = ApplicationInfo.ShortVersion;
            var file = ApplicationInfo.Updated;

            // Both text blocks get the same text. For example, version "2.1" gives "Version: 2.1".
            VersionText.Text = CopyrightText.Text = "Version: " + version;

            if (file.IsSome())
            {
                VersionText.Text = VersionText.Text + Environment.NewLine + file;
                CopyrightText.Text = CopyrightText.Text + Environment.NewLine + file;
            }

            var isPlus = IsPlusEnabled();
            var isEnterprise = IsEnterpriseEnabled();
            // If neither check passes, the Free image shows. Plus alone shows the Plus image.
            // Enterprise wins over Plus: it shows the Enterprise image and grid and hides the
            // version text and the standard grid.
            ImageFree.Visibility = (!isPlus && !isEnterprise) ? Visibility.Visible : Visibility.Collapsed;
            ImagePlus.Visibility = (isPlus && !isEnterprise) ? Visibility.Visible : Visibility.Collapsed;
            VersionText.Visibility = (!isEnterprise) ? Visibility.Visible : Visibility.Collapsed;
            StandardGrid.Visibility = (!isEnterprise) ? Visibility.Visible : Visibility.Collapsed;
            ImageEnterprise.Visibility = EnterpriseGrid.Visibility = (isEnterprise) ? Visibility.Visible : Visibility.Collapsed;
        }

        static bool IsPlusEnabled()
        {
            try
            {
                // A "feature\Plus" entry under either DisableFeature or DisableFeatures overrides
                // the saved IsPlus setting.
                if (CommandLine.Values("DisableFeature", "DisableFeatures").Contains("feature\\Plus")) return false;
                return ModelView.Properties.Settings.Default.IsPlus;
            }
            catch (Exception e)
            {
                e.Log("Failed to read configuration");
                return false;
            }
        }

        static bool IsEnterpriseEnabled()
        {
            try
            {
                if (CommandLine.Values("DisableFeature", "DisableFeatures").Contains("feature\\Enterprise")) return false;

                var product = CommandLine.Enterprise;

                // A non-null CommandLine.Enterprise value is used as is. When it is null, an "ent"
                // or "Enterprise" switch decides instead. If the result is false, the saved
                // IsEnterprise setting decides.
                if (product ?? CommandLine.HasAny("ent", "Enterprise"))
                {
                    return true;
                }

                return ModelView.Properties.Settings.Default.IsEnterprise;
            }
            catch (Exception e)
            {
                e.Log("Failed to read configuration");
                return false;
            }
        }

        /// <summary>
        /// Hides the splash screen
        /// </summary>
        public void HideSplash()
        {
            Dispatcher.Invoke(() => Hide());
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // Any minimize or maximize is reset to Normal right after the base handler runs.
            WindowState = WindowState.Normal;
        }

        public void SetProgressText(string text)
        {
            // Invoke blocks the caller until both text blocks are updated on the UI thread.
            Dispatcher.Invoke(() => { ProgressText.Text = StatusText.Text = text; }, System.Windows.Threading.DispatcherPriority.Normal);
        }
        public void ShowSplash()
        {
            Dispatcher.Invoke(() => Show(), System.Windows.Threading.DispatcherPriority.Normal);
        }
    }
}
