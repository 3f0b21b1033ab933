using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;

using BusinessServer;
using MarketView;
using ModelView.Controls;
using ModelView.Helpers;
using ModelView.Messages;
using ModelView.ViewModels;
using ModelView.Views.Activation;
using Shared;
using Utility.Helpers;

namespace ModelView.Views
{
	/// <summary>
	/// Interaction logic for MainView.xaml
	/// </summary>
	public partial class MainView : Window, ISupportLayouts, System.Windows.Markup.IComponentConnector
	{
		internal void ApplyStartupCheckResult()
        {
            isDragging = false;
            try {
                if (!isStoryboardRunning) {
                    isSizeChanging = true;
                }
                switch (upgradePrompt.Result) {
                    case UpgradeChoice.Close2:
                        if (upgradePrompt.ForcedUpdate) {
                            isDragging = true;
                            Close();
                        }
                        ModelView.Properties.Settings.Default.LastUpgradeVersionChecked = ModelView.ViewModels.UpgradeNotificationViewModel.Instance.UpgradeVersion;
                        SettingsExtensions.SaveWithRetry(ModelView.Properties.Settings.Default);
                        return;
                    case UpgradeChoice.UpgradeNow:
                        PortfolioViewModel.Instance.Close();
                        if (PortfolioViewModel.Instance.OpenViews.IsNone()) {
                            DockingHelper.CloseIntelliScanPane();
                            if (IntelliScanCollectionViewModel.Instance.IntelliScans.IsNone()) {
                                ApplicationServices.Instance.ShowWaitDialog(false);
                                return;
                            }
                        }
                        break;
                    case UpgradeChoice.UpgradeOnExit:
                        isDragging = true;
                        break;
                }
            } finally {
                upgradePrompt.SetDismissResult();
                upgradeButton.IsEnabled = true;
            }
        }

		private void HandleDocumentContentHostSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateIntelliScanColumnSizing();
		}

		private void UpdateIntelliScanColumnSizing()
        {
            var vm = ModelView.ViewModels.IntelliScanCollectionViewModel.Instance;
            if (vm == null) {
                return;
            }
            vm.TemporallySkipIntelliscanColumnSizeHandling(Dispatcher);
        }

		/// <summary>
		/// Handles executed action.
		/// </summary>
		/// <param name="s">The source of the event.</param>
		/// <param name="e">A <see cref="ExecutedRoutedEventArgs" /> that contains the event data.</param>
		private void RequestAddSymbol(object s, ExecutedRoutedEventArgs e)
		{
			RequestSymbolDialog.ShowForSymbol(e.Parameter as string);
		}

		/// <summary>
		/// Handles when the XamDialogWindow state is changing.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e"><see cref="Infragistics.Controls.Interactions.WindowStateChangingEventArgs"/> that contains event data.</param>
		void xamRegDlg_WindowStateChanging(object sender, Infragistics.Controls.Interactions.WindowStateChangingEventArgs e)
		{
			if (e.NewWindowState == Infragistics.Controls.Interactions.WindowState.Hidden)
			{
				if (this.IsRegistrationPeriodMessageOpen == true)
				{
					this.RegistrationPeriodContent.CloseView();
					e.Cancel = true;
				}
			}
		}

