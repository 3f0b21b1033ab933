/*
 * Static helpers for the main window's dock manager: they find, filter, create, position, activate
 * and close content panes, and they ask before closing chart views or leaving unsaved IntelliScan
 * work. Two filter delegates decide which panes count as closable and which as active, and most
 * lookups and batch closes go through GetClosablePanes or GetActivePanes built on them. Batch
 * closes set PortfolioViewModel.Instance.SkipHandlingOpenViews while panes close and clear it in a
 * finally block. Created panes bind their docking and floating options to one SettingsViewModel
 * property, so a settings change reaches every pane.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Controls.Interactions;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using ModelView;
using ModelView.Features.TiledCharts;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Views;
using ModelView.Views.Helpers;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal static class DockingHelper
    {
        /// <summary>
        /// Re-entrancy guard for the public ShowView; activating a pane can lead back into
        /// ShowView, and the flag makes that nested call return at once.
        /// </summary>
        private static bool isShowingView;
        /// <summary>
        /// Backing field for CancelAction; ScheduleCancelOpenViews fills it with
        /// CollectionHelper.CancelOpenViews the first time it finds it null.
        /// </summary>
        private static Action cancelAction;

        public static readonly string OtherPageElementName = ResourceStrings.Lookup(197686);

        /// <summary>
        /// A pane is closable when it allows closing or its presenter is a chart, and its name is
        /// neither the start page nor OtherPageElementName. A chart pane with AllowClose false
        /// still passes, while the start page is excluded even though ShowStartPage sets AllowClose
        /// to true.
        /// </summary>
        private static readonly Func<ContentPane, bool> ClosablePaneFilter = pane =>
        {
            ViewKind kind = ViewPresenterRegistry.GetPresenterKind(pane.Content as UserControl);
            if (pane.AllowClose || ValueHelper.In<ViewKind>(kind, new ViewKind[] { ViewKind.Chart })) {
                return !ValueHelper.In<string>(pane.Name, new string[] { UiStrings.StartPageElementName, OtherPageElementName });
            }
            return false;
        };

        /// <summary>
        /// Rejects only panes that do not allow closing, have a grid presenter and are named
        /// something other than the start page or OtherPageElementName; every other pane, the start
        /// page included, passes.
        /// </summary>
        private static readonly Func<ContentPane, bool> NonStartPaneFilter = pane =>
        {
            ViewKind kind = ViewPresenterRegistry.GetPresenterKind(pane.Content as UserControl);
            if (!pane.AllowClose && kind == ViewKind.Grid) {
                return ValueHelper.In<string>(pane.Name, new string[] { UiStrings.StartPageElementName, OtherPageElementName });
            }
            return true;
        };

        public static void ShowView(IBarPageSelection view)
        {
            // A nested call made while a view is being shown is dropped, not queued.
            if (isShowingView) {
                return;
            }

            isShowingView = true;
            try {
                var dockManager = MainDockManager;
                if (dockManager != null) {
                    ShowView(dockManager, view);
                }
            } finally {
                // Cleared in finally so an exception while showing a view does not block later
                // calls.
                isShowingView = false;
            }
        }

        private static void ShowView(XamDockManager dockManager, IBarPageSelection view)
        {
            // Panes are searched in activation order, so the most recently activated match wins
            // when several qualify.
            IEnumerable<ContentPane> panes = GetClosablePanes(dockManager, PaneNavigationOrder.ActivationOrder);
            // First case: a pane whose own model is this exact view instance, compared by
            // reference; it is activated and the search ends.
            ContentPane viewPane = panes.FirstOrDefault(p => ReferenceEquals(ModelLocator.GetModel<IChartTab>((UserControl)p.Content), view));
            if (viewPane != null) {
                bool activated = viewPane.Activate();
                return;
            }

            // Second case: a pane hosting a container whose Views list holds the view, such as
            // tiled charts.
            ContentPane containerPane = panes.FirstOrDefault(p => {
                var container = ModelLocator.GetModel<IViewContainer>((UserControl)p.Content);
                return container != null && LinqHelper.IsAny<IChartTab>(container.Views, v => ReferenceEquals(v, view));
            });
            var tilesChartsContainer = (containerPane != null ? containerPane.Content : null) as TileChartsContainer;
            if (tilesChartsContainer != null) {
                // The cast assumes a view found inside a TileChartsContainer is a ChartViewModel2;
                // any other type throws InvalidCastException. When the container pane is not a
                // TileChartsContainer, nothing is shown or activated.
                tilesChartsContainer.ShowSelectedChart((ChartViewModel2)(object)view);
                bool activated = containerPane.Activate();
            }
        }

        public static bool CloseViewsByCategory(string categoryName)
        {
            var dockManager = MainDockManager;
            if (dockManager == null) {
                return false;
            }
            return CloseViewsByCategory(dockManager, categoryName);
        }

        public static bool CloseViewsByCategory(XamDockManager dockManager, string categoryName)
        {
            // Suppresses open-view handling while the panes close one by one; the finally block
            // clears the flag even if a close throws.
            PortfolioViewModel.Instance.SkipHandlingOpenViews = true;
            try {
                // ToList takes a snapshot, because each close removes its pane from the dock
                // manager that the filter is enumerating.
                foreach (var pane in GetClosablePanes(dockManager, PaneNavigationOrder.ActivationOrder).ToList()) {
                    // A pane with a GridViewModel is assumed to have a Symbol. A chart pane
                    // without a GridViewModel is skipped.
                    var gridModel = ModelLocator.GetModel<GridViewModel>(pane.Content as ContentControl);
                    if (gridModel != null && gridModel.Symbol.CategoryName == categoryName) {
                        bool closed = pane.ExecuteCommand(ContentPaneCommands.Close);
                    }
                }
                return false;
            } finally {
                PortfolioViewModel.Instance.SkipHandlingOpenViews = false;
            }
        }

        internal static void RefreshIntelliScanIndicators(IntelliScanViewModel viewModel)
        {
            if (viewModel == null) {
                return;
            }

            // Walks from the main window's grid to the IntelliScan control and its dock manager by
            // element name. Each cast result is used without a null check, so both named elements
            // must exist.
            var mainGrid = Application.Current.MainWindow.Content as Grid;
            var intelliScanControl = mainGrid.FindName(ResourceStrings.Lookup(183635)) as UserControl;
            var intelliScanDockManager = intelliScanControl.FindName(ResourceStrings.Lookup(183686)) as XamDockManager;
            // Picks the IntelliScan grid view whose DataContext is this exact view model; when
            // none matches, no rebuild is scheduled.
            var gridView = intelliScanDockManager.GetPanes(PaneNavigationOrder.ActivationOrder).ToList()
                .Select(p => p.Content)
                .OfType<IntelliScanGridView>()
                .FirstOrDefault(v => v.DataContext == viewModel);
            XamDataPresenter dataPresenter = gridView != null ? gridView.DataPresenter : null;
            if (dataPresenter != null) {
                // Flattens the items of every indicator into one list; for example two indicators
                // with 3 and 2 items give 5 fields for the rebuild.
                var indicatorItems = viewModel.Indicators.SelectMany(indicator => indicator.IndicatorItems).ToList();
                ViewFieldBuilder.ScheduleFieldRebuild(dataPresenter, indicatorItems, ViewKind.IntelliScan);
            }
        }

        public static void CloseViewsExcept(IBarPageSelection view, bool confirm)
        {
            var dockManager = MainDockManager;
            if (dockManager != null) {
                CloseViewsExcept(dockManager, view, confirm);
            }
        }

        public static void CloseViewsExcept(XamDockManager dockManager, IBarPageSelection view, bool confirm)
        {
            // Same pattern as CloseViewsByCategory: flag on, snapshot the closable panes, close,
            // flag off in finally.
            PortfolioViewModel.Instance.SkipHandlingOpenViews = true;
            try {
                foreach (var pane in GetClosablePanes(dockManager, PaneNavigationOrder.ActivationOrder).ToList()) {
                    ClosePaneOfView(pane, view, confirm);
                }
            } finally {
                PortfolioViewModel.Instance.SkipHandlingOpenViews = false;
            }
        }

        private static void ClosePaneOfView(ContentPane pane, IBarPageSelection view, bool confirm)
        {
            // A pane's content can expose a container of several views, a single chart tab, or
            // neither; the container case is checked first.
            var content = pane.Content as FrameworkElement;
            IViewContainer container = ModelLocator.GetModel<IViewContainer>(content);
            IChartTab chartTab = ModelLocator.GetModel<IChartTab>(content);
            if (container != null) {
                if (LinqHelper.IsAny<IChartTab>(container.Views, v => ReferenceEquals(v, view))) {
                    // With confirm set, the question lists every view of the container except its
                    // selected view, and the pane closes only on Yes. Without confirm it closes at
                    // once.
                    if (!confirm || ConfirmCloseViews(container, new IChartTab[] { container.SelectedView })) {
                        bool closed = pane.ExecuteCommand(ContentPaneCommands.Close);
                    }
                }
            } else if (chartTab != null && ReferenceEquals(chartTab, view)) {
                bool closed = pane.ExecuteCommand(ContentPaneCommands.Close);
            }
        }

        public static bool ConfirmCloseViews(IViewContainer container, IEnumerable<IChartTab> keptViews)
        {
            // Except is set based and lazy, so duplicate views collapse into one, and the sequence
            // is enumerated again for the empty check, the titles and the count.
            IEnumerable<IChartTab> closingViews = container.Views.Except(keptViews);
            // When every view is kept there is nothing to confirm, and the method returns true
            // without a dialog.
            if (LinqHelper.IsNone<IChartTab>(closingViews)) {
                return true;
            }

            string titles = string.Join(ResourceStrings.Lookup(74646), closingViews.Select(v => v.TabDisplayName));
            // The plural question is chosen only when more than one view will close; for example
            // with 3 closing views Count returns 3 and the first lookup is used.
            string question = closingViews.Count() > 1 ? ResourceStrings.Lookup(197115) : ResourceStrings.Lookup(196939);
            // The message alternates fixed text with the kept-count suffix, the closing-count
            // suffix, the joined titles and the question, in that order.
            string message = string.Concat(new string[] {
                ResourceStrings.Lookup(197321), GetViewCountSuffix(keptViews),
                ResourceStrings.Lookup(197338), GetViewCountSuffix(closingViews),
                ResourceStrings.Lookup(197453), titles,
                ResourceStrings.Lookup(197468), question
            });
            // The default button is No, so pressing Enter in the dialog keeps the views; only Yes
            // returns true.
            return MessageBox.Show(message, ResourceStrings.Lookup(197473), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        internal static void CloseAllOpenViews(XamDockManager dockManager)
        {
            // A null argument falls back to the main window's dock manager, which may itself be
            // null; CloseAllPanes checks for that.
            XamDockManager viewMngr = dockManager ?? MainDockManager;
            using (new WaitCursor()) {
                CloseAllPanes(viewMngr);
            }
        }

        private static void CloseAllPanes(XamDockManager dockManager)
        {
            // Pending open-view work is cancelled first, even when the window is not loaded or
            // there are no panes.
            CollectionHelper.CancelOpenViews();

            try {
                // Nothing is closed before the main window has loaded.
                if (!Application.Current.MainWindow.IsLoaded || dockManager == null) {
                    return;
                }

                List<ContentPane> panes = GetClosablePanes(dockManager, PaneNavigationOrder.ActivationOrder).ToList();
                if (panes.Count == 0) {
                    return;
                }

                // The flag is set only after at least one closable pane is known to exist.
                PortfolioViewModel.Instance.SkipHandlingOpenViews = true;
                try {
                    CorrelationServices.Instance.CancelCorrelation();

                    // Closes from the end of the list down to index 1 while open-view handling is
                    // suppressed. For example with 4 panes, indexes 3, 2 and 1 close silently.
                    for (int i = panes.Count - 1; i >= 1; i--) {
                        bool closed = panes[i].ExecuteCommand(ContentPaneCommands.Close);
                    }
                    // The flag is cleared before the last close, so open-view handling runs once,
                    // for the pane at index 0, the first in activation order.
                    PortfolioViewModel.Instance.SkipHandlingOpenViews = false;
                    bool firstClosed = panes[0].ExecuteCommand(ContentPaneCommands.Close);
                } finally {
                    // Clears the flag again if an earlier close threw.
                    PortfolioViewModel.Instance.SkipHandlingOpenViews = false;
                }
            } catch (Exception ex) {
                // Failures are logged instead of reaching the caller.
                ErrorLogger.LogError(ex, ResourceStrings.Lookup(197500));
            }
        }

        /// <summary>
        /// Settable from outside, so callers can replace the action that ScheduleCancelOpenViews
        /// dispatches.
        /// </summary>
        public static Action CancelAction { get => cancelAction; set => cancelAction = value; }

        internal static void ScheduleCancelOpenViews()
        {
            if (CancelAction == null) {
                // Fills in a default action on first use; a value set earlier by a caller is kept.
                CancelAction = CollectionHelper.CancelOpenViews;
            }
            // Queued on the UI dispatcher at Send, its highest priority, rather than run inline on
            // the calling thread.
            DispatcherHelper.BeginInvokeOnUi(CancelAction, DispatcherPriority.Send);
        }

        internal static void CloseIntelliScanPane()
        {
            var mainGrid = Application.Current.MainWindow.Content as Grid;
            if (mainGrid != null) {
                var intelliScanPane = mainGrid.FindName(ResourceStrings.Lookup(197567)) as ContentPane;
                if (intelliScanPane != null) {
                    Trace.WriteLine(ResourceStrings.Lookup(197590));
                    // Any pending add-to-IntelliScan operation is cancelled before the pane
                    // closes.
                    IntelliScanCollectionViewModel.Instance.CancelAddToIntelliScan();
                    bool closed = intelliScanPane.ExecuteCommand(ContentPaneCommands.Close);
                    bool hasIntelliScans = LinqHelper.IsAny<IntelliScanViewModel>((IEnumerable<IntelliScanViewModel>)IntelliScanCollectionViewModel.Instance.IntelliScans);
                    // After the close the pane stays visible only while at least one IntelliScan
                    // remains; with none left it is collapsed.
                    intelliScanPane.Visibility = hasIntelliScans ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        internal static ContentPane CreateContentPane(XamDockManager dockManager, UserControl userControl, string elementName, EventHandler<PaneClosedEventArgs> paneClosedHandler, EventHandler<PaneOptionsMenuOpeningEventArgs> optionsMenuOpeningHandler, bool activatePane, int position = int.MaxValue)
        {
            // Both bindings read the same settings property, one raw and one converted to a
            // Visibility.
            var binding            = CreateSettingsBinding();
            var visibilityBinding  = CreateVisibilityBinding();
            var pane               = dockManager.AddDocument(null, userControl);
            // Repositions the new pane inside its tab group right after AddDocument. The default
            // int.MaxValue places it last.
            MovePane(pane, position);

            // Ctrl+W runs the pane's Close command.
            var closeBinding = new KeyBinding(ContentPaneCommands.Close, Key.W, ModifierKeys.Control);
            pane.InputBindings.Add(closeBinding);
            // RemovePane takes the pane out of the dock manager when it closes, instead of only
            // hiding it.
            pane.CloseAction = PaneCloseAction.RemovePane;
            if (paneClosedHandler != null) {
                pane.Closed += paneClosedHandler;
            }

            pane.IsPinned = true;
            if (optionsMenuOpeningHandler != null) {
                pane.OptionsMenuOpening += optionsMenuOpeningHandler;
            }

            // The element name serves as the pane's name and its header; name-based lookups such
            // as FindPaneByTitle and HasPaneNamed match on this value.
            pane.Name = elementName;
            pane.Header = elementName;
            pane.Template = ResourceLookup.GetPanelTemplate();

            // AllowFloatingOnly and AllowDocking share one binding, so a single settings value
            // switches both.
            var allowFloatingOnlyBinding = BindingOperations.SetBinding(pane, ContentPane.AllowFloatingOnlyProperty, binding);
            var allowDockingBinding = BindingOperations.SetBinding(pane, ContentPane.AllowDockingProperty, binding);
            var windowPositionBinding = BindingOperations.SetBinding(pane, ContentPane.WindowPositionMenuVisibilityProperty, visibilityBinding);

            if (activatePane) {
                bool activated = pane.Activate();
            }

            // Grid views are set up only after the pane is in the dock manager and has been
            // activated, if that was requested.
            if (userControl is ModelView.Views.GridView gridView) {
                gridView.SetupView();
            }

            return pane;
        }

        private static void MovePane(ContentPane pane, int position)
        {
            // Requires the pane's parent to be a TabGroupPane, which holds for panes just added by
            // AddDocument.
            var tabGroup = pane.Parent as TabGroupPane;
            // lastIndex is taken before removal, so it counts the pane itself. For example with 4
            // items lastIndex is 3; after removal 3 items remain, position 5 appends, and position
            // 3 inserts at index 3, which is also the end.
            int lastIndex = tabGroup.Items.Count - 1;
            tabGroup.Items.Remove(pane);
            // Zero or a negative position puts the pane first.
            if (position <= 0) {
                tabGroup.Items.Insert(0, pane);
                return;
            }
            if (position > lastIndex) {
                tabGroup.Items.Add(pane);
                return;
            }
            tabGroup.Items.Insert(position, pane);
        }

        internal static void ShowStartPage(bool activate)
        {
            // The lookup uses GetActivePanes, whose filter lets the start page through, so an
            // existing start page is reused and not duplicated.
            ContentPane pane = FindPaneByTitle(UiStrings.StartPageElementName);
            if (pane == null) {
                var startPage = new StartPageViewNew3();
                pane = (Application.Current.MainWindow as MainView).DockManager.AddDocument(null, startPage);
                var tabGroup = pane.Parent as TabGroupPane;
                // The start page is always moved to the first tab.
                tabGroup.Items.Remove(pane);
                tabGroup.Items.Insert(0, pane);
                pane.Image = ResourceLookup.GetLogoImage();
                pane.OptionsMenuOpening += OnPaneOptionsMenuOpening;
                // The closure keeps this start page instance so it is cleaned up when its pane
                // closes.
                pane.Closed += (sender, e) => startPage.CleanUp();
                pane.Name = UiStrings.StartPageElementName;
                pane.AllowClose = true;
                pane.CloseAction = PaneCloseAction.RemovePane;
                pane.AllowInDocumentHost = true;
                pane.Template = ResourceLookup.GetPanelTemplate();
                var binding = CreateSettingsBinding();
                var visibilityBinding = CreateVisibilityBinding();
                var allowDockingBinding = BindingOperations.SetBinding(pane, ContentPane.AllowDockingProperty, binding);
                // Pinning is turned off for the start page, unlike panes made by
                // CreateContentPane, which are pinned.
                pane.AllowPinning = false;
                var allowFloatingOnlyBinding = BindingOperations.SetBinding(pane, ContentPane.AllowFloatingOnlyProperty, binding);
                var windowPositionBinding = BindingOperations.SetBinding(pane, ContentPane.WindowPositionMenuVisibilityProperty, visibilityBinding);
                pane.TabHeader = UiStrings.StartPageTabHeader;
            }

            if (activate) {
                bool activated = pane.Activate();
            }
        }

        public static ContentPane AddDocumentPane(XamDockManager dockManager, object content, int index = -1)
        {
            // Requires the dock manager's content to be a DocumentContentHost; the first split
            // pane and the first tab group inside it are reused or created as needed.
            var documentHost = dockManager.Content as DocumentContentHost;
            SplitPane splitPane = documentHost.Panes.OfType<SplitPane>().FirstOrDefault();
            if (splitPane == null) {
                splitPane = new SplitPane();
                documentHost.Panes.Add(splitPane);
            }

            TabGroupPane tabGroup = splitPane.Panes.OfType<TabGroupPane>().FirstOrDefault();
            if (tabGroup == null) {
                tabGroup = new TabGroupPane();
                splitPane.Panes.Add(tabGroup);
            }

            var pane = new ContentPane { Content = content };
            // An index outside 0 to Count-1, including the default -1, appends the pane at the
            // end.
            if (0 <= index && index < tabGroup.Items.Count) {
                tabGroup.Items.Insert(index, pane);
            } else {
                tabGroup.Items.Add(pane);
            }
            return pane;
        }

        private static void OnPaneOptionsMenuOpening(object sender, PaneOptionsMenuOpeningEventArgs e) => CleanupMenuSeparators(e.Items);

        internal static IEnumerable<ContentPane> GetClosablePanes(XamDockManager dockManager, PaneNavigationOrder order = PaneNavigationOrder.ActivationOrder)
        {
            if (dockManager == null) {
                // Returns null rather than an empty sequence when there is no dock manager, so
                // callers must handle null.
                return null;
            }
            // Where is lazy, so the filter runs each time the result is enumerated and sees the
            // panes present at that moment.
            return dockManager.GetPanes(order).Where(ClosablePaneFilter);
        }

        internal static IEnumerable<ContentPane> GetActivePanes(XamDockManager dockManager, PaneNavigationOrder order = PaneNavigationOrder.ActivationOrder)
        {
            if (dockManager == null) {
                return null;
            }
            return dockManager.GetPanes(order).Where(NonStartPaneFilter);
        }

        internal static void HandleDropCommandLine(DragEventArgs e)
        {
            if (e.Data is DataObject dataObject) {
                if (dataObject.ContainsFileDropList()) {
                    // Only the first path of a file drop is passed to command-line processing;
                    // other dropped files are ignored.
                    bool processed = ApplicationContext.ProcessCommandLine(new string[] { dataObject.GetFileDropList()[0] });
                }
            }
        }

        internal static bool HasOpenDialogs()
        {
            bool hasOpenWindows = false;
            // The check runs through the UI dispatcher at Send priority, and the result is the
            // flag that the callback sets.
            DispatcherHelper.InvokeOnUi(() => {
                if (Application.Current.MainWindow == null) {
                    return;
                }
                var mainGrid = Application.Current.MainWindow.Content as Grid;
                if (mainGrid != null) {
                    var dialogs = mainGrid.Children.OfType<XamDialogWindow>();
                    var windows = mainGrid.Children.OfType<Window>();
                    // Any hosted Window counts as open, but a dialog counts only while its
                    // WindowState is Normal.
                    hasOpenWindows = windows.Any() || dialogs.Any(dialog => dialog.WindowState == Infragistics.Controls.Interactions.WindowState.Normal);
                }
            }, DispatcherPriority.Send);

            return hasOpenWindows;
        }

        internal static bool HasNoClosablePanes(XamDockManager dockManager = null)
        {
            var docManager = dockManager ?? MainDockManager;
            if (docManager == null) {
                return false;
            }
            // True only when the filter finds no closable pane; false when there is no dock
            // manager.
            return !GetClosablePanes(docManager, PaneNavigationOrder.ActivationOrder).Any();
        }

        internal static bool HasPaneNamed(string name)
        {
            return LinqHelper.IsAny<ContentPane>(GetActivePanes(MainDockManager, PaneNavigationOrder.ActivationOrder), p => p.Name == name);
        }

        internal static ContentPane FindPaneByTitle(string name)
        {
            return GetActivePanes(MainDockManager, PaneNavigationOrder.ActivationOrder).FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Gets the DockManager of the current MainView.
        /// </summary>
        public static XamDockManager MainDockManager
        {
            get {
                // Null when the main window is not a MainView, for example before it is created.
                var mainView = Application.Current.MainWindow as MainView;
                return mainView?.DockManager;
            }
        }

        internal static bool HasNoActivePanes(XamDockManager dockManager = null)
        {
            var docManager = dockManager ?? MainDockManager;
            if (docManager == null) {
                return false;
            }
            // The start page counts as active, so this is false while the start page is open.
            return !GetActivePanes(docManager, PaneNavigationOrder.ActivationOrder).Any();
        }

        internal static void CleanupMenuSeparators(System.Collections.IList items)
        {
            // Removes menu items whose header matches one of three looked-up strings. Non-string
            // headers give null and are kept.
            foreach (MenuItem menuItem in items.OfType<MenuItem>().ToList()) {
                if (ValueHelper.In<string>(menuItem.Header as string, new string[] { ResourceStrings.Lookup(197627), ResourceStrings.Lookup(197636), ResourceStrings.Lookup(197655) })) {
                    items.Remove(menuItem);
                }
            }

            int previousIndex = -1;
            // Separators are handled in their original order. One is removed when it sits at index
            // 0, directly after the previously handled separator's position, or last in the list.
            // For example [Sep, A, Sep] first loses index 0 and becomes [A, Sep], then the
            // trailing separator goes.
            foreach (Separator separator in items.OfType<Separator>().ToList()) {
                int index = items.IndexOf(separator);
                if (previousIndex == index - 1 || index == items.Count - 1) {
                    items.Remove(separator);
                } else {
                    // A separator that stays is replaced by a new Separator instance at the same
                    // position.
                    items[index] = new Separator();
                }
                previousIndex = index;
            }
        }

        internal static bool ConfirmSaveIntelliScan()
        {
            bool canContinue = true;
            // No prompt is shown when the collection has no unsaved changes.
            if (IntelliScanCollectionViewModel.Instance.IsDirty) {
                MessageBoxResult result = MessageBox.Show(string.Format(UiStrings.SaveIntelliScanPrompt, IntelliScanCollectionViewModel.Instance.Name), IntelliScanCollectionViewModel.Instance.Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.Cancel) {
                    canContinue = false;
                } else if (result == MessageBoxResult.Yes) {
                    IntelliScanCollectionViewModel.Instance.Save();
                    // After Yes, the caller may continue only if the save actually cleared the
                    // dirty state; No continues without saving and Cancel stops.
                    canContinue = !IntelliScanCollectionViewModel.Instance.IsDirty;
                }
            }
            return canContinue;
        }

        internal static void ResetFloatingPanes(XamDockManager dockManager = null)
        {
            // Floating panes are left alone when several monitors are in use.
            if (ApplicationContext.Instance.MultipleMonitors) {
                return;
            }

            XamDockManager docManager = dockManager ?? MainDockManager;
            if (docManager == null) {
                return;
            }

            try {
                foreach (var pane in GetActivePanes(docManager, PaneNavigationOrder.ActivationOrder)) {
                    // Each floating or floating-only pane is first made dockable and then turned
                    // into a document tab, moving it back into the document area.
                    if (ValueHelper.In<PaneLocation>(pane.PaneLocation, new PaneLocation[] { PaneLocation.Floating, PaneLocation.FloatingOnly })) {
                        bool dockable = pane.ExecuteCommand(ContentPaneCommands.ChangeToDockable);
                        bool document = pane.ExecuteCommand(ContentPaneCommands.ChangeToDocument);
                    }
                }
            } catch {
            }
        }

        private static Binding CreateSettingsBinding()
        {
            // One-way binding to a property of the shared SettingsViewModel instance; the property
            // path comes from a resource lookup.
            var binding = new Binding(ResourceStrings.Lookup(16142));
            binding.Mode = BindingMode.OneWay;
            binding.Source = SettingsViewModel.Instance;
            return binding;
        }

        private static Binding CreateVisibilityBinding()
        {
            var binding = CreateSettingsBinding();
            // Same source and path with BooleanToVisibilityConverter, so true gives Visible and
            // false gives Collapsed.
            binding.Converter = new BooleanToVisibilityConverter();
            return binding;
        }

        internal static IEnumerable<IExportableGrid> GetExportableGrids()
        {
            var dockManager = MainDockManager;
            if (dockManager == null) {
                // With no main dock manager the sequence is empty, not null.
                yield break;
            }

            // All panes are considered, not just the filtered ones, and ToList takes a snapshot
            // before any grid is yielded to the caller.
            foreach (object content in dockManager.GetPanes(PaneNavigationOrder.ActivationOrder).Select(p => p.Content).ToList()) {
                if (content is IExportableGrid grid) {
                    yield return grid;
                }
            }
        }

        public static void SelectTabForPane(ContentPane pane)
        {
            // A null pane or one outside any tab group does nothing.
            TabGroupPane paneTabGroup = pane == null ? null : DependencyObjectHelper.FindParent<TabGroupPane>(pane);
            if (paneTabGroup != null) {
                // The tab item is matched by its DataContext being the pane itself, searched among
                // every visual descendant of the tab group.
                var paneTabItem = GetVisualChildren<PaneTabItem>(paneTabGroup).FirstOrDefault(item => item.DataContext == pane);
                if (paneTabItem == null) {
                    return;
                }
                paneTabItem.Focus();
            }
        }

        private static IEnumerable<T> GetVisualChildren<T>(DependencyObject current) where T : DependencyObject
        {
            // Children are collected before yielding, so the traversal is depth first in
            // pre-order: each match comes before the matches below it.
            var children = new List<DependencyObject>();
            int count = VisualTreeHelper.GetChildrenCount(current);
            for (int i = 0; i < count; i++) {
                children.Add(VisualTreeHelper.GetChild(current, i));
            }
            foreach (var child in children) {
                if (child is T element) {
                    yield return element;
                }
                foreach (var tChild in GetVisualChildren<T>(child)) {
                    yield return tChild;
                }
            }
        }

        internal static string GetViewCountSuffix(IEnumerable<IChartTab> views)
        {
            // Zero or one view gives an empty suffix; two or more give the looked-up suffix. For
            // example 2 kept views add the suffix to the message.
            if (views.Count() <= 1) {
                return "";
            }
            return ResourceStrings.Lookup(112391);
        }
    }
}
