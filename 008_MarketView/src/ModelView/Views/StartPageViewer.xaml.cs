/*
 * Routes hyperlink and badge clicks in a start page view to view models. One handler catches every
 * hyperlink navigation inside the view and first offers the URI to the StartPageViewModel. If that
 * does not handle it, the handler adds build and settings query parameters and opens the URL with
 * the shell. Announcement badges and links ask their AnnouncementData to check for a new version.
 */
using BusinessServer;
using MarketView;
using ModelView.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Utility.Helpers;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for StartPageViewer.xaml
    /// </summary>
    public partial class StartPageViewer
    {
        public StartPageViewer()
        {
            InitializeComponent();
            // RequestNavigate is a routed event that bubbles, so this catches navigation from
            // every Hyperlink inside the view.
            AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(this.OnNavigationRequest));
        }

        private void OnNavigationRequest(object sender, RoutedEventArgs e)
        {
            try
            {
                StartPageViewModel thisPage = DataContext as StartPageViewModel;
                Hyperlink link = e.OriginalSource as Hyperlink;
                // Navigation events that did not come from a Hyperlink are ignored.
                if (link == null) return;

                if (!thisPage.TryHandleLink(link.NavigateUri))
                {
                    string url = AnnouncementFormatter.Unescape(link.NavigateUri.ToSafeString());
                    url = BuildInfoAugmentations(url);

                    Process.Start(url);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so a bad link does not escape the event
                // handler.
                Logger.LogException(ex, "Unhandled exception in OnNavigationRequest");
            }
        }

        /// <summary>
        /// Appends five query parameters describing the running app. The Settings value is a
        /// comma-joined list of the flags that are on: crash reporting plus a valid subscription
        /// gives CrashReporting,PROD, and the value is empty when no flag is on.
        /// </summary>
        private string BuildInfoAugmentations(string url)
        {
            AppVersionInfo buildInfo = new AppVersionInfo();

            List<string> safeSettings = new List<string>();

            if (UserSettingsManager.Instance.CrashReporting)
            {
                safeSettings.Add("CrashReporting");
            }

            if (ApplicationContext.Instance.IsZalveFenPlus)
            {
                safeSettings.Add("IsVPP");
            }

            if (StockClubMarkets.HasValidSubscription())
            {
                safeSettings.Add("PROD");
            }

            url = url

                .AddQueryParameter("ZENLALIO-Settings", Utility.Helpers.LinqHelper.Join(safeSettings, ","))

                .AddQueryParameter("ZENLALIO-Definition", ApplicationContext.Instance.Definition)

                .AddQueryParameter("ZENLALIO-Product", ApplicationContext.Instance.ProductName)

                .AddQueryParameter("ZENLALIO-Build", buildInfo.ProductName)

                .AddQueryParameter("ZENLALIO-Version", buildInfo.Version)
                ;

            return url;
        }

        /// <summary>
        /// Handle clicks on the update badge.
        /// </summary>
        private void NewBadge_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var control = sender as FrameworkElement;
            var vm = control != null ? control.DataContext as AnnouncementData : null;

            // Prereleases are included unless this is a right click with either Ctrl key held, so
            // a plain left or right click includes them.
            bool checkForPrerelease = e.ChangedButton != MouseButton.Right
                || (!Keyboard.IsKeyDown(Key.LeftCtrl)
                && !Keyboard.IsKeyDown(Key.RightCtrl));

            if (vm == null) return;
            vm.CheckForNewVersion(checkForPrerelease);
        }

        private void AnnouncementLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var link = sender as Hyperlink;
            var vm = link != null ? link.DataContext as AnnouncementData : null;

            if (vm == null) return;

            // Announcement links always include prereleases, unlike the badge's Ctrl+right-click
            // path.
            vm.CheckForNewVersion(includePrerelease: true);
        }
    }
}
