/*
 * Shows or hides a notification bar whose data context is a sequence of NotificationInfo items.
 * The user can dismiss it, open a warning dialog with the details, or turn it off through a shared
 * application flag. AnimateFlyer recomputes visibility when the control loads, when its data
 * context or HasNotification changes, and when a MarkerKindChangedMessage arrives. Closing
 * collapses the bar, and if the "don't show again" box is checked it also clears the flag, so
 * later recomputes keep the bar collapsed. Cleanup removes the messenger registration made on
 * Loaded when the control unloads.
 */
using MarketView;
using ModelView.Models;
using ModelView.Services;
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Utility.Helpers;
using Utility.Messaging;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for InfoBar.xaml
    /// </summary>
    public partial class InfoBar : UserControl
    {
        public static readonly DependencyProperty ShortErrorMessageProperty =
            DependencyProperty.Register(nameof(ShortErrorMessage), typeof(string), typeof(InfoBar));

        /// <summary>
        /// The change callback re-runs AnimateFlyer, so setting this property refreshes visibility.
        /// </summary>
        public static readonly DependencyProperty HasNotificationProperty = DependencyProperty.Register(nameof(HasNotification), typeof(bool), typeof(InfoBar), new PropertyMetadata(HasNotificationPropertyChanged));

        public InfoBar()
        {
            InitializeComponent();

            Loaded += (sender, e) =>
            {
                Messenger.Default.Register<MarkerKindChangedMessage>(this, o => AnimateFlyer());
                AnimateFlyer();
            };

            Unloaded += (sender, e) => Cleanup();

            DetailsLink.MouseDown +=
                (sender, e) =>
                {
                    // Dispatcher.Invoke runs the close synchronously, so the bar is collapsed and
                    // the flag possibly cleared before the details dialog opens.
                    this.Dispatcher
                        .Invoke(CloseInfoBar, DispatcherPriority.Normal);
                    ShowNotificationsDetails();
                };

            DataContextChanged += (sender, e) => AnimateFlyer();

            DismissButton.MouseDown += (sender, e) => CloseInfoBar();

            // Checking the box closes the bar at once, and CloseInfoBar then sees IsChecked as
            // true and clears the shared flag.
            DontShowAgainBox.Checked += (sender, e) => CloseInfoBar();
        }

        public void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }

        public string ShortErrorMessage
        {
            get
            {
                return (string)GetValue(ShortErrorMessageProperty);
            }
            set
            {
                SetValue(ShortErrorMessageProperty, value);
            }
        }

        public bool HasNotification
        {
            get { return (bool)GetValue(HasNotificationProperty); }
            set { SetValue(HasNotificationProperty, value); }
        }

        private static void HasNotificationPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((InfoBar)dependencyObject).AnimateFlyer();
        }

        private void AnimateFlyer()
        {
            // The bar is visible only when the data context is a NotificationInfo sequence with
            // items and the shared flag still allows the warning.
            if ((DataContext as IEnumerable<NotificationInfo>).IsAny()
                && ApplicationContext.Instance.ShowMissedIndicatorWarning)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
            // The checkbox is reset on every recompute so that each showing starts unchecked.
            DontShowAgainBox.IsChecked = false;
        }

        private void CloseInfoBar()
        {
            Visibility = Visibility.Collapsed;
            var @checked = DontShowAgainBox.IsChecked;
            // IsChecked is a bool?, so comparing with true treats null the same as unchecked.
            if (@checked == true)
            {
                ApplicationContext.Instance.ShowMissedIndicatorWarning = false;
            }
            DontShowAgainBox.IsChecked = false;
        }

        private void ShowNotificationsDetails()
        {
            var msg = GetWarningMessage(DataContext as IEnumerable<NotificationInfo>);
            new MessageService().ShowWarning(msg);
        }

        private string GetWarningMessage(IEnumerable<NotificationInfo> warnings)
        {
            // Greater Kind values come first, and ties are ordered by title.
            var notifications = warnings.OrderByDescending(x => x.Kind).ThenBy(x => x.Title);
            var sb = new StringBuilder();
            sb.Append($"***********************************Warnings***********************************");
            sb.AppendLine();
            foreach (var notification in notifications)
            {
                // Each entry is a banner line with the title, followed by its tab-indented
                // message; no newline is added after the message.
                sb.Append(
                    $"<----------------------- {notification.Title} ------------------------>\n" +
                    $"\t{notification.Message}");
            }
            return sb.ToString();
        }
    }
}
