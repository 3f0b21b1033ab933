/*
 * Hosts IntelliScan tabs inside a dock manager and handles the commands and docking events around
 * them. Both add paths build a view with ViewFactory and wrap it in an IntelliScanViewModel. They
 * register it in the shared IntelliScanCollectionViewModel.Instance.IntelliScans list and create a
 * content pane whose close, options-menu, load and visibility events come back to this class.
 * Closing a pane reverses that registration, clears the active scan if it was the one closed,
 * disposes the view and renumbers the remaining tabs. That singleton's IntelliScans,
 * ActiveIntelliScan and IsDirty are the state every handler here reads or writes. Many load and
 * visibility events call UpdateDockPanelLayout, which re-applies fixed margins and visibilities to
 * named template parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using DataModel;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using ModelView;
using ModelView.Commands;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf;
using Utility.Wpf.Helpers;
using ViewSymbol = ModelView.Models.ViewSymbol;

namespace MarketView
{
    /// <summary>
    /// Interaction logic for IntelliScanView.xaml
    /// </summary>
    internal sealed partial class FloatingPaneContent
    {
        private readonly ApplicationServices _applicationServices = ApplicationServices.Instance;

        /// <summary>
        /// Commands appended, in this order, to every pane's options menu by
        /// IntelliScanPane_OptionsMenuOpening; each menu item's header comes from
        /// GetMenuItemHeaderByCommand.
        /// </summary>
        private readonly ViewCommand[] _itemsToAddToContextMenu =
            {ViewCommands.RenameIntelliScan, ViewCommands.AddToPortfolio};

        public FloatingPaneContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispatches on the parameter's type. A ready IntelliScanViewModel2 request first shows
        /// the IntelliScan panel and is then added as is. Any other parameter goes through `as
        /// IEnumerable&lt;ViewSymbol&gt;`, so an unrelated or missing parameter becomes null and
        /// yields an empty scan.
        /// </summary>
        private void AddNewIntelliScan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is IntelliScanViewModel2 request)
            {
                _applicationServices.ShowIntelliscanPanel();
                AddIntelliScanView(request);
            }
            else
            {
                AddIntelliScansFromSymbols(e.Parameter as IEnumerable<ViewSymbol>);
            }
        }

        /// <summary>
        /// Does nothing when the feature is off; otherwise picks the first free "Untitled" name and
        /// builds a new scan from the standard template.
        /// </summary>
        internal void AddIntelliScansFromSymbols(IEnumerable<ViewSymbol> symbols)
        {
            if (!IntelliScanViewModel2.IsFeatureEnabled)
            {
                return;
            }

            Log.Diagnostics("Adding intelliscan");
            var trimmedTitle = GetUntitledName();
            AddIntelliScanTab(symbols, trimmedTitle);
            Log.Diagnostics("Intelliscan added");
        }

        /// <summary>
        /// Counts up from 1 until no existing scan has exactly that title, using a case-sensitive
        /// string comparison. With Untitled1 and Untitled2 open it returns Untitled3; with only
        /// Untitled2 open it returns Untitled1, reusing the gap.
        /// </summary>
        private string GetUntitledName()
        {
            int ctr = 1;
            var name = FormatUntitledName(ctr);

            while (IntelliScanCollectionViewModel.Instance.IntelliScans.IsAny(t => name == t.Title))
            {
                name = FormatUntitledName(++ctr);
            }

            return name;
        }

        /// <summary>
        /// Does nothing when the feature is off; otherwise builds the tab directly from the
        /// supplied request.
        /// </summary>
        internal void AddIntelliScanView(IntelliScanViewModel2 request)
        {
            if (!IntelliScanViewModel2.IsFeatureEnabled)
            {
                return;
            }

            Log.Diagnostics("Adding intelliscan");
            AddIntelliScanTab(request);
            Log.Diagnostics("Intelliscan added");
        }

        /// <summary>
        /// Rename is offered only while some scan is marked active in the shared collection.
        /// </summary>
        private void CanExecuteRenameIntelliScan(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IntelliScanCollectionViewModel.Instance.ActiveIntelliScan != null;
        }

        /// <summary>
        /// Cancels dragging a selected tab out of the host unless several monitors are present.
        /// GetType() compares the exact type, so unselected tabs, subclasses of PaneTabItem and
        /// other drag sources are left alone.
        /// </summary>
        private void DockManager_PaneDragStarting(object sender, PaneDragStartingEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(PaneTabItem) &&
                ((PaneTabItem) e.OriginalSource).IsSelected)
            {
                e.Cancel = !ApplicationContext.Instance.MultipleMonitors;
            }
        }

        /// <summary>
        /// Takes focus first. A List&lt;object&gt; payload uses its first non-null item and runs
        /// AddToIntelliScan in two cases: when no document is active, or when the item is a
        /// category or category type and the active document holds a UserControl. Any other payload
        /// goes to command-line drop handling. Activating the active document is queued on the
        /// dispatcher, so it runs after the drop has been processed.
        /// </summary>
        private void DocumentContentHost_Drop(object sender, DragEventArgs e)
        {
            Focus();

            if (e.Data.GetData(typeof(List<object>)) is List<object> data)
            {
                if (data.IsAny())
                {
                    var item = data.FirstOrDefault(a => a != null);
                    if (item != null)
                    {
                        if (DocumentHost.ActiveDocument == null ||
                            ((item is ViewCategory || item is ViewCategoryType) &&
                             DocumentHost.ActiveDocument.Content is UserControl))
                        {
                            MarketViewCommands.AddToIntelliScan.Execute(null, e.OriginalSource as IInputElement);
                        }
                    }
                }
            }
            else
            {
                DockingHelper.HandleDropCommandLine(e);
            }

            DispatcherHelper.InvokeOnUi(ActivateActiveDocument, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Floating tool windows of this dock manager stay out of the taskbar and cannot be turned
        /// into tabbed groups.
        /// </summary>
        private void IntelliScanDockManager_ToolWindowLoaded(object sender, PaneToolWindowEventArgs e)
        {
            e.ToolWindow.FloatingShowInTaskbar = false;
            e.ToolWindow.CanConvertToTabbedGroup = false;
        }

        /// <summary>
        /// When the host loses its active document, the active scan is cleared if the previous pane
        /// was docked or if no scans remain. A floating pane losing activation while scans remain
        /// therefore keeps the active scan. A newly activated document makes its content's view
        /// model the active scan.
        /// </summary>
        private void IntelliScanDocumentContentHost_ActiveDocumentChanged(object sender,
            RoutedPropertyChangedEventArgs<ContentPane> e)
        {
            var previousDocument = e.OldValue;

            if (e.NewValue == null &&
                ((previousDocument.PaneLocation != PaneLocation.Floating &&
                  previousDocument.PaneLocation != PaneLocation.FloatingOnly) ||
                 IntelliScanCollectionViewModel.Instance.IntelliScans.IsNone()))
            {
                IntelliScanCollectionViewModel.Instance.ActiveIntelliScan = null;
                return;
            }

            if (e.NewValue != null)
            {
                IntelliScanCollectionViewModel.Instance.ActiveIntelliScan =
                    ModelLocator.GetModel<IntelliScanViewModel>(e.NewValue.Content as ContentControl);
            }
        }

        /// <summary>
        /// The move and new-group CanExecute handlers defer to the dock library's
        /// ContentPaneCommands with the active document. They cast sender to FloatingPaneContent,
        /// so they work only where this control is the handler's sender.
        /// </summary>
        private void IntelliScanMoveToNextTabGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DocumentHost != null &&
                           ContentPaneCommands.MoveToNextGroup
                               .CanExecute(null, ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
        }

        private void IntelliScanMoveToNextTabGroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ContentPaneCommands.MoveToNextGroup.Execute(null,
                ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
        }

        private void IntelliScanMoveToPreviousTabGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DockManager != null &&
                           ContentPaneCommands.MoveToPreviousGroup
                               .CanExecute(null, ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
        }

        private void IntelliScanMoveToPreviousTabGroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ContentPaneCommands.MoveToPreviousGroup.Execute(null,
                ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
        }

        private void IntelliScanNewHorizontalTabGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DockManager != null &&
                           ContentPaneCommands.MoveToNewHorizontalGroup
                               .CanExecute(null, ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
        }

        /// <summary>
        /// After the active document moves into a new horizontal group, the collection is marked
        /// dirty; the plain next and previous moves do not set this flag.
        /// </summary>
        private void IntelliScanNewHorizontalTabGroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ContentPaneCommands.MoveToNewHorizontalGroup.Execute(null,
                ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
            IntelliScanCollectionViewModel.Instance.IsDirty = true;
        }

        private void IntelliScanNewVerticalTabGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DockManager != null &&
                           ContentPaneCommands.MoveToNewVerticalGroup
                               .CanExecute(null, ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
        }

        /// <summary>
        /// After the active document moves into a new vertical group, the collection is marked
        /// dirty, as for the horizontal case.
        /// </summary>
        private void IntelliScanNewVerticalTabGroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ContentPaneCommands.MoveToNewVerticalGroup.Execute(null,
                ((FloatingPaneContent) sender).DocumentHost.ActiveDocument);
            IntelliScanCollectionViewModel.Instance.IsDirty = true;
        }

        /// <summary>
        /// Ignores panes whose content is not an IntelliScanGridView. If scans remain, it yields to
        /// the dispatcher so the remaining layout settles before the first data presenter found
        /// gets focus. If none remain, it collapses the main window's right content pane.
        /// </summary>
        private async void IntelliScanPane_Closed(object sender, PaneClosedEventArgs e)
        {
            if (!((sender as ContentPane)?.Content is IntelliScanGridView view))
            {
                return;
            }

            CloseIntelliScanView(view);

            if (IntelliScanCollectionViewModel.Instance.IntelliScans.IsAny())
            {
                await Dispatcher.Yield();
                this.FindFirstChild<XamDataPresenter>(null)?.Focus();
            }
            else
            {
                (Application.Current.MainWindow as MainView).RightContentPane.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Teardown order: hide the view and hand it to IntelliScanBuilder, read its model before
        /// anything is disposed, and remove the model from the collection. It then cancels any
        /// pending add, clears ActiveIntelliScan if it was this scan, and notifies the main
        /// window's compare setters. Only after that does it dispose the view, renumber and
        /// re-layout. An exception is logged and not rethrown, so the steps after the failing one
        /// do not run.
        /// </summary>
        private void CloseIntelliScanView(IntelliScanGridView view)
        {
            try
            {
                view.Visibility = Visibility.Collapsed;
                IntelliScanBuilder.AttachContent(view);
                var intelliScan = ModelLocator.GetModel<IntelliScanViewModel>(view);

                var result = IntelliScanCollectionViewModel.Instance.IntelliScans.Remove(intelliScan);
                IntelliScanCommands.CancelIntelliScanAdd();

                // reset ActiveIntelliScan
                if (IntelliScanCollectionViewModel.Instance != null &&
                    IntelliScanCollectionViewModel.Instance.ActiveIntelliScan == intelliScan)
                {
                    IntelliScanCollectionViewModel.Instance.ActiveIntelliScan = null;
                }

                (Application.Current.MainWindow as MainView)?.UpdateCompareSetters(intelliScan);

                view.Dispose();

                // With this scan removed from the list, each remaining scan recomputes its tab
                // ordinal.
                foreach (var intelliScanViewModel in IntelliScanCollectionViewModel.Instance.IntelliScans)
                {
                    intelliScanViewModel.UpdateTabOrdinal();
                }

                UpdateDockPanelLayout();
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Exception in IntelliScanPane_Closed");
            }
        }

        /// <summary>
        /// Tidies separators in the library-supplied menu first. A separator is added only when the
        /// menu already has entries, so an empty menu never starts with one. Then each listed
        /// command gets its own item targeting this pane.
        /// </summary>
        private void IntelliScanPane_OptionsMenuOpening(object sender, PaneOptionsMenuOpeningEventArgs e)
        {
            var contextMenu = e.Items;
            DockingHelper.CleanupMenuSeparators(contextMenu);

            if (_itemsToAddToContextMenu.IsNone())
            {
                return;
            }

            if (contextMenu.Count > 0)
            {
                contextMenu.Add(new Separator());
            }

            foreach (var menuItem in _itemsToAddToContextMenu.Select(a => new MenuItem
            {
                Command = a,
                CommandTarget = sender as ContentPane,
                Header = GetMenuItemHeaderByCommand(a)
            }))
            {
                contextMenu.Add(menuItem);
            }
        }

        /// <summary>
        /// Maps a command to a header resource; TryFindResource yields null when the key is not
        /// found, and any unlisted command also gets null.
        /// </summary>
        private object GetMenuItemHeaderByCommand(ViewCommand command)
        {
            if (command == ViewCommands.AddToIntelliScan)
            {
                return this.TryFindResource(@"IntelliScanMenuItemHeaderAddToIntelliscan");
            }

            if (command == ViewCommands.AddToPortfolio)
            {
                return this.TryFindResource(@"IntelliScanMenuItemHeaderAddToPortfolio");
            }

            return null;
        }

        /// <summary>
        /// Shows the name dialog pre-filled with the current title. When it returns a name, the
        /// rename is invoked at ContextIdle priority and waited on, so it runs after pending
        /// higher-priority dispatcher work.
        /// </summary>
        private void RenameIntelliScan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var trimmedTitle = GetActiveIntelliscanTitle();
            var nameView = IntelliScanNameView.ShowIntelliScanNameView(trimmedTitle);
            if (nameView != null)
            {
                Dispatcher.Invoke(() => RenameIntelliscanTab(nameView), DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// Looks up template parts by name, hides the toolbar's overflow grid and clears the main
        /// border's background; a part that is not found is skipped.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            var toolBar = sender as ToolBar;

            if (toolBar?.Template.FindName(@"OverflowGrid", toolBar) is FrameworkElement overflowGrid)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }

            if (toolBar?.Template.FindName(@"MainPanelBorder", toolBar) is Border mainPanelBorder)
            {
                mainPanelBorder.Background = null;
            }
        }

        /// <summary>
        /// Symbol path. A grid from the standard template is named with the generated title and
        /// wrapped in a new model with no second argument, and any symbols are appended. The pane
        /// then uses the tab title returned by ViewFactory, not the generated name.
        /// </summary>
        private void AddIntelliScanTab(IEnumerable<ViewSymbol> symbols, string title)
        {
            Log.Diagnostics("AddIntelliScanTab");
            // A new scan takes its columns from the standard template's IntelliScan grid.
            var intelliScanGrid = BusinessServer.DataMgr.StandardTemplate.NewIntelliScanGrid();
            intelliScanGrid.Name = title;
            var baseModel = new IntelliScanViewModel2(intelliScanGrid, null);
            // With null symbols the scan starts empty.
            if (symbols != null)
            {
                baseModel.Symbols.AddRange(symbols);
            }

            var viewKind = ViewKind.IntelliScan;
            var uc = ViewFactory.CreateView(viewKind, baseModel, out var tabTitle);
            AddToIntelliScan(uc, tabTitle);
            Log.Diagnostics("AddIntelliScanTab");
        }

        /// <summary>
        /// Request path. A request whose View is not an IntelliScanGrid is logged and dropped, so
        /// no tab is created. Dirty tracking is attached here, before registration, while the
        /// symbol path attaches it at the end of AddIntelliscanPane.
        /// </summary>
        private void AddIntelliScanTab(IntelliScanViewModel2 request)
        {
            Log.Diagnostics("AddIntelliScanTab");
            var viewKind = ViewKind.IntelliScan;

            if (!(request.View is IntelliScanGrid))
            {
                Log.Diagnostics("view in request is not of type IntelliScanGrid");
                return;
            }
            var uc = ViewFactory.CreateView(viewKind, request, out var tabTitle);
            IntelliScanBuilder.TrackDirtyState(uc);
            AddToIntelliScan(request, uc, tabTitle);
            Log.Diagnostics("AddIntelliScanTab");
        }

        /// <summary>
        /// Registers a request-based scan: reuses the control's view model or creates one,
        /// initialises it, then sets it as DataContext. Unlike AddIntelliscanPane, it neither
        /// updates the tab ordinal nor makes the scan active.
        /// </summary>
        private void AddToIntelliScan(IntelliScanViewModel2 request, UserControl uc, string title)
        {
            var intelliScan = GetIntelliScanViewModel(uc);

            InitIntelliScan(intelliScan, request, title);

            uc.DataContext = intelliScan;

            if (uc is IntelliScanGridView grid)
            {
                // Queued at Background priority so hidden fields are collapsed after the grid has
                // had a chance to build its fields.
                Dispatcher.BeginInvoke(new Action(() => ViewFieldBuilder.CollapseHiddenFields(grid.DataPresenter)),
                    DispatcherPriority.Background);
            }

            IntelliScanCollectionViewModel.Instance.IntelliScans.Add(intelliScan);
            var contentPane = DockingHelper.CreateContentPane(
                DockManager, uc, title, IntelliScanPane_Closed, IntelliScanPane_OptionsMenuOpening, false, int.MaxValue);
            contentPane.IsVisibleChanged += Cp_IsVisibleChanged;
            contentPane.Loaded += Cp_Loaded;
            ModelLocator.SetHeaderBindings(contentPane, uc);
        }

        private void Cp_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateDockPanelLayout();
        }

        private void Cp_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateDockPanelLayout();

            if (e.NewValue is bool isVisible)
            {
                var model = ((sender as ContentPane)?.Content as IntelliScanGridView)?.DataContext
                    as IntelliScanViewModel;
                model.UIShown = isVisible;

                IntelliScanCollectionViewModel.Instance?.TemporallySkipIntelliscanColumnSizeHandling(Dispatcher);

                if (isVisible)
                {
                    model.SetSymbolPreferenceData();
                }
            }
        }

        /// <summary>
        /// Returns the control's DataContext when it is an IntelliScanViewModel, else a fresh empty
        /// one. Only a null DataContext is logged; a DataContext of another type is replaced
        /// silently.
        /// </summary>
        private static IntelliScanViewModel GetIntelliScanViewModel(UserControl view)
        {
            if (view.DataContext == null)
            {
                Log.Diagnostics(@"IntelliscanView view.GetModel<IntelliScanViewModel>() == null");
            }

            return view.DataContext as IntelliScanViewModel ?? new IntelliScanViewModel();
        }

        /// <summary>
        /// Gives the control a view model before AddIntelliscanPane reads it through ModelLocator.
        /// </summary>
        private void AddToIntelliScan(UserControl uc, string title)
        {
            // Gives the control a view model before AddIntelliscanPane reads it through
            // ModelLocator. The factory left the scan (the request) as DataContext; the view
            // model takes it as its model, where AddIntelliscanPane finds it again.
            if (!(uc.DataContext is IntelliScanViewModel))
            {
                var viewModel = new IntelliScanViewModel { Model = uc.GetBaseModel() };
                uc.DataContext = viewModel;
            }

            AddIntelliscanPane(uc, title);
        }

        /// <summary>
        /// Symbol-path registration. It initialises the view model from the request behind the
        /// control, adds it to the collection and sets its tab ordinal. It then creates the pane,
        /// makes the scan active and starts dirty tracking after the pane exists.
        /// </summary>
        private void AddIntelliscanPane(UserControl uc, string title)
        {
            var viewModel = ModelLocator.GetModel<IntelliScanViewModel>(uc);
            var intelliScanAddRequest = uc.GetBaseModel() as IntelliScanViewModel2;
            InitIntelliScan(viewModel, intelliScanAddRequest, title);
            IntelliScanCollectionViewModel.Instance.IntelliScans.Add(viewModel);
            viewModel.UpdateTabOrdinal();

            var contentPane = DockingHelper.CreateContentPane(
                DockManager, uc, title, IntelliScanPane_Closed, IntelliScanPane_OptionsMenuOpening, false,
                int.MaxValue);
            contentPane.IsVisibleChanged += Cp_IsVisibleChanged;
            contentPane.Loaded += Cp_Loaded;
            IntelliScanCollectionViewModel.Instance.ActiveIntelliScan = viewModel;
            ModelLocator.SetHeaderBindings(contentPane, uc);
            IntelliScanBuilder.TrackDirtyState(uc);
        }

        /// <summary>
        /// A null request or a View that is not an IntelliScanGrid means an empty scan: the title
        /// becomes null and the form filter is deserialized from "". Otherwise the grid supplies
        /// the title and filter and records the given title as its layout creator.
        /// </summary>
        private static void InitIntelliScan(IntelliScanViewModel vm, IntelliScanViewModel2 request, string title)
        {
            var view = request?.View as IntelliScanGrid;
            var isEmptyIntelliscan = view == null;
            vm.Model = request;
            vm.SetTitle(view?.Name);
            vm.SetFormFilter(Shared.FormFilter.Deserialize(view?.FormFilter ?? ""));
            view?.SetCreatorOfCurrentGridlayout(title);
            view?.SetIfEmptyGrid(isEmptyIntelliscan);
        }

        /// <summary>
        /// Targets the dock manager's active pane, else the host's active document, and does
        /// nothing if neither exists. It sets both header properties and the content's attached
        /// description and header, then marks the collection dirty.
        /// </summary>
        private void RenameIntelliscanTab(string newTitle)
        {
            var pane = DockManager.ActivePane ??
                       DocumentHost.ActiveDocument;

            if (pane == null)
            {
                return;
            }

            pane.Header = newTitle;
            pane.TabHeader = newTitle;
            if (pane.Content is DependencyObject content)
            {
                ItemAttachedProperties.SetDescription(content, newTitle);
                ItemAttachedProperties.SetHeader(content, newTitle);
            }
            IntelliScanCollectionViewModel.Instance.IsDirty = true;
        }

        /// <summary>
        /// Picks the same pane as RenameIntelliscanTab and returns null when the header is not a
        /// string.
        /// </summary>
        private string GetActiveIntelliscanTitle()
        {
            var pane = DockManager.ActivePane ??
                       DocumentHost.ActiveDocument;
            return pane?.Header as string;
        }

        /// <summary>
        /// Finds the named MainControlGrid and does nothing without it. It sets fixed values on
        /// every call, so calling it from the many load and visibility handlers repeatedly gives
        /// the same result.
        /// </summary>
        internal void UpdateDockPanelLayout()
        {
            var mainControlGrid =
                DockManager.FindFirstChild<DockPanel>(d => d is DockPanel p && p.Name == @"MainControlGrid");

            if (mainControlGrid != null)
            {
                if (!ModelView.Models.ApplicationContext.Instance.IsZalveFenPlus)
                {
                    // When IsZalveFenPlus is false, the whole control grid is hidden and none of the
                    // header adjustments are applied.
                    mainControlGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    var paneHeaderPresenter =
                        DockManager.FindParent<ContentPane>()
                            ?.FindFirstChild<ContentPresenter>(d =>
                                d is ContentPresenter p && p.Name == @"PaneHeaderPresenter");

                    if (paneHeaderPresenter != null)
                    {
                        // Left margin is the header presenter's width plus 16, never below 80. A
                        // width of 100 gives 116; a width of 50 gives 66, raised to 80.
                        mainControlGrid.Margin = new Thickness(
                            Math.Max(80, paneHeaderPresenter.ActualWidth + 16), 0, 40, 0);
                    }
                    else
                    {
                        mainControlGrid.Margin = new Thickness(80, 0, 40, 0);
                    }

                    var rectBottomBorder =
                        mainControlGrid.FindFirstChild<Rectangle>(d =>
                            d is Rectangle p && p.Name == @"RectBottomBorder");

                    if (rectBottomBorder != null)
                    {
                        rectBottomBorder.Visibility = Visibility.Collapsed;
                    }

                    var rectDataPresenterBorder =
                        DockManager.FindFirstChild<Rectangle>(d =>
                            d is Rectangle p && p.Name == @"RectDataPresenterBorder");

                    if (rectDataPresenterBorder != null)
                    {
                        rectDataPresenterBorder.Visibility = Visibility.Visible;
                    }

                    ContentPane cp = this.FindParent<ContentPane>();
                    // The pane header spans two grid rows with a 10-unit top margin, and the chart
                    // and clone buttons are lifted by negative top margins of 5 and 4.
                    if (cp?.FindFirstChild<PaneHeaderPresenter>(d =>
                            (d is Infragistics.Windows.DockManager.PaneHeaderPresenter p) && p.Name == @"PaneHeader_") is
                        PaneHeaderPresenter paneHeader)
                    {
                        paneHeader.SetValue(System.Windows.Controls.Grid.RowSpanProperty, 2);
                        paneHeader.Margin = new Thickness(0, 10, 0, 0);

                        var chartTabButton =
                            paneHeader.FindFirstChild<Button>(d =>
                                (d is System.Windows.Controls.Button b) && b.Name == @"chartTabButton");
                        if (chartTabButton != null)
                        {
                            chartTabButton.Margin = new Thickness(0, -5, 0, 0);
                        }

                        var cloneTabButton =
                            paneHeader.FindFirstChild<Button>(d =>
                                (d is System.Windows.Controls.Button b) && b.Name == @"cloneTabButton");
                        if (cloneTabButton != null)
                        {
                            cloneTabButton.Margin = new Thickness(0, -4, 0, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The dock manager's Loaded, and this control's Loaded and IsVisibleChanged, all re-apply
        /// the header layout.
        /// </summary>
        private void IntelliScanDockManager_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateDockPanelLayout();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateDockPanelLayout();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateDockPanelLayout();
        }

        /// <summary>
        /// Builds the default tab title from the counter; for example, 3 gives "Untitled3".
        /// </summary>
        internal static string FormatUntitledName(int index)
        {
            return string.Format("Untitled{0}", index);
        }

        /// <summary>
        /// Queued from the drop handler; activates the host's current document if one exists.
        /// </summary>
        private void ActivateActiveDocument()
        {
            if (DocumentHost.ActiveDocument != null)
            {
                DocumentHost.ActiveDocument.Activate();
            }
        }
    }
}
