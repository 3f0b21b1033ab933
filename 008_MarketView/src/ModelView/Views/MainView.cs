/*
 * Part of the main window: it adds custom commands to docking-pane context menus, checks the
 * license and shows expiry prompts, animates the registration dialog, opens views in content panes
 * and wires model events at start-up. UpdateViewState drives the license path. It calls
 * CheckLicense, which reports status and may show an error, and then possibly
 * ShowRegistrationPeriodMessage. That method either shows a modal window or a plain message, or
 * sizes the in-window dialog through PositionRegistrationDialog and plays LoadStoryboard.
 * MainView_SizeChanged recomputes the same animation targets on resize. Both storyboards must hold
 * four DoubleAnimation children in top, left, height, width order.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Utility.Helpers;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Activation;
using ModelView.Views.Helpers;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using System.Windows.Data;
using Utility;
using Utility.Logging;
using System.Windows.Input;
using ModelView.Properties;
using ModelView.Services;
using ModelView.Commands;
using DataModel;
using DataProvider;
using Infragistics.Controls.Interactions;
using MarketView;
using Slps;

#endregion // Using Directives
namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window, ISupportLayouts
    {
        #region Methods

        #region Context Menu

        /// <summary>
        /// Passed to CreateContentPane by OpenContentPane, so it runs for panes opened there. After
        /// stray separators are cleaned, it appends one item per non-null entry in
        /// _itemsToAddToContextMenu. Only AddToIntelliScan and AddToPortfolio produce a MenuItem,
        /// and any other command maps to null.
        /// </summary>
        internal void tab_OptionsMenuOpening(object sender, PaneOptionsMenuOpeningEventArgs e)
        {
            DockingHelper.CleanupMenuSeparators(e.Items);

            // create menu items
            var menuItems = _itemsToAddToContextMenu.Where(command => command != null).Select(command =>
            {
                if (command == ViewCommands.AddToIntelliScan)
                {
                    return new MenuItem { Command = ViewCommands.AddToIntelliScan, };
                }
                if (command == ViewCommands.AddToPortfolio)
                {
                    return new MenuItem { Command = ViewCommands.AddToPortfolio, };
                }
                return null;
            });

            // menuItems is a lazy LINQ query, so it is enumerated here and again by the foreach
            // below. When IsNone reports nothing, the pane keeps its default menu and gets no
            // extra separator.
            if (menuItems.IsNone()) return;

            //  add separator between custom commands and default commands
            if (e.Items.Count > 0) e.Items.Insert(e.Items.Count, new Separator());

            // add commands to menu
            foreach (var item in menuItems)
                e.Items.Insert(e.Items.Count, item);
        }

        /// <summary>
        /// Maps each of the two custom commands to an icon resource looked up by key.
        /// TryFindResource yields null when the key is not found, and any other command also gives
        /// null.
        /// </summary>
        private object GetContextMenuIcon(ViewCommand command)
        {
            if (command == ViewCommands.AddToIntelliScan)
            {
                return this.TryFindResource(ResourceStrings.Lookup(178458));
            }
            if (command == ViewCommands.AddToPortfolio)
            {
                return this.TryFindResource(ResourceStrings.Lookup(178499));
            }
            return null;
        }

        #endregion // Context Menu

        #region LicenseRegistration

        #region CheckLicense

        /// <summary>
        /// Returns true only when the license is not expired and is valid. It returns false at
        /// once, without reporting any status, while a modal is already open. An invalid license
        /// that has not expired keeps NoLicense and an empty message. On an exception the result is
        /// whatever LocalLicenseValues held at that moment.
        /// </summary>
        private bool CheckLicense()
        {
            if (IsAlreadyModal)
            {
                return false;
            }

            var LocalLicenseValues = false;
            try
            {
                var message = "";
                var licStatus = LicenseStatusCode.NoLicense;
                if (License.IsExpired)
                {
                    message = string.Format(UiStrings.FmtContactCustomerSupport, string.Format(UiStrings.MsgLicenseExpired, License.ExpirationDate), UiStrings.MsgPleaseContactCustomerSupport);
                    licStatus = LicenseStatusCode.LicenseExpired;
                }
                else if (License.IsValid)
                {
                    licStatus = LicenseStatusCode.LicenseActivated;
                    LocalLicenseValues = true;
                }

                // Status is reported for every outcome before the error dialog appears, so the UI
                // already shows it while the dialog is open.
                ShowLicenseStatus(licStatus, true);

                if (!LocalLicenseValues)
                {
                    new MessageService().ShowError(message);
                }
            }
            catch (Exception)
            {
            }
            return LocalLicenseValues;
        }

        #endregion

        #region Methods

        #region Check Validation

        /// <summary>
        /// isLicenseChecked blocks re-entry, so a call made while a pass is running returns
        /// immediately. The finally block clears the flag even when a step throws, so later calls
        /// still run.
        /// </summary>
        private void UpdateViewState()
        {
            if (isLicenseChecked) return;

            isLicenseChecked = true;

            try
            {
                lastTitleRefresh = DateTime.Now;

                // Hiding first makes each pass start with the dialog closed.
                // ShowRegistrationPeriodMessage below may reopen it.
                HideRegistrationPeriodMessage();

                #region NotifyLicenseRegistration
                if (CheckLicense())
                {
                    #region Reminder
                    // The reminder steps run only for a valid license and a non-blank
                    // ActivationReminderDays setting.
                    if (!string.IsNullOrWhiteSpace(Settings.Default.ActivationReminderDays))
                    {
                        if (!IsOneOfViewsOpen)
                        {
                            ShowRegistrationPeriodMessage();
                        }

                        #region LicenseRegistrationReminder
                        // The expires-soon status is skipped in fullscreen mode and while the
                        // registration dialog is open.
                        if (!FullscreenMode)
                        {
                            if (!IsRegistrationPeriodMessageOpen)
                            {
                                ShowLicenseStatus(LicenseStatusCode.LicenseExpiresSoon, false);
                            }
                        }
                        #endregion // LicenseRegistrationReminder
                    }

                    #endregion // Reminder
                }
                #endregion // NotifyLicenseRegistration

                // The title refresh and data-connection registration run on every pass, whatever
                // the license result.
                ModelLocator.GetModel<MainViewModel>(this).NotifyOnTitleChanged();
                RegisteredDataConnections();
            }
            finally
            {
                isLicenseChecked = false;
            }
        }

        #endregion // Check Validation
        #region Show/Close Registration Period Message

        /// <summary>
        /// Makes the dialog grow from ICON_SIZE out of the bottom-right corner of ContentGrid to a
        /// centred size. For example, with a 1000x800 grid and a 600x400 dialog, left animates
        /// 1000→200, top 800→200, width ICON_SIZE→600 and height ICON_SIZE→400.
        /// </summary>
        private void PositionRegistrationDialog()
        {
            RegistrationDialog.MinWidth = RegistrationDialog.MinHeight = ICON_SIZE;

            RegistrationPeriodContent.CalculateRegistrationDialogSize(ContentGrid.ActualWidth, ContentGrid.ActualHeight, out double width, out double height, true);

            GetStoryboardAnimations(LoadStoryboard, out var loadTop, out var loadLeft, out var loadHeight, out var loadWidth);

            loadLeft.From = ContentGrid.ActualWidth;
            loadLeft.To = (ContentGrid.ActualWidth - width) / 2;

            loadTop.From = ContentGrid.ActualHeight;
            loadTop.To = (ContentGrid.ActualHeight - height) / 2;

            loadHeight.From = ICON_SIZE;
            loadHeight.To = height;

            loadWidth.From = ICON_SIZE;
            loadWidth.To = width;

            // The unload animations receive exactly the same From and To values as the load
            // animations.
            GetStoryboardAnimations(UnloadStoryboard, out var unloadTop, out var unloadLeft, out var unloadHeight, out var unloadWidth);

            unloadTop.From = loadTop.From;
            unloadTop.To = loadTop.To;

            unloadLeft.From = loadLeft.From;
            unloadLeft.To = loadLeft.To;

            unloadHeight.From = loadHeight.From;
            unloadHeight.To = loadHeight.To;

            unloadWidth.From = loadWidth.From;
            unloadWidth.To = loadWidth.To;
        }

        /// <summary>
        /// Children are read by position: 0 top, 1 left, 2 height, 3 width. A child that is not a
        /// DoubleAnimation throws InvalidCastException, and fewer than four children throw
        /// ArgumentOutOfRangeException. Each animation is then aimed at RegistrationDialog,
        /// whatever target the XAML set.
        /// </summary>
        private void GetStoryboardAnimations(BeginStoryboard storyBoard, out DoubleAnimation top, out DoubleAnimation left, out DoubleAnimation height, out DoubleAnimation width)
        {
            top = (DoubleAnimation)storyBoard.Storyboard.Children[0];
            left = (DoubleAnimation)storyBoard.Storyboard.Children[1];
            height = (DoubleAnimation)storyBoard.Storyboard.Children[2];
            width = (DoubleAnimation)storyBoard.Storyboard.Children[3];

            Storyboard.SetTarget(top, this.RegistrationDialog);
            Storyboard.SetTarget(left, this.RegistrationDialog);
            Storyboard.SetTarget(height, this.RegistrationDialog);
            Storyboard.SetTarget(width, this.RegistrationDialog);
        }

        /// <summary>
        /// Uses the plain message box when the new-message setting is off. Uses a modal window when
        /// the license is past expiry. Otherwise it uses the animated in-window dialog.
        /// </summary>
        private void ShowRegistrationPeriodMessage()
        {
            try
            {
                if (!Settings.Default.UseNewRegistrationMessage)
                {
                    ShowRegistrationSoonExpireMessage();
                    return;
                }

                // A negative days-until-expiration value leads to the modal
                // RegistrationPeriodWindow route.
                if (License.DaysUntilExpiration < 0)
                {
                    var response = License.GetRnDParameter<int>(ResourceStrings.Lookup(185095));
                    // Without this RnD parameter, and when the guard allows skipping, no dialog is
                    // shown and the request counter is not incremented.
                    if (!response.HasValue && RegistrationPeriodGuard.CanSkipRegistration(true))
                    {
                        return;
                    }

                    var rpw = DialogHelper.ShowDialog<Activation.RegistrationPeriodWindow>(null);
                    // ShowDialog returns a nullable bool, so both false and null lead to
                    // CloseAtLicenseInvalid.
                    if (rpw != true)
                    {
                        RegistrationPeriodGuard.CloseAtLicenseInvalid();
                    }

                    // Counted whether or not the window was accepted.
                    ++ApplicationContext.NumOfLicenseRequest;
                    return;
                }

                // Positioned just before showing, so the animation targets match the current
                // ContentGrid size.
                PositionRegistrationDialog();
                IsRegistrationPeriodMessageOpen = true;
                RegistrationDialog.WindowState = Infragistics.Controls.Interactions.WindowState.Normal;
                LoadStoryboard.Storyboard.Begin();
            }
            catch (Exception ex)
            {
                // Any failure in the routes above is logged, and the user still sees the plain
                // expiry message.
                LogManager.Instance.LogError(ex);
                ShowRegistrationSoonExpireMessage();
            }
        }

        private void HideRegistrationPeriodMessage()
        {
            IsRegistrationPeriodMessageOpen = false;
            RegistrationDialog.WindowState = Infragistics.Controls.Interactions.WindowState.Hidden;
        }

        /// <summary>
        /// Escape closes the registration content only when CanShowRegistrationPeriodMessage is
        /// true and the dialog is Normal. A hidden or minimized dialog ignores the key.
        /// </summary>
        private void XamDialogWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (CanShowRegistrationPeriodMessage)
                {
                    // close XamDialogWindow only if it is normal
                    if (RegistrationDialog.WindowState == Infragistics.Controls.Interactions.WindowState.Normal)
                    {
                        RegistrationPeriodContent.CloseView();
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the centred size and position for the new ContentGrid size and keeps the
        /// existing From values. The unload animations only copy the load From values, so their To
        /// values stay as they were. LoadStoryboard is restarted on every size change.
        /// </summary>
        private void MainView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RegistrationPeriodContent.CalculateRegistrationDialogSize(ContentGrid.ActualWidth, ContentGrid.ActualHeight, out double width, out double height, true);
            GetStoryboardAnimations(LoadStoryboard, out var loadTop, out var loadLeft, out var loadHeight, out var loadWidth);

            loadLeft.From = loadLeft.From;
            loadLeft.To = (ContentGrid.ActualWidth - width) / 2;

            loadTop.From = loadTop.From;
            loadTop.To = (ContentGrid.ActualHeight - height) / 2;

            loadWidth.From = loadWidth.From;
            loadWidth.To = width;

            loadHeight.From = loadHeight.From;
            loadHeight.To = height;

            GetStoryboardAnimations(UnloadStoryboard, out var unloadTop, out var unloadLeft, out var unloadHeight, out var unloadWidth);

            unloadLeft.From = loadLeft.From;
            unloadTop.From = loadTop.From;

            unloadWidth.From = loadWidth.From;

            unloadHeight.From = loadHeight.From;

            LoadStoryboard.Storyboard.Begin();
        }
        #endregion // Show/Close Registration Period Message
        #region Dialog

        /// <summary>
        /// Static and independent of license state: it formats three fixed UI strings into one
        /// message.
        /// </summary>
        private static void ShowRegistrationSoonExpireMessage()
        {
            string message = string.Format(UiStrings.FmtContactCustomerSupport, UiStrings.MsgRegistrationWillSoonExpire, UiStrings.MsgPleaseContactSupportToRegister);
            new MessageService().ShowMessage(message);
        }
        #endregion // Dialog

        #endregion // Methods
        #endregion // LicenseRegistration

        /// <summary>
        /// Returns null for a null view, or after any failure, which is logged and shown to the
        /// user as an error. The pane gets tab_Closed and tab_OptionsMenuOpening as handlers. A
        /// grid view model whose model's View is a TimeSeriesView is also registered with the
        /// portfolio's open views.
        /// </summary>
        internal ContentPane OpenContentPane(UserControl view, string windowTitle)
        {
            if (view == null) return null;

            try
            {
                var pane = DockingHelper.CreateContentPane(DockManager,
                                                view,
                                                windowTitle,
                                                this.tab_Closed,
                                                this.tab_OptionsMenuOpening, false, int.MaxValue);

                ViewManager2.SubscribeDirtyTracking(view);

                var vm = ModelLocator.GetModel<GridViewModel>(view);

                if (vm != null && vm.Model.View is TimeSeriesView)
                    PortfolioViewModel.Instance.AddViewModelToOpenViews(vm);

                return pane;
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogError(ex);
                new MessageService().ShowError(string.Format(ResourceStrings.Lookup(185951), ex.Message));
            }

            return null;
        }

        /// <summary>
        /// Subscriptions are added after base initialization. ChangeTitle handles four events:
        /// portfolio busy, dirty and name changes, and market collection busy changes.
        /// </summary>
        protected sealed override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            CollectionHelper.EndOpenViews += CollectionHelper_EndOpenViews;
            CollectionHelper.OpenViewsProcessing += CollectionHelper_OpenViewsProcessing;

            PortfolioViewModel.Instance.IsPortfolioBusyChanged +=  ChangeTitle;
            PortfolioViewModel.Instance.IsDirtyChanged +=  ChangeTitle;
            PortfolioViewModel.Instance.NameChanged +=  ChangeTitle;

            MarketCollectionViewModel.Instance.IsBusyChanged +=  ChangeTitle;

            this.DockManager.ActivePaneChanged += dockManager_ActivePaneChanged;
        }

        #region ODataProvider_DataChanged
        /// <summary>
        /// Acts once per provider. When Data is a GridViewModel it loads the data and unsubscribes.
        /// Any other Data value leaves the handler attached for the next change.
        /// </summary>
        private void odp_DataChanged(object sender, EventArgs e)
        {
            GridViewModel gvm = ((ObjectDataProvider)sender).Data as GridViewModel;

            if (gvm != null)
            {
                gvm.LoadData();
                ((ObjectDataProvider)sender).DataChanged -= odp_DataChanged;
            }
        }
        #endregion // ODataProvider_DataChanged

        /// <summary>
        /// Logs, then saves application state and then startup settings, and only after both
        /// releases market services and then chart services.
        /// </summary>
        private void ReleaseResources()
        {
            Log.Write(ResourceStrings.Lookup(186024));
            SaveApplicationState();
            StartupSettingsSaver.SaveSettings();
            MarketServices.ReleaseResources();
            ChartServices.ReleaseResources();
        }

        #endregion // Methods
    }
}
