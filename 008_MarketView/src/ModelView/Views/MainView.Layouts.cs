/*
 * Code-behind for the main window that routes chart, grid, rollover and clear-layout commands to
 * the portfolio view model singleton. It saves and restores the dock manager layout, toggles the
 * three fixed side panes, and maps IntelliScan tab clicks to their docked grid panes. It also
 * guards closing of the top-edge dock and opens and closes the announcement, upgrade, activation
 * and license popups. The handlers share the closingInProgress, isSizeChanging and
 * isStoryboardRunning flags.
 */
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using MarketView;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window, ISupportLayouts
    {
        /// <summary>
        /// Passes the routed CanExecute arguments straight through, so whether the command is
        /// enabled is decided by the portfolio view model.
        /// </summary>
        private void CanExecuteOpenAllChartsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            PortfolioViewModel.Instance.CanExecuteOpenAllChartsCommand(sender, e);
        }

        /// <summary>
        /// The handler is async void because it is an event handler; the await lets the view
        /// model's task finish without blocking the UI thread.
        /// </summary>
        private async void OpenAllChartsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await PortfolioViewModel.Instance.OpenAllChartsCommand_Executed(sender, e);
        }

        private void CanExecuteOpenAllGridsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            PortfolioViewModel.Instance.CanExecuteOpenAllGridsCommand(sender, e);
        }

        private void OpenAllGridsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PortfolioViewModel.Instance.OpenAllGridsCommand_Executed(sender, e);
        }

        #region ISupportLayouts Members

        /// <summary>
        /// Only the Application layout kind turns on SaveInLayout for the left, center and right
        /// panes, so other layout kinds are saved without those three fixed panes.
        /// </summary>
        public string GetLayout(ViewLayoutKind layoutKind)
        {
            LeftContentPane.SaveInLayout = layoutKind == ViewLayoutKind.Application;
            CenterContentPane.SaveInLayout = layoutKind == ViewLayoutKind.Application;
            RightContentPane.SaveInLayout = layoutKind == ViewLayoutKind.Application;

            string strLayout;
            // A failed save is logged and turned into an empty string, so callers never see the
            // exception and must treat "" as "no layout".
            try
            {
                strLayout = DockManager.SaveLayout();
            } catch (Exception ex)
            {
                strLayout = "";
                Logger.TraceError(ex, Strings.FailedToSaveLayout);
            }

            // The flags are reset after the try/catch, so they are cleared whether or not the save
            // succeeded and later saves start out excluding the fixed panes.
            LeftContentPane.SaveInLayout = false;
            CenterContentPane.SaveInLayout = false;
            RightContentPane.SaveInLayout = false;

            return strLayout;
        }

        public void ApplyLayout(string layout)
        {
            // The startup flag is used once: the first apply shows the IntelliScan pane and clears
            // the flag. Later applies collapse the pane only when no scan is active and otherwise
            // leave it as it is.
            if (IntelliScanCollectionViewModel.Instance.StartupIntelliscanOpening)
            {
                RightContentPane.Visibility = Visibility.Visible;
                IntelliScanCollectionViewModel.Instance.StartupIntelliscanOpening = false;
            }
            else if (IntelliScanCollectionViewModel.Instance.ActiveIntelliScan == null)
            {
                RightContentPane.Visibility = Visibility.Collapsed;
            }

            try
            {
                // Collects a line for each closable pane whose name or serialization id is missing
                // from the layout text.
                string files = "";

                // notice that we look at the layout that is going to be applied NOT the current layout.  this is because if 'files' isn't found here, then it will be 
                // missing from the new layout. 
                foreach (var cp in DockingHelper.GetClosablePanes(DockManager, PaneNavigationOrder.ActivationOrder))
                {
                    // These are plain substring checks, so a name that appears anywhere in the
                    // text, even inside a longer name, counts as found.
                    bool contains = layout.Contains(cp.Name);
                    bool ancText = layout.Contains(cp.SerializationId);
                    if (!contains)
                    {
                        files = files + "\n" + cp.Name + " not found in layout";
                    }
                    if (!ancText)
                    {
                        files = files + "\n" + cp.SerializationId + " not found in layout";
                    }
                    // The loop throws at the first pane with a missing entry, so the message lists
                    // only that pane's gaps. LoadLayout runs only when every pane was found;
                    // otherwise the error is logged and the current layout stays as it is.
                    if (files != "")
                        throw new Exception(files);
                }
                if (files == "")
                    DockManager.LoadLayout(layout);
                else
                    throw new Exception(files);
            }
            catch (Exception e)
            {
                ErrorLogger.Log(e);
            }
        }

        #endregion

        /// <summary>
        /// Exposes the license check as a static property for bindings.
        /// </summary>
        public static bool MobileFeaturesEnabled => ApplicationContext.IsMobileFeatureLicensed;


        /// <summary>
        /// Returning early leaves CanExecute at its default of false until the view tree exists.
        /// </summary>
        private void CanExecuteRolloverAllPortfolioMarketCommand(object sender, CanExecuteRoutedEventArgs e) 
        {
            if (ViewTree == null)
                return;
            // The command is enabled when either the portfolio symbols or the symbols of the open
            // chart tabs include a current symbol. The non-short-circuit | evaluates both checks
            // every time.
            var portfolioHasCurrent = LinqHelper.IsAny(MarketSymbolExtensions.SelectCurrentSymbols(PortfolioViewModel.Instance.Symbols));
            var openViewsHaveCurrent = LinqHelper.IsAny(MarketSymbolExtensions.SelectCurrentSymbols(PortfolioViewModel.Instance.OpenViews.Select<IChartTab, ViewSymbol>(v => v.Symbol)));
            e.CanExecute = portfolioHasCurrent | openViewsHaveCurrent;
        }

        private async void RolloverAllPortfolioMarketCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            await PortfolioViewModel.Instance.RolloverAllPortfolioMarketCommand_Executed(sender, e);
        }

        private void ClearLayoutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PortfolioViewModel.Instance.ClearLayout();
        }

        private void HandleActivePaneChanged(object sender, RoutedPropertyChangedEventArgs<ContentPane> e)
        {
            // Tells the application services which pane became active, so the active view model
            // follows the docked pane that has focus.
            applicationServices.UpdateActiveViewModel(e.NewValue);
        }

        private void newIntelliscan_Click(object sender, RoutedEventArgs e)
        {
            applicationServices.ShowIntelliscanPanel();
        }

        private void btnToggleIntelliScan_Click(object sender, RoutedEventArgs e)
        {
            var pane = RightContentPane;
            // The toggle reads IsVisible, the rendered state, rather than Visibility. A pane whose
            // Visibility is Visible but which is not shown is set to Visible again, so nothing
            // changes.
            pane.Visibility = RightContentPane.IsVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnToggleMarkets_Click(object sender, RoutedEventArgs e)
        {
            var pane = LeftContentPane;
            pane.Visibility = LeftContentPane.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            // The enclosing split pane copies the content pane's visibility, so collapsing the
            // markets pane also removes its split area.
            LeftSplitPane.Visibility = LeftContentPane.Visibility;
        }

        private void btnToggleIndicators_Click(object sender, RoutedEventArgs e)
        {
            var pane = CenterContentPane;
            pane.Visibility = CenterContentPane.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            // The right split pane follows the center pane in the same way.
            RightSplitPane.Visibility = CenterContentPane.Visibility;
        }

        private void topEdgeDock_Closing(object sender, PaneClosingEventArgs e)
        {
            // This guard stops the handler from running again while it is closing the nested panes
            // below.
            if (closingInProgress)
                return;

            var pane = e.OriginalSource as ContentPane;
            if (pane?.Content is IntelliScanGridView)
            {
                // While more than one IntelliScan exists, closing a single IntelliScan grid pane
                // goes ahead without saving and clearing the collection.
                if (IntelliScanCollectionViewModel.Instance.IntelliScans.Count > 1)
                {
                    return;
                }
            }

            closingInProgress = true;
            try
            {
                // When SaveAndClear returns false, the close is cancelled. When it returns true,
                // every pane inside floating content is closed under a wait cursor.
                if (IntelliScanCollectionViewModel.Instance.SaveAndClear())
                {
                    using (new WaitCursor())
                    {
                        if (pane?.Content is FloatingPaneContent paneContent)
                        {
                            // ToList takes a snapshot first, because closing panes changes the
                            // pane collection being enumerated.
                            foreach (var contentPane in paneContent.DockManager.GetPanes(PaneNavigationOrder.ActivationOrder).ToList())
                            {
                                bool has_closed = contentPane.ExecuteCommand(ContentPaneCommands.Close);
                            }

                        }
                    }
                    // Command states are requeried after a 500 ms delay, so buttons update once
                    // the closed panes are gone.
                    Dispatcher.BeginInvokeOnceWithDelay(() => CommandManager.InvalidateRequerySuggested(), TimeSpan.FromMilliseconds(500));
                    return;
                }
                e.Cancel = true;
            } finally
            {
                // The finally block clears the guard even if saving or closing throws.
                closingInProgress = false;
            }
        }

        private void appMainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The placement is restored every time the window becomes visible, not only the first
            // time.
            if (e.NewValue is bool isVisible && isVisible)
            {
                RestoreWindowPlacement();
            }
        }

        private void dockManager_FilesMenuOpening(object sender, Infragistics.Windows.DockManager.Events.FilesMenuOpeningEventArgs e)
        {
            // Moves the menu item whose command parameter is "SaveLayout" to the top and puts a
            // separator under it. When there is no such item, the menu is left unchanged.
            var item = e.MenuItems.OfType<MenuItem>().FirstOrDefault(m => (string)m.CommandParameter == "SaveLayout");
            if (item != null)
            {
                e.MenuItems.Remove(item);
                e.MenuItems.Insert(0, item);
                e.MenuItems.Insert(1, new Separator());
            }
        }


        private void OpenColorFinder(object sender, MouseButtonEventArgs e)
        {
            string files = "";
            if (e.OriginalSource is FrameworkElement element)
            {
                // Lists the string resource keys of the clicked element after the NoInfo text. The
                // join puts "\n*" only between keys, so the first key has no bullet. Marking the
                // event handled stops the click from bubbling further.
                files = files + Strings.NoInfo + string.Join("\n*", element.Resources.Keys.OfType<string>());
            }
            MessageBox.Show(files);
            e.Handled = true;
        }

        private void HandleLearningCenterClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first tutorial link is opened. The using block disposes the process
                // handle returned by Process.Start, and any failure is logged instead of being
                // thrown.
                var firstLink = StartPageViewModel.Instance.TutorialLinks.FirstOrDefault();
                if (firstLink != null)
                {
                    using (Process.Start(firstLink.Uri.ToString()))
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex, "Something went wrong when trying to view learning center");
            }
        }

        private void HandleIntelliscanTabClick(object sender, MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var scanViewModel = element?.DataContext as IntelliScanViewModel;
            if (scanViewModel != null)
            {
                // Matches the pane whose IntelliScan grid shows this exact view model instance; a
                // tab with no pane is ignored and does not change the active scan.
                var pane = DockingHelper.GetActivePanes(Tabs.DockManager, PaneNavigationOrder.ActivationOrder)
                    .FirstOrDefault(p => p.Content is IntelliScanGridView view && ReferenceEquals(view.DataContext, scanViewModel));
                if (pane == null)
                    return;

                // The pane is activated before the scan is made active, so the docked grid and the
                // active scan end up pointing to the same instance.
                pane.Activate();
                IntelliScanCollectionViewModel.Instance.ActiveIntelliScan = scanViewModel;
            }
        }
        private void HandleIntelliscanTabClose(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var scanViewModel = element?.DataContext as IntelliScanViewModel;
            if (scanViewModel != null)
            {
                // Uses the same reference match as the tab click. Closing through the pane command
                // means the close goes through the dock's normal closing handlers.
                var pane = DockingHelper.GetActivePanes(Tabs.DockManager, PaneNavigationOrder.ActivationOrder)
                    .FirstOrDefault(p => p.Content is IntelliScanGridView view && ReferenceEquals(view.DataContext, scanViewModel));
                if (pane != null)
                {
                    pane.ExecuteCommand(ContentPaneCommands.Close);
                }
            }
        }


        internal void RefreshIntelliScanPanel()
        {
            // Searches the window's descendants for the first floating pane content; if there is
            // none, the refresh is skipped.
            var paneContent = DependencyObjectHelper.FindFirstChild<FloatingPaneContent>(this, null);
            if (paneContent == null)
                return;
            paneContent.UpdateDockPanelLayout();
        }

        private void HandleAnnouncementPopupClosed(object sender, EventArgs e)
        {
            // The announcements button is disabled while its popup is open and enabled again here
            // when the popup closes.
            activateButton.IsEnabled = true;
        }

        private void HandleAnnouncementsClick(object sender, RoutedEventArgs e)
        {
            announcementsPopup.IsOpen = true;
            activateButton.IsEnabled = false;
        }

        private void HandleUpgradeClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless an update is available. Clearing isSizeChanging afterwards
            // means CloseUpgradePopup will be allowed to close the popup later.
            if (UpdateNotice.Instance.IsAvailable) 
            {
                ShowUpgradePopup();
                isSizeChanging = false;
            }
        } 

        internal void ShowUpgradePopup()
        {
            // The popup opens only when the window is active, not minimized, and no
            // registration-period message is showing. Any exception is logged.
            if (IsActive)
            {
                if (WindowState != WindowState.Minimized)
                {
                    try
                    {
                        if (IsRegistrationPeriodMessageOpen)
                            return;

                        upgradePopup.IsOpen = true;
                        upgradeButton.IsEnabled = false;
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceError(ex, Strings.YourLicense_Review);
                    }
                }
            }
        }

        internal void ShowActivationPopup()
        {
            // The activation popup is skipped while the window is minimized, but unlike the
            // upgrade popup it does not require the window to be active.
            if (WindowState != WindowState.Minimized)
            {
                ActivationPopup.IsOpen = true;
            }
        }

        internal void ShowNotificationPopup()
        {
            if (WindowState != WindowState.Minimized)
            {
                licensePopup.IsOpen = true;
            }
        }

        private void CloseUpgradePopup()
        {
            // The popup is not closed while isSizeChanging is set. isStoryboardRunning is set
            // before IsOpen is cleared.
            if (!isSizeChanging)
            {
                isStoryboardRunning = true;
                upgradePopup.IsOpen = false;
            }
        }

        private void HandleUpgradePopupClosed(object sender, EventArgs e)
        {
            // Each time the upgrade popup closes, the startup check result is applied.
            ApplyStartupCheckResult();
        }
    }
}
