/*
 * Code-behind for the main window that carries its state between sessions and wires its commands
 * and events to the shared view models. SaveApplicationState writes pin and visibility flags and
 * window placement into ApplicationContext, while RestorePanelState and RestoreWindowPlacement
 * read the same settings back. The activation popup is created on first use and kept in a field;
 * its StaysOpen flag is set by UpdateLicenseStatus and read by MainView_PreviewMouseDown. The
 * fields keyboardTarget and previousWindowState are written by window and view events and read
 * later by activation, close and save. Upload, offline and IntelliScan commands hand their work to
 * the singleton view models.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Threading.Tasks;
using Slps;
using UserDataTypes = Shared.TODataService.UserDataTypes;
using Infragistics.Windows.DockManager;
using MarketView;
using ModelView.Commands;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Helpers;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace ModelView.Views
{
    public partial class MainView : Window
    {
        private void SaveApplicationState()
        {
            // These four values pair each content pane with a split pane (left with left, center
            // with right), and RestorePanelState reads them back in the same pairs.
            ApplicationContext.Instance.MarketPanelIsPinned = this.LeftContentPane.IsPinned;
            ApplicationContext.Instance.MarketPanelVisibility = LeftSplitPane.Visibility;
            ApplicationContext.Instance.IndicatorsPanelIsPinned = this.CenterContentPane.IsPinned;
            ApplicationContext.Instance.IndicatorsPanelVisibility = RightSplitPane.Visibility;

            // Left, Top and the actual size of a minimized window do not describe its normal
            // placement, so RestoreBounds is stored instead. previousWindowState is stored in
            // place of Minimized, so a restart does not open minimized.
            if (this.WindowState == WindowState.Minimized)
            {
                // Point and Size are written with the invariant culture so that
                // RestoreWindowPlacement, which parses with the same culture, reads them back
                // however the user's locale formats numbers.
                ApplicationContext.Instance.MainWindowLocation = new Point(this.RestoreBounds.Left, this.RestoreBounds.Top).ToString(CultureInfo.InvariantCulture);
                ApplicationContext.Instance.MainWindowSize = new Size(this.RestoreBounds.Width, this.RestoreBounds.Height).ToString(CultureInfo.InvariantCulture);
                ApplicationContext.Instance.MainWindowState = this.previousWindowState.ToString();
                return;
            }
            else if (this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                ApplicationContext.Instance.MainWindowLocation = new Point(this.Left, this.Top).ToString(CultureInfo.InvariantCulture);
                ApplicationContext.Instance.MainWindowSize = new Size(this.ActualWidth, this.ActualHeight).ToString(CultureInfo.InvariantCulture);
                ApplicationContext.Instance.MainWindowState = this.WindowState.ToString();
            }
        }

        private static bool IsOfflineModeEnabled()
        {
            // Offline mode is allowed only while the offline settings report a valid registration
            // period.
            var res = OfflineSettingsModel.Instance.IsValidUnconversionBatchRegistrationPeriod();
            return res;
        }

        /// <summary>
        /// Returns false to stop the close. That happens on Cancel, or on Yes when the save still
        /// leaves the portfolio dirty. A portfolio that is not dirty, or a No answer, returns true
        /// without saving. The prompt uses the portfolio name as its caption.
        /// </summary>
        private static bool ConfirmPortfolioSave()
        {
            var result = true;
            if (PortfolioViewModel.Instance.IsDirty)
            {
                var message = string.Format(UiStrings.SavePortfolioPrompt, PortfolioViewModel.Instance.Name);
                var promptResult = MessageBox.Show(Application.Current?.MainWindow, message, PortfolioViewModel.Instance.Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                if (promptResult == MessageBoxResult.Cancel)
                {
                    result = false;
                }
                else if (promptResult == MessageBoxResult.Yes)
                {
                    PortfolioViewModel.Instance.Save();
                    // The dirty flag is read again after Save, so a save that did not complete
                    // counts the same as Cancel.
                    result = !PortfolioViewModel.Instance.IsDirty;
                }
            }
            return result;
        }

        /// <summary>
        /// With autoHide the update is queued and the call returns at once. Otherwise the caller
        /// blocks until the update has run at ApplicationIdle priority, after the dispatcher's
        /// higher-priority work.
        /// </summary>
        private void ShowLicenseStatus(LicenseStatusCode licenseStatus, bool autoHide)
        {
            if (autoHide)
                Dispatcher.BeginInvoke(new Action(() => UpdateLicenseStatus(licenseStatus)));
            else
                Dispatcher.Invoke(new Action(() => UpdateLicenseStatus(licenseStatus)), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// The status goes to the main view model first, so the popup's DataContext (set in
        /// UpdateMarketDataPopupContent) shows the new status before the popup is placed.
        /// </summary>
        private void UpdateLicenseStatus(LicenseStatusCode licenseStatus)
        {
            ModelLocator.GetModel<MainViewModel>(this).SetLicenseStatus(licenseStatus);
            var popup = ActivationPopup;
            // ActivationPopup returns null when no popup is available; the view model has still
            // been updated.
            if (popup == null)
                return;
            popup.PlacementTarget = ActivationElement;
            popup.Placement = PlacementMode.Bottom;
            // The isClosing field is true for any nonzero status or when the named feature is
            // licensed. A true value closes the popup in UpdateMarketDataPopupContent.
            isClosing = licenseStatus != 0 || License.IsFeatureLicensed(ResourceStrings.Lookup(186065));
            UpdateMarketDataPopupContent(popup, isClosing);
            // This runs after the popup may have been closed. A closed popup therefore gets
            // StaysOpen false, while one left open stays open until MainView_PreviewMouseDown sees
            // a click outside it.
            popup.StaysOpen = popup.IsOpen;
        }

        private FrameworkElement ActivationElement
        {
            get
            {
                return activationStatusItem;
            }
        }

        private Popup ActivationPopup
        {
            get
            {
                // Created on first access and cached. If the lookup returns null, the ?? tries
                // again on the next access.
                return activationPopup ?? (activationPopup = ResourceLookup.GetLicenseStatusPopup(this));
            }
        }

        internal void UpdateIntelliScanMenuVisibility()
        {
            // The help menu item is shown only while at least one docked view is an IChartTab. It
            // is rechecked when views finish opening and when the active pane changes.
            helpMenuItem.Visibility = LinqHelper.IsAny<IChartTab>(ViewManager2.EnumerateDockedViews()) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void appMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Saved pin and visibility flags are applied before the startup files open and before
            // the layout is applied.
            RestorePanelState();

            // The portfolio and the IntelliScan kept in the startup items open now; the IntelliScan's
            // flag keeps its pane shown through the layout applied below.
            var startupPortfolio = ApplicationContext.Instance.StartupItems.GetStartupFile(BusinessServer.DocumentFileType.Portfolio);
            if (startupPortfolio != null)
                _ = PortfolioViewModel.Instance.OpenFileDirectAsync(startupPortfolio, false);
            var startupIntelliScan = ApplicationContext.Instance.StartupItems.GetStartupFile(BusinessServer.DocumentFileType.IntelliScan);
            // The flag is set before Open starts, so it is already in place while the IntelliScan
            // loads.
            IntelliScanCollectionViewModel.Instance.StartupIntelliscanOpening = startupIntelliScan != null;
            if (startupIntelliScan != null)
                _ = IntelliScanCollectionViewModel.Instance.Open(startupIntelliScan);

            // These handlers are attached only after RestorePanelState has run.
            LeftContentPane.IsVisibleChanged += new DependencyPropertyChangedEventHandler(leftEdgeDock_IsVisibleChanged);
            CenterContentPane.IsVisibleChanged += new DependencyPropertyChangedEventHandler(rightEdgeDock_IsVisibleChanged);
            // RightContentPane's visibility is saved before the layout is applied and written back
            // afterwards, so the stored layout cannot change it.
            var leftStatus = RightContentPane.Visibility;
            // A blank or whitespace layout setting leaves the docking as designed.
            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.ApplicationLayout))
            {
                ViewManager2.ApplyLayout(Properties.Settings.Default.ApplicationLayout);
            }
            RightContentPane.Visibility = leftStatus;
        }

        /// <summary>
        /// The left pane is pinned and the center pane left unpinned, both split panes are shown,
        /// and Activate brings the window to the front.
        /// </summary>
        internal void ShowDockPanels()
        {
            LeftContentPane.IsPinned = true;
            LeftSplitPane.Visibility = Visibility.Visible;
            CenterContentPane.IsPinned = false;
            RightSplitPane.Visibility = Visibility.Visible;
            isPopupOpen = true;
            Activate();
        }

        private void leftEdgeDock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This runs on each visibility change of the content pane. While it is pinned, its
            // split pane is made visible again.
            if (this.LeftContentPane.IsPinned)
            {
                this.LeftSplitPane.Visibility = Visibility.Visible;
            }
        }

        private void rightEdgeDock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.CenterContentPane.IsPinned)
            {
                this.RightSplitPane.Visibility = Visibility.Visible;
            }
        }

        private void RestorePanelState()
        {
            this.LeftContentPane.IsPinned = ApplicationContext.Instance.MarketPanelIsPinned;
            this.LeftSplitPane.Visibility = ApplicationContext.Instance.MarketPanelVisibility;
            this.CenterContentPane.IsPinned = ApplicationContext.Instance.IndicatorsPanelIsPinned;
            this.RightSplitPane.Visibility = ApplicationContext.Instance.IndicatorsPanelVisibility;
        }

        private void RestoreWindowPlacement()
        {
            WindowState windowState;
            // A missing or unparsable state falls back to Maximized.
            if (!Enum.TryParse<WindowState>(ApplicationContext.Instance.MainWindowState, out windowState))
            {
                windowState = WindowState.Maximized;
            }
            // An unparsable or missing location or size parses as null, and that value is then
            // left unchanged below.
            var windowLocation = StringHelper.ParseAs<Point?>(ApplicationContext.Instance.MainWindowLocation, null, CultureInfo.InvariantCulture);
            Size? windowSize = StringHelper.ParseAs<Size?>(ApplicationContext.Instance.MainWindowSize, null, CultureInfo.InvariantCulture);
            bool isOffScreen = false;
            // Only the first non-primary screen is checked. isOffScreen is set when the saved X
            // lies to the right of that screen's left edge, for example a screen at X 1920 and a
            // saved X of 2000.
            var foundScreen = System.Windows.Forms.Screen.AllScreens.Where((screen) => !screen.Primary).FirstOrDefault();
            if (foundScreen != null && windowLocation.HasValue)
            {
                if (foundScreen.Bounds.X < windowLocation.Value.X)
                    isOffScreen = true;
            }
            // In this branch the window is maximized first and then moved, and
            // WindowStartupLocation is left unchanged.
            if (WindowState.Maximized == windowState && isOffScreen)
            {
                this.WindowState = WindowState.Maximized;
                this.Left = windowLocation.Value.X;
                this.Top = windowLocation.Value.Y;
                if (windowSize.HasValue)
                {
                    this.Width = windowSize.Value.Width;
                    this.Height = windowSize.Value.Height;
                }
            }
            else
            {
                // A saved Minimized state is never applied; the window keeps its current state.
                if (WindowState.Minimized != windowState)
                {
                    this.WindowState = windowState;
                }
                if (windowLocation.HasValue)
                {
                    // Manual startup location makes WPF use Left and Top instead of its own
                    // placement.
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    this.Left = windowLocation.Value.X;
                    this.Top = windowLocation.Value.Y;
                }
                if (windowSize.HasValue)
                {
                    this.Width = windowSize.Value.Width;
                    this.Height = windowSize.Value.Height;
                }
            }
            this.Activate();
        }

        private void activationStatusLabel_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The ordinary tooltip is always suppressed. The activation popup opens in its place
            // unless the registration-period message can be shown.
            e.Handled = true;
            if (CanShowRegistrationPeriodMessage)
                return;
            ActivationPopup.IsOpen = true;
        }

        private void rightEdgeDock_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus moving into LeftSplitPane while it is hidden is refused by marking the event
            // handled.
            var focused = e.NewFocus as DependencyObject;
            var splitPane = DependencyObjectHelper.FindParent<SplitPane>(focused);
            if (splitPane == LeftSplitPane)
            {
                if (!LeftSplitPane.IsVisible)
                {
                    e.Handled = true;
                }
            }
        }

        #region Offline Mode

        private void OfflineModeStatus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing a click with either Shift key held toggles offline mode; a double click
            // toggles it on mouse down, independently of Shift.
            if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                ToggleOfflineMode();
            }
        }

        private void OfflineModeStatus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                ToggleOfflineMode();
            }
        }

        private void ToggleOfflineMode()
        {
            var viewModel = ModelLocator.GetModel<MainViewModel>(this);
            // Does nothing when no MainViewModel is found for this window.
            if (viewModel == null)
                return;

            viewModel.SwitchOfflineMode();
        }

        #endregion

        #region ToDs

        private void CanExecuteUploadIntelliscanToTODSCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The three upload commands are enabled only while an IntelliScan is active.
            // Visibility is set separately on the ViewCommand, so a hidden command can still be
            // enabled.
            e.CanExecute = IntelliScanCollectionViewModel.Instance.ActiveIntelliScan != null;

            if (e.Parameter is ViewCommand viewCommand)
            {
                viewCommand.Visible = MobileFeaturesEnabled;
            }
        }

        private void CanExecuteUploadIASToTODSCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IntelliScanCollectionViewModel.Instance.ActiveIntelliScan != null;

            if (e.Parameter is ViewCommand viewCommand)
            {
                viewCommand.Visible = IsInIntelliScanPrivateBeta();
            }
        }

        private void CanExecuteUploadIASForSubscriptionCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IntelliScanCollectionViewModel.Instance.ActiveIntelliScan != null;

            if (e.Parameter is ViewCommand viewCommand)
            {
                viewCommand.Visible = IsInIntelliScanPrivateBeta();
            }
        }

        /// <summary>
        /// These handlers are async void, so an exception from the upload is rethrown on the
        /// dispatcher, because no caller can observe the task.
        /// </summary>
        private async void UploadIntelliscanToTODSCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await UploadIntellisToTODS();
        }

        private async void UploadIASToTODSCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await UploadIASToTODS();
        }

        private async void UploadIASForSubscriptionCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await UploadIASForSubscription();
        }

        private void CanExecuteListOfMobileIntelliscansInTODSCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled. It is visible with mobile features or the private beta, and the
            // private beta also selects its label.
            e.CanExecute = true;

            if (e.Parameter is ViewCommand viewCommand)
            {
                viewCommand.Visible = MobileFeaturesEnabled
                    || IsInIntelliScanPrivateBeta();

                string text;
                // The chained assignment gives Tooltip, Text and the local text the same resource
                // string, which then becomes the Description as well.
                viewCommand.Text = text = viewCommand.Tooltip = IsInIntelliScanPrivateBeta()
                    ? ResourceStrings.Lookup(186100)
                    : ResourceStrings.Lookup(8782);

                viewCommand.Description = text;

                if (e.OriginalSource is MenuItem menuItem)
                {
                    // A menu item that raised the query also has its header set directly to the
                    // new text.
                    menuItem.Header = viewCommand.Text;
                }
            }
        }

        private void ListOfMobileIntelliscansInTODSCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IntelliScanCollectionViewModel.Instance.ShowMobileIntelliScanDialog();
        }

        #endregion

        #region IntelliScan

        private void CanExecuteAddAllToIntelliScanCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both the query and the execution are handed to the portfolio view model with the
            // original arguments.
            PortfolioViewModel.Instance.CanExecuteAddAllToIntelliScanCommand(sender, e);
        }

        private void AddAllToIntelliScanCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PortfolioViewModel.Instance.AddAllToIntelliScanCommand_Executed(sender, e);
        }

        #endregion

        #region Window

        private void appMainWindow_Activated(object sender, EventArgs e)
        {
            // Column sizing is recomputed on both activation and deactivation.
            UpdateIntelliScanColumnSizing();
            // The keyboard goes back to the pane of the view that was active when the window lost
            // it.
            var target = FindFirstContentPane();
            if (target != null)
            {
                Keyboard.Focus(target);
            }
        }

        private void appMainWindow_Deactivated(object sender, EventArgs e)
        {
            UpdateIntelliScanColumnSizing();
            // Keeps the active view model only when it is an IChartTab; otherwise, or with no
            // model, it stores null. ReleaseView clears it when that view closes.
            keyboardTarget = ModelLocator.GetModel<MainViewModel>(this)?.ActiveViewModel as IChartTab;
        }

        private void appMainWindow_StateChanged(object sender, EventArgs e)
        {
            // The state before minimizing is the one SaveApplicationState keeps for a minimized
            // window; a minimized window closes the upgrade popup, which reopens on the next render.
            if (WindowState != WindowState.Minimized)
            {
                // Only non-minimized states are recorded. After Maximized and then Minimized, the
                // field still holds Maximized, and SaveApplicationState stores that value.
                previousWindowState = WindowState;
            }
            else
            {
                CloseUpgradePopup();
            }
        }

        /// <summary>
        /// A popup does not follow its window, so the upgrade popup closes when the window moves.
        /// </summary>
        private void appMainWindow_LocationChanged(object sender, EventArgs e)
        {
            CloseUpgradePopup();
        }

        private void appMainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unsaved portfolio and IntelliScan changes are offered for saving; Cancel keeps the
            // window open.
            if (!ConfirmPortfolioSave() || !DockingHelper.ConfirmSaveIntelliScan())
            {
                e.Cancel = true;
                return;
            }

            // An upgrade the user chose to run on exit (ApplyStartupCheckResult) runs now.
            if (isDragging)
            {
                applicationServices.ShowWaitDialog(true);
            }

            // Reached only when the close goes ahead.
            ReleaseResources();
        }

        /// <summary>
        /// Another modal dialog is up.
        /// </summary>
        private bool IsAlreadyModal => ComponentDispatcher.IsThreadModal;

        /// <summary>
        /// True while the dock manager has at least one pane that can be closed.
        /// </summary>
        private bool IsOneOfViewsOpen => !DockingHelper.HasNoClosablePanes(DockManager);

        /// <summary>
        /// Fullscreen requires both no window chrome and the maximized state.
        /// </summary>
        private bool FullscreenMode => WindowStyle == WindowStyle.None && WindowState == WindowState.Maximized;

        private void License_LicenseChanged(object sender, EventArgs e)
        {
            // The licence may change on another thread.
            Dispatcher.BeginInvoke(new Action(UpdateViewState));
        }

        /// <summary>
        /// The data service is used only under a valid licence: without one the data layer goes off
        /// line.
        /// </summary>
        private void RegisteredDataConnections()
        {
            var viewModel = ModelLocator.GetModel<MainViewModel>(this);
            // This check only takes the model off line; it never sets it online again.
            if (viewModel != null && viewModel.IsOnline && !License.IsValid)
            {
                viewModel.IsOnline = false;
            }
        }

        private void ApplyTheme()
        {
            // The current theme is applied again before its crosshair style is updated.
            Themes.ThemeHelper.SetTheme(Themes.ThemeHelper.CurrentTheme);
            Themes.ThemeHelper.UpdateThemeCrosshairStyle();
        }

        private void InitializeStatus()
        {
            // The progress area starts hidden until a view-opening run reports progress.
            CollapseProcessVisibility();
        }

        /// <summary>
        /// The popup opens over the middle of the window.
        /// </summary>
        private void AttachPopup(Popup popup)
        {
            popup.PlacementTarget = ContentGrid;
            popup.Placement = PlacementMode.Center;
        }

        /// <summary>
        /// The announcements open below their button, right-aligned with it.
        /// </summary>
        private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            // Positions are relative to the target, and the offset argument is not used. For a 100
            // by 30 button and a 300-wide popup the point is (-200, 30): the right edges line up
            // and the popup's top meets the button's bottom. Horizontal is the axis along which
            // WPF shifts the popup to keep it on screen.
            return new[] { new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height), PopupPrimaryAxis.Horizontal) };
        }

        /// <summary>
        /// A click outside the activation popup closes it when it stays open by itself.
        /// </summary>
        private void MainView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var popup = ActivationPopup;
            // StaysOpen is true only for a popup UpdateLicenseStatus left open, so other popups
            // close on their own.
            if (popup != null && popup.IsOpen && popup.StaysOpen && !popup.IsMouseOver)
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// The selection changed, so the commands that act on it are asked again.
        /// </summary>
        private void GridView_SelectedItemsChanged()
        {
            // Queued WPF commands ask their CanExecute handlers again, such as the upload and
            // IntelliScan handlers here.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The views the tree has selected.
        /// </summary>
        private IEnumerable<ViewSymbol> GetSelectedSymbolsAll() => ViewTree.GetSelectedTreeNodes().OfType<ViewSymbol>();

        // Opening views: the progress shows in the main window's model while views open.
        private void CollectionHelper_OpenViewsProcessing(object sender, ProcessingEventArgs e)
        {
            var viewModel = ModelLocator.GetModel<MainViewModel>(this);
            if (viewModel == null)
                return;
            viewModel.ProcessText = e.ProcessText;
            viewModel.ProcessMaximum = e.Count;
            viewModel.ProcessProgress = e.Progress;
            // The cancel button is shown only for runs that can be cancelled. Each progress event
            // overwrites all of these values.
            viewModel.CancelVisibility = e.CanCancel ? Visibility.Visible : Visibility.Collapsed;
            viewModel.ProcessVisibility = Visibility.Visible;
        }

        private void CollectionHelper_EndOpenViews(object sender, EventArgs e)
        {
            // When opening ends, the progress is hidden and the help menu is rechecked, since the
            // new views may include chart tabs.
            CollapseProcessVisibility();
            UpdateIntelliScanMenuVisibility();
        }

        private void dockManager_ActivePaneChanged(object sender, RoutedPropertyChangedEventArgs<ContentPane> e)
        {
            UpdateIntelliScanMenuVisibility();
        }

        /// <summary>
        /// The main window lets go of a view that closes.
        /// </summary>
        internal void ReleaseView(IChartTab chartTab)
        {
            // Clears the stored target when it is the closing view, so the field does not keep a
            // closed view.
            if (ReferenceEquals(keyboardTarget, chartTab))
            {
                keyboardTarget = null;
            }

            ViewTree.ReleaseContextMenu(chartTab);
        }

        /// <summary>
        /// Opens a view in a document pane of the main window.
        /// </summary>
        internal ContentPane AddControlToMarket(UserControl view, string title) => OpenContentPane(view, title);

        #endregion

        /// <summary>
        /// The activation popup shows the licence status of the main window's model; it closes when
        /// the status asks for it.
        /// </summary>
        private void UpdateMarketDataPopupContent(Popup popup, bool closing)
        {
            // The DataContext is reset on every call, even when the popup is about to close.
            popup.DataContext = ModelLocator.GetModel<MainViewModel>(this);
            if (closing)
            {
                popup.IsOpen = false;
            }
        }

        #region IntelliScans on the data service

        /// <summary>
        /// The IntelliScan private beta is the licence's experimental feature.
        /// </summary>
        private static bool IsInIntelliScanPrivateBeta() => ApplicationContext.Instance.Experimental;

        /// <summary>
        /// The three uploads differ only in the user data type they pass: personal, firmwide or
        /// subscription.
        /// </summary>
        private static Task UploadIntellisToTODS() => IntelliScanCollectionViewModel.Instance.UploadIntelliScansAsync(UserDataTypes.PersonalIntelliScanFile);

        private static Task UploadIASToTODS() => IntelliScanCollectionViewModel.Instance.UploadIntelliScansAsync(UserDataTypes.FirmwideIntelliScanFile);

        private static Task UploadIASForSubscription() => IntelliScanCollectionViewModel.Instance.UploadIntelliScansAsync(UserDataTypes.SubscriptionIntelliScanFile);

        #endregion
    }
}
