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
using Infragistics.Windows.Helpers;

using MarketView;
using ModelView.Controls;
using ModelView.Helpers;
using ModelView.Helpers.Authentication;
using ModelView.Helpers.Net;
using ModelView.Helpers.Security;
using ModelView.Messages;
using ModelView.Portfolios;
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
                        PortfolioViewModel.Instance.Close(true);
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
            vm.TemporallySkipIntelliscanColumnSizeHandling(IsActive);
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
            string theFile = ViewManager.PickCustomView(Shared.ViewType.Charts);
        }

        private void HandleLoadCustomViewForGrids(object sender, RoutedEventArgs e)
        {
            string theFile = ViewManager.PickCustomView(Shared.ViewType.Grids);
        }

        private void HandleLoadCustomViewForIScans(object sender, RoutedEventArgs e)
        {
            string theFile = ViewManager.PickCustomView(Shared.ViewType.IScans);
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (isFeedbackOpen) {
                return;
            }
            isFeedbackOpen = true;
            System.Uri resourceLocater = new System.Uri("/ModelView;component/views/MainView.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Views\MainView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateXamlDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.mainView = ((ModelView.Views.MainView)(target));
            
            #line 48 "..\..\..\Views\MainView.xaml"
            this.mainView.Activated += new System.EventHandler(this.appMainWindow_Activated);
            
            #line default
            #line hidden
            
            #line 54 "..\..\..\Views\MainView.xaml"
            this.mainView.Closing += new System.ComponentModel.CancelEventHandler(this.appMainWindow_Closing);
            
            #line default
            #line hidden
            
            #line 55 "..\..\..\Views\MainView.xaml"
            this.mainView.Deactivated += new System.EventHandler(this.appMainWindow_Deactivated);
            
            #line default
            #line hidden
            
            #line 101 "..\..\..\Views\MainView.xaml"
            this.mainView.LocationChanged += new System.EventHandler(this.appMainWindow_LocationChanged);
            
            #line default
            #line hidden
            
            #line 103 "..\..\..\Views\MainView.xaml"
            this.mainView.StateChanged += new System.EventHandler(this.appMainWindow_StateChanged);
            
            #line default
            #line hidden
            
            #line 106 "..\..\..\Views\MainView.xaml"
            this.mainView.Loaded += new System.Windows.RoutedEventHandler(this.appMainWindow_Loaded);
            
            #line default
            #line hidden
            
            #line 108 "..\..\..\Views\MainView.xaml"
            this.mainView.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.appMainWindow_IsVisibleChanged);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 39 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.screenTipCloseButton_Click);
            
            #line default
            #line hidden
            return;
            case 3:
            this.taskbarItemInfo = ((System.Windows.Shell.TaskbarItemInfo)(target));
            return;
            case 4:
            this.ContentGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.RegistrationDialog = ((Infragistics.Controls.Interactions.XamDialogWindow)(target));
            
            #line 270 "..\..\..\Views\MainView.xaml"
            this.RegistrationDialog.WindowStateChanging += new System.EventHandler<Infragistics.Controls.Interactions.WindowStateChangingEventArgs>(this.xamRegDlg_WindowStateChanging);
            
            #line default
            #line hidden
            return;
            case 6:
            this.RegistrationPeriodContent = ((ModelView.Views.Activation.RegistrationPeriodView)(target));
            return;
            case 7:
            this.mainMenu = ((System.Windows.Controls.Menu)(target));
            return;
            case 8:
            this.fileMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 9:
            
            #line 159 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.btnToggleMarkets_Click);
            
            #line default
            #line hidden
            return;
            case 10:
            this.viewMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 11:
            this.fileMenuSeparator = ((System.Windows.Controls.Separator)(target));
            return;
            case 12:
            this.exitMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 13:
            
            #line 169 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.btnToggleIntelliScan_Click);
            
            #line default
            #line hidden
            return;
            case 14:
            
            #line 176 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.btnToggleIndicators_Click);
            
            #line default
            #line hidden
            return;
            case 15:
            this.helpMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 16:
            this.aboutMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 17:
            this.helpMenuSeparator = ((System.Windows.Controls.Separator)(target));
            return;
            case 18:
            this.registrationMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 19:
            this.feedbackMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 20:
            
            #line 245 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleLoadCustomViewForCharts);
            
            #line default
            #line hidden
            return;
            case 21:
            
            #line 250 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleLoadCustomViewForGrids);
            
            #line default
            #line hidden
            return;
            case 22:
            
            #line 255 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleLoadCustomViewForIScans);
            
            #line default
            #line hidden
            return;
            case 23:
            
            #line 279 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleLearningCenterClick);
            
            #line default
            #line hidden
            return;
            case 24:
            
            #line 284 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandlePrivacyPolicyClick);
            
            #line default
            #line hidden
            return;
            case 25:
            
            #line 289 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleDisclaimerClick);
            
            #line default
            #line hidden
            return;
            case 26:
            
            #line 294 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleLicenseAgreementClick);
            
            #line default
            #line hidden
            return;
            case 27:
            
            #line 298 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleLeaveFeedback);
            
            #line default
            #line hidden
            return;
            case 28:
            this.upgradeButton = ((System.Windows.Controls.Button)(target));
            
            #line 315 "..\..\..\Views\MainView.xaml"
            this.upgradeButton.Click += new System.Windows.RoutedEventHandler(this.HandleUpgradeClick);
            
            #line default
            #line hidden
            return;
            case 29:
            this.activateButton = ((System.Windows.Controls.Button)(target));
            
            #line 332 "..\..\..\Views\MainView.xaml"
            this.activateButton.Click += new System.Windows.RoutedEventHandler(this.HandleAnnouncementsClick);
            
            #line default
            #line hidden
            return;
            case 30:
            this.announcementsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 350 "..\..\..\Views\MainView.xaml"
            this.announcementsPopup.Closed += new System.EventHandler(this.HandleAnnouncementPopupClosed);
            
            #line default
            #line hidden
            return;
            case 31:
            this.upgradePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            
            #line 358 "..\..\..\Views\MainView.xaml"
            this.upgradePopup.Closed += new System.EventHandler(this.HandleUpgradePopupClosed);
            
            #line default
            #line hidden
            return;
            case 32:
            this.upgradePrompt = ((UpgradePrompt)(target));
            return;
            case 33:
            this.licensePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 34:
            this.statusBar = ((System.Windows.Controls.Primitives.StatusBar)(target));
            return;
            case 35:
            this.statusText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 36:
            this.progressBar = ((System.Windows.Controls.ProgressBar)(target));
            return;
            case 37:
            this.closeButton = ((System.Windows.Controls.Button)(target));
            return;
            case 38:
            this.statusLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 39:
            this.leftStatusItem = ((System.Windows.Controls.Primitives.StatusBarItem)(target));
            return;
            case 40:
            this.centerStatusItem = ((System.Windows.Controls.Primitives.StatusBarItem)(target));
            return;
            case 41:
            
            #line 422 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.StackPanel)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OfflineModeStatus_MouseLeftButtonDown);
            
            #line default
            #line hidden
            
            #line 422 "..\..\..\Views\MainView.xaml"
            ((System.Windows.Controls.StackPanel)(target)).MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OfflineModeStatus_MouseLeftButtonUp);
            
            #line default
            #line hidden
            return;
            case 42:
            this.activationStatusItem = ((System.Windows.Controls.Primitives.StatusBarItem)(target));
            
            #line 479 "..\..\..\Views\MainView.xaml"
            this.activationStatusItem.ToolTipOpening += new System.Windows.Controls.ToolTipEventHandler(this.activationStatusLabel_ToolTipOpening);
            
            #line default
            #line hidden
            return;
            case 43:
            this.rightStatusItem = ((System.Windows.Controls.Primitives.StatusBarItem)(target));
            return;
            case 44:
            this.contextMenu = ((System.Windows.Controls.Menu)(target));
            return;
            case 45:
            this.contextAddMenuItem = ((System.Windows.Controls.MenuItem)(target));
            return;
            case 46:
            this.titleText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 47:
            this.feedbackRequestView = ((ModelView.Views.FeedbackRequestView)(target));
            return;
            case 48:
            this.DockManager = ((Infragistics.Windows.DockManager.XamDockManager)(target));
            
            #line 539 "..\..\..\Views\MainView.xaml"
            this.DockManager.PaneDragStarting += new System.EventHandler<Infragistics.Windows.DockManager.Events.PaneDragStartingEventArgs>(this.dockManager_PaneDragStarting);
            
            #line default
            #line hidden
            
            #line 543 "..\..\..\Views\MainView.xaml"
            this.DockManager.PaneDragOver += new System.EventHandler<Infragistics.Windows.DockManager.Events.PaneDragOverEventArgs>(this.dockManager_PaneDragOver);
            
            #line default
            #line hidden
            
            #line 561 "..\..\..\Views\MainView.xaml"
            this.DockManager.PaneDragEnded += new System.EventHandler<Infragistics.Windows.DockManager.Events.PaneDragEndedEventArgs>(this.dockManager_PaneDragEnded);
            
            #line default
            #line hidden
            
            #line 571 "..\..\..\Views\MainView.xaml"
            this.DockManager.ToolWindowLoaded += new System.EventHandler<Infragistics.Windows.DockManager.Events.PaneToolWindowEventArgs>(this.dockManager_ToolWindowLoaded);
            
            #line default
            #line hidden
            
            #line 595 "..\..\..\Views\MainView.xaml"
            this.DockManager.ActivePaneChanged += new System.Windows.RoutedPropertyChangedEventHandler<Infragistics.Windows.DockManager.ContentPane>(this.HandleActivePaneChanged);
            
            #line default
            #line hidden
            
            #line 637 "..\..\..\Views\MainView.xaml"
            this.DockManager.AddHandler(Infragistics.Windows.DockManager.TabGroupPane.FilesMenuOpeningEvent, new System.EventHandler<Infragistics.Windows.DockManager.Events.FilesMenuOpeningEventArgs>(this.dockManager_FilesMenuOpening));
            
            #line default
            #line hidden
            return;
            case 49:
            this.LeftSplitPane = ((Infragistics.Windows.DockManager.SplitPane)(target));
            return;
            case 50:
            this.LeftContentPane = ((Infragistics.Windows.DockManager.ContentPane)(target));
            return;
            case 51:
            this.ViewTree = ((PortfolioControl)(target));
            return;
            case 52:
            this.RightSplitPane = ((Infragistics.Windows.DockManager.SplitPane)(target));
            return;
            case 53:
            this.CenterContentPane = ((Infragistics.Windows.DockManager.ContentPane)(target));
            
            #line 697 "..\..\..\Views\MainView.xaml"
            this.CenterContentPane.PreviewGotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(this.rightEdgeDock_PreviewGotKeyboardFocus);
            
            #line default
            #line hidden
            return;
            case 54:
            this.marketPanel = ((IndicatorTabsView)(target));
            return;
            case 55:
            this.TopSplitPane = ((Infragistics.Windows.DockManager.SplitPane)(target));
            return;
            case 56:
            this.RightContentPane = ((Infragistics.Windows.DockManager.ContentPane)(target));
            
            #line 808 "..\..\..\Views\MainView.xaml"
            this.RightContentPane.Closing += new System.EventHandler<Infragistics.Windows.DockManager.Events.PaneClosingEventArgs>(this.topEdgeDock_Closing);
            
            #line default
            #line hidden
            return;
            case 57:
            this.Tabs = ((FloatingPaneContent)(target));
            return;
            case 58:
            this.BottomSplitPane = ((Infragistics.Windows.DockManager.SplitPane)(target));
            return;
            case 59:
            this.documentHost = ((Infragistics.Windows.DockManager.DocumentContentHost)(target));
            
            #line 932 "..\..\..\Views\MainView.xaml"
            this.documentHost.DragOver += new System.Windows.DragEventHandler(this.documentContentHost_DragOver);
            
            #line default
            #line hidden
            
            #line 933 "..\..\..\Views\MainView.xaml"
            this.documentHost.PreviewDragOver += new System.Windows.DragEventHandler(this.documentContentHost_DragOver);
            
            #line default
            #line hidden
            
            #line 934 "..\..\..\Views\MainView.xaml"
            this.documentHost.PreviewDrop += new System.Windows.DragEventHandler(this.documentContentHost_Drop);
            
            #line default
            #line hidden
            
            #line 935 "..\..\..\Views\MainView.xaml"
            this.documentHost.SizeChanged += new System.Windows.SizeChangedEventHandler(this.HandleDocumentContentHostSizeChanged);
            
            #line default
            #line hidden
            return;
            case 60:
            this.footerSplitPane = ((Infragistics.Windows.DockManager.SplitPane)(target));
            return;
            case 61:
            this.leftBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 62:
            this.rightBorder = ((System.Windows.Controls.Border)(target));
            return;
            }
            this.isFeedbackOpen = true;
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
        }
    }
}