		#region Help Menu Commands
		private void HandlePrivacyPolicyClick(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start(ResourceStrings.GetString(IDCode.IDC_MV_PrivacyPolicyUrl));
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, ResourceStrings.GetString(IDCode.IDC_MV_RegistrationPeriodMessageTitle));
			}
		}

		private void HandleDisclaimerClick(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start(ResourceStrings.GetString(IDCode.IDC_MV_DisclaimerUrl));
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, ResourceStrings.GetString(IDCode.IDC_MV_RegistrationPeriodMessageTitle));
			}
		}

		private void HandleLicenseAgreementClick(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start(ResourceStrings.GetString(IDCode.IDC_MV_LicenseAgreement));
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(ex, ResourceStrings.GetString(IDCode.IDC_MV_RegistrationPeriodMessageTitle));
			}
		}

		private void HandleLeaveFeedback(object sender, RoutedEventArgs e)
		{
			feedbackRequestView.OpenManually();
		}
        #endregion Help Menu Commands

        private void HandleLoadCustomViewForCharts(object sender, RoutedEventArgs e)
        {
            string theFile = ViewManager.PickCustomView(Shared.ViewType.Chart);
            LoadCustomView(theFile);
        }

        private void HandleLoadCustomViewForGrids(object sender, RoutedEventArgs e)
        {
            string theFile = ViewManager.PickCustomView(Shared.ViewType.HistoryGrid);
            LoadCustomView(theFile);
        }

        private void HandleLoadCustomViewForIScans(object sender, RoutedEventArgs e)
        {
            string theFile = ViewManager.PickCustomView(Shared.ViewType.IntelliScanGrid);
            LoadCustomView(theFile);
        }

        /// <summary>
        /// The custom view picked is read from its file and applied to the active view.
        /// </summary>
        private void LoadCustomView(string theFile)
        {
            if (theFile != null)
                TrySelectCustomView(TemplateManager.Instance.LoadUserTemplate(theFile));
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateXamlDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        private void OnThemeChanged(Themes.ThemeChangedMessage message)
        {
            ViewTree.MarketSearchBox.RefreshTheme();
            ViewTree.PortfolioSearchBox.RefreshTheme();
            ViewTree.OpenViewsSearchBox.RefreshTheme();
            marketPanel.IndicatorsTabContent.SearchBox.RefreshTheme();
            MainViewModel.Instance.CurrentTheme = Themes.ThemeHelper.CurrentTheme;
        }

        private void OnRegistrationMenuLoaded(object s, EventArgs e)
        {
            HideRegistrationPeriodMessage();
            if (CanShowRegistrationPeriodMessage)
            {
                RegistrationMenuStoryboard.Begin();
            }
        }

        private void OnRegistrationMouseLeftButtonDown(object s, MouseButtonEventArgs e)
        {
            if (!CanShowRegistrationPeriodMessage || e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            ShowRegistrationPeriodMessage();
        }

        private void OnAddToIntelliScanExecuted(object s, ExecutedRoutedEventArgs e)
        {
            var tree = ViewTree;
            if (tree == null)
            {
                return;
            }
            tree.AddToIntelliScanDirectCommand_Executed(s, e);
        }

        private void OnWebSearchExecuted(object s, ExecutedRoutedEventArgs e)
        {
            var tree = ViewTree;
            if (tree == null)
            {
                return;
            }
            tree.WebSearchCommand_Executed(s, e);
        }

        private IInputElement FindFirstContentPane()
        {
            if (keyboardTarget == null)
            {
                return null;
            }
            return DockManager.GetPanes(Infragistics.Windows.DockManager.PaneNavigationOrder.ActivationOrder).FirstOrDefault(IsCurrentPortfolioPane);
        }

        private bool IsCurrentPortfolioPane(Infragistics.Windows.DockManager.ContentPane pane)
        {
            return object.ReferenceEquals(ModelLocator.GetModel<IChartTab>(pane.Content as FrameworkElement), keyboardTarget);
        }

        private void CollapseProcessVisibility()
        {
            ModelLocator.GetModel<MainViewModel>(this).ProcessVisibility = Visibility.Collapsed;
        }

        public class IntelliScanCountConverter : System.Windows.Data.IValueConverter
        {
            public IntelliScanCountConverter()
            {
            }
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return (int)value > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }
        
        public partial class IsPinnedConverter : System.Windows.Data.IValueConverter
        {
            public IsPinnedConverter()
            {
            }

            /// <summary>
            /// A pinned pane (true) shows the element, an unpinned one collapses it.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is bool isPinned && isPinned ? Visibility.Visible : Visibility.Collapsed;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
