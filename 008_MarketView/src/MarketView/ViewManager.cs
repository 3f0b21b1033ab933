/*
 * Keeps the main window's custom-view menus and favorite lists in step with a template library on
 * disk, and runs the dialogs that save, edit, create and delete templates. A FileSystemWatcher on
 * the user templates folder queues each changed path and bumps a shared library version. Template
 * reads drain that queue into TemplateManager before returning, so callers see current files.
 * UpdateMenus compares the version with a stamp kept per menu slot to decide whether to rebuild,
 * removes the controls it inserted last time and inserts fresh ones through BuildMenuSection.
 * Saving a view as a template bumps the version, so the next menu update rebuilds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DataModel;
using ModelView.Commands;
using ModelView.Features.CustomViews;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using Shared;
using BusinessServer;
using Utility.Helpers;
using Utility.Messaging;

namespace MarketView
{
    internal static class ViewManager
    {
        /// <summary>
        /// Watches the user templates folder. ResetWatcher unhooks this instance before it replaces
        /// it, so an older watcher no longer reaches OnFileChanged.
        /// </summary>
        static FileSystemWatcher m_Watcher = null;
        /// <summary>
        /// View type of the last menu rebuild. UpdateMenus skips a rebuild only when the stamp is
        /// current and the requested type equals this one.
        /// </summary>
        static ViewType? s_customViewType;
        /// <summary>
        /// Above this many custom entries, BuildMenuSection replaces the header item's text with a
        /// count.
        /// </summary>
        const int maxItemsPerColumnBeforeDividing = 20;
        /// <summary>
        /// Library version each menu slot was last built at, indexed by IndexOfViewType: 0 Chart, 1
        /// HistoryGrid, 2 any other type.
        /// </summary>
        static readonly int[] _menuUpdateVersions = new int[3];
        /// <summary>
        /// Controls inserted into a menu at the last rebuild, one list per slot as in
        /// _menuUpdateVersions. RemoveMenuControls removes exactly these before a rebuild, so
        /// entries do not pile up.
        /// </summary>
        static readonly List<Control>[] _controls = new List<Control>[] { new List<Control>(), new List<Control>(), new List<Control>() };
        /// <summary>
        /// Bumped for every file event and for every save that changes the library. ResetWatcher
        /// sets it back to 1 when the folder exists.
        /// </summary>
        static int m_LibraryVersion = 1;
        /// <summary>
        /// Full paths reported by the watcher and not yet loaded. Each path appears at most once.
        /// It is drained per extension by TakeChangedFiles.
        /// </summary>
        static readonly List<string> s_pendingCustomViewsFilesToCreate = new List<string>();
        /// <summary>
        /// Guards the pending list and the version bump, because watcher events arrive on other
        /// threads than the UI thread.
        /// </summary>
        static readonly object s_watcherSyncRoot = new object();
        /// <summary>
        /// At most this many template entries go straight into the menu. With more, an extra
        /// submenu lists the whole set.
        /// </summary>
        const int maxItemsPerTopLevelMenu = 9;

        #region StaticMethods
        //--------------------------------------------------------------------------
        // StaticMethods
        //--------------------------------------------------------------------------
        internal static bool HasRevisionChanged(ref int a) { var result = a != m_LibraryVersion; a = m_LibraryVersion; return result; }

        /// <summary>
        /// Rebuilds the watcher first and then the favorite lists. The favorites come from
        /// TemplateManager as it stands, without draining queued file changes.
        /// </summary>
        internal static void Reload()
        {
            ResetWatcher();
            LoadFavorites();
        }

        /// <summary>
        /// Rebuilds the custom-view section of one menu. With isLibraryVersionChanged the version
        /// is bumped first, which forces a rebuild even if this type was the last one built.
        /// </summary>
        internal static void UpdateMenus(ViewType viewType, bool isLibraryVersionChanged = false)
        {
            var index = IndexOfViewType(viewType);

            if (isLibraryVersionChanged)
                m_LibraryVersion++;

            // Skips the work only when this slot is already at the current version and this type
            // was also the last one rebuilt. Switching between view types therefore always
            // rebuilds.
            if (_menuUpdateVersions[index] == m_LibraryVersion && viewType == s_customViewType)
                return;

            var view = ModelView.ApplicationServices.Instance.MainView as ModelView.Views.MainView;
            if (view == null)
                return;

            // Chart and HistoryGrid share one menu item, so the controls of both slots are removed
            // before this type's section is built. Otherwise entries of the other type would stay
            // behind.
            if (ValueHelper.In(viewType, new[] { ViewType.Chart, ViewType.HistoryGrid }))
            {
                var menuItem = view.aboutMenuItem;
                RemoveMenuControls(menuItem, ViewType.Chart);
                RemoveMenuControls(menuItem, ViewType.HistoryGrid);
                // The returned controls are kept so the next call can remove them. The stamp and
                // last type are set only after the build succeeds.
                _controls[index] = BuildMenuSection(menuItem.Items, viewType, ResourceStrings.Lookup(142842), ResourceStrings.Lookup(142887), view.registrationMenuItem);
                _menuUpdateVersions[index] = m_LibraryVersion;
                s_customViewType = viewType;
                UpdateFavoriteChecks(menuItem.Items, MainViewModel.Instance?.ActiveViewModel);
                return;
            }

            // Every type other than Chart and HistoryGrid goes to the view menu item and uses slot
            // 2.
            var scanMenuItem = view.viewMenuItem;
            RemoveMenuControls(scanMenuItem, ViewType.IntelliScanGrid);
            _controls[index] = BuildMenuSection(scanMenuItem.Items, viewType, ResourceStrings.Lookup(149411), ResourceStrings.Lookup(149460), view.exitMenuItem);
            _menuUpdateVersions[index] = m_LibraryVersion;
            s_customViewType = viewType;
            UpdateFavoriteChecks(scanMenuItem.Items, MainViewModel.Instance?.ActiveViewModel);
        }

        /// <summary>
        /// Loads queued template file changes first, then returns only valid templates ordered by
        /// name. The result is a lazy query over TemplateManager's collection.
        /// </summary>
        internal static IEnumerable<Template> GetSortedTemplates()
        {
            LoadChangedTemplates();
            return TemplateManager.Instance.Templates.Where(x => x.IsValid).OrderBy(x => x.Name);
        }

        /// <summary>
        /// Same as GetSortedTemplates for tiled templates, except no validity filter is applied.
        /// </summary>
        internal static IEnumerable<TiledTemplate> GetSortedTiledTemplates()
        {
            LoadChangedTiledTemplates();
            return TemplateManager.Instance.TiledTemplates.OrderBy(x => x.Name);
        }

        /// <summary>
        /// Drains the queued changes for both template kinds without building any result.
        /// </summary>
        internal static void ReloadAll()
        {
            LoadChangedTemplates();
            LoadChangedTiledTemplates();
        }

        /// <summary>
        /// Saves a Chart, IntelliScanGrid or HistoryGrid view as a template after the user confirms
        /// a properties dialog. Any other view throws ArgumentException before a dialog is shown.
        /// It returns false, with template set to null, when the dialog is cancelled.
        /// </summary>
        internal static bool TrySaveViewAsTemplate(IView view, IEnumerable<ViewIndicator> indicators, out Template template)
        {
            ViewType viewType;
            if (view is Chart)
                viewType = ViewType.Chart;
            else if (view is IntelliScanGrid)
                viewType = ViewType.IntelliScanGrid;
            else if (view is HistoryGrid)
                viewType = ViewType.HistoryGrid;
            else
                throw new ArgumentException(ResourceStrings.Lookup(149641));

            var editDlg = new CustomViewPropsDlg();
            editDlg.Owner = ModelView.ApplicationServices.Instance.MainView;
            var manager = new CustomViewManager(viewType);
            CustomViewEntry entry;
            // When the view already came from a template, the dialog starts from that template's
            // values. Otherwise it starts from a name made unique among templates of this type.
            var existing = FindTemplateForView(view);
            if (existing != null)
            {
                entry = new CustomViewEntry(existing);
                entry.CopyFrom(manager);
            }
            else
            {
                entry = new CustomViewEntry();
                var name = GetUniqueName(ResourceStrings.Lookup(149660), viewType);
                entry.CopyFrom(manager, name);
            }
            editDlg.SetEntry(entry);

            if (editDlg.ShowDialog() == true)
            {
                // The lookup uses the name as it stands after the dialog. If that name matches an
                // existing template of this type, the existing template is overwritten. Only when
                // nothing matches is a new template with a fresh RefID created.
                var target = GetCurrentTemplates(entry.Name, viewType);
                if (target == null)
                {
                    target = new Template();
                    target.RefID = Guid.NewGuid();
                }
                entry.WriteTo(target);

                // If the template has no view of this type yet, a default one is created. Either
                // way the view is tied back to the template through TemplateRefID.
                var persistedView = target.GetTemplateViewFor(viewType) ?? CreateDefaultView(viewType);
                persistedView.TemplateRefID = target.RefID;
                ChartDisplayState.AddIndicatorColumns(persistedView, indicators.ToList());

                // Time-series settings are copied only when both the stored view and the live view
                // are TimeSeriesView. The same pattern holds for each settings block below.
                if (persistedView is TimeSeriesView targetSeries && view is TimeSeriesView sourceSeries)
                {
                    targetSeries.Duration = sourceSeries.Duration;
                    targetSeries.Range = sourceSeries.Range;
                    targetSeries.DataBegin = sourceSeries.DataBegin;
                    targetSeries.DataEnd = sourceSeries.DataEnd;
                    targetSeries.Filter = sourceSeries.Filter;
                    targetSeries.Periods = sourceSeries.Periods;
                }

                persistedView.PagingOptions = view.PagingOptions;

                if (persistedView is Chart targetChart && view is Chart sourceChart)
                    targetChart.ChartSettings = sourceChart.ChartSettings;

                if (persistedView is IntelliScanGrid targetScan && view is IntelliScanGrid sourceScan)
                    targetScan.ScanSettings = sourceScan.ScanSettings;

                if (persistedView is HistoryGrid targetGrid && view is HistoryGrid sourceGrid)
                    targetGrid.GridSettings = sourceGrid.GridSettings;

                target.Updated = DateTime.Now;
                target.AddOrReplaceTemplateView(persistedView);
                TemplateManager.Instance.SaveTemplate(target);
                Messenger.Default.Send(new TemplateChangedMessage(target));
                // Bumps the library version so this type's menu rebuilds and shows the new or
                // renamed entry.
                UpdateMenus(viewType, true);
                template = target;
                return true;
            }

            template = null;
            return false;
        }

        /// <summary>
        /// Matches on RefID among valid templates only, after loading queued file changes. It
        /// returns null when the view has no template or the template is invalid.
        /// </summary>
        internal static Template FindTemplateForView(IView view)
        {
            return GetSortedTemplates().FirstOrDefault(x => x.RefID == view.TemplateRefID);
        }

        /// <summary>
        /// Sets the check marks on custom-view menu items for the active view model. When
        /// GetPredictiveView finds no view and the model is not a templated tiled tab, the items
        /// are left as they were.
        /// </summary>
        internal static void UpdateFavoriteChecks(ItemCollection items, object activeViewModel)
        {
            var view = GetPredictiveView(activeViewModel);
            if (view != null)
            {
                foreach (var item in items.OfType<MenuItem>())
                {
                    // Custom-view items are checked by matching RefID. A tiled entry is checked
                    // only when the active chart sits in a tile built from that tiled template.
                    // Every other menu item is unchecked.
                    if (item.Command == ViewCommands.SelectCustomView)
                    {
                        if (item.Tag is Template template)
                            item.IsChecked = view.TemplateRefID == template.RefID;

                        if (item.Tag is TiledTemplate tiled && activeViewModel is ChartViewModel2 chartViewModel)
                        {
                            var parentId = chartViewModel.ParentTileVM?.TiledTemplate?.RefID;
                            item.IsChecked = parentId == tiled.RefID;
                        }
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }
            }
            else if (activeViewModel is TiledTabViewModel tab && tab.IsTemplated)
            {
                foreach (var item in items.OfType<MenuItem>())
                {
                    if (item.Command == ViewCommands.SelectCustomView && item.Tag is TiledTemplate tiled)
                    {
                        item.IsChecked = tab.TiledTemplate.RefID == tiled.RefID;
                        continue;
                    }
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Shows the custom views dialog for one type. It returns the chosen entry's SourcePath, or
        /// null on cancel. The menu refresh does not bump the version, so it may be skipped when
        /// nothing changed.
        /// </summary>
        internal static string PickCustomView(ViewType type)
        {
            var customViewsDlg = new CustomViewsDlg();
            customViewsDlg.Owner = ModelView.ApplicationServices.Instance.MainView;
            customViewsDlg.SetViewModel(new CustomViewManager(type));
            if (customViewsDlg.ShowDialog() == true)
            {
                UpdateMenus(type, false);
                return customViewsDlg.ViewModel.Selected.SourcePath;
            }
            return null;
        }

        /// <summary>
        /// Asks for confirmation with the display name stripped of its view suffix. A template that
        /// is not found still counts as deleted and returns true. Any exception is shown to the
        /// user and returns false.
        /// </summary>
        internal static bool TryDeleteTemplate(string name, ViewType type)
        {
            var messageService = new MessageService();
            try
            {
                if (!messageService.ConfirmYesNo(string.Concat(ResourceStrings.Lookup(149723), StripViewSuffix(name), ResourceStrings.Lookup(149790))))
                    return false;

                var template = GetCurrentTemplates(name, type);
                if (template != null)
                    TemplateManager.Instance.DeleteTemplate(template);
                return true;
            }
            catch (Exception ex)
            {
                messageService.ShowError(ex.GetBaseException().Message);
                return false;
            }
        }

        /// <summary>
        /// Tiled counterpart of TryDeleteTemplate, with the same confirmation, not-found and error
        /// handling.
        /// </summary>
        internal static bool TryDeleteTiledTemplate(string name, ViewType type)
        {
            var messageService = new MessageService();
            try
            {
                if (!messageService.ConfirmYesNo(string.Concat(ResourceStrings.Lookup(149723), StripViewSuffix(name), ResourceStrings.Lookup(149790))))
                    return false;

                var tiledTemplate = GetCurrentTiledTemplates(name, type);
                if (tiledTemplate != null)
                    TemplateManager.Instance.DeleteTiledTemplate(tiledTemplate);
                return true;
            }
            catch (Exception ex)
            {
                messageService.ShowError(ex.GetBaseException().Message);
                return false;
            }
        }

        /// <summary>
        /// Edits the entry selected in the custom views dialog, picking the tiled or normal path
        /// from IsTiled. The favorite flag is copied back from the selection after the dialog, so
        /// the saved flag is the selection's.
        /// </summary>
        internal static void EditSelectedView(CustomViewsDlg parentWindow)
        {
            var editDlg = new CustomViewPropsDlg();
            editDlg.Owner = parentWindow;
            var viewModel = parentWindow.ViewModel;

            if (viewModel.IsTiled)
            {
                var selection = viewModel.SelectedTiled;
                var item = new TiledTemplateItem();
                item.PopulateFrom(viewModel, selection, selection.Name);
                editDlg.SetFolder(item);
                if (editDlg.ShowDialog() == true)
                {
                    item.IsFavorite = selection.IsFavorite;
                    // The old name is passed so the stored item is still found if the dialog
                    // renamed it.
                    SaveTiledTemplateChange(viewModel, selection.Name, item);
                }
            }
            else
            {
                var selection = viewModel.Selected;
                var entry = new CustomViewEntry();
                entry.CopyFrom(viewModel, selection, selection.Name);
                editDlg.SetEntry(entry);
                if (editDlg.ShowDialog() == true)
                {
                    entry.IsFavorite = selection.IsFavorite;
                    SaveTemplateChange(viewModel, selection.Name, entry);
                }
            }
        }

        /// <summary>
        /// Looks up the template by its old name within this view type, writes the edited entry
        /// into it, saves it, broadcasts the change and filters the list to the new name. It does
        /// nothing when no template matches.
        /// </summary>
        internal static void SaveTemplateChange(CustomViewManager model, string name, CustomViewEntry e)
        {
            var template = GetCurrentTemplates(name, model.CustomViewsType);
            if (template != null)
            {
                e.WriteTo(template);
                TemplateManager.Instance.SaveTemplate(template);
                Messenger.Default.Send(new TemplateChangedMessage(template));
                model.ApplyEntryFilter(e.Name);
            }
        }

        /// <summary>
        /// Tiled counterpart of SaveTemplateChange, with the same lookup and no-op rule.
        /// </summary>
        internal static void SaveTiledTemplateChange(CustomViewManager model, string name, TiledTemplateItem e)
        {
            var tiledTemplate = GetCurrentTiledTemplates(name, model.CustomViewsType);
            if (tiledTemplate != null)
            {
                e.SaveTo(tiledTemplate);
                TemplateManager.Instance.SaveTiledTemplate(tiledTemplate);
                Messenger.Default.Send(new TemplateChangedMessage(tiledTemplate));
                model.ApplyTiledEntryFilter(e.Name);
            }
        }

        /// <summary>
        /// Acts only when the dialog's second tab is selected. It creates a tiled template under a
        /// name unique for the dialog's view type and saves it once the dialog is confirmed.
        /// </summary>
        internal static void CreateTiledTemplate(CustomViewsDlg parentWindow)
        {
            var editDlg = new CustomViewPropsDlg();
            editDlg.Owner = parentWindow;
            var viewModel = parentWindow.ViewModel;
            if (parentWindow.viewTabs.SelectedIndex == 1)
            {
                var item = new TiledTemplateItem();
                var name = GetUniqueName(ResourceStrings.Lookup(149795), viewModel.CustomViewsType);
                item.PopulateFrom(viewModel, name);
                editDlg.SetFolder(item);
                if (editDlg.ShowDialog() == true)
                {
                    var tiledTemplate = new TiledTemplate();
                    item.SaveTo(tiledTemplate);
                    TemplateManager.Instance.SaveTiledTemplate(tiledTemplate);
                    parentWindow.ViewModel.ApplyTiledEntryFilter(tiledTemplate.Name);
                }
            }
        }

        /// <summary>
        /// A normal template counts as being of a type when it holds a view of that type.
        /// </summary>
        internal static bool CheckIfTemplated(Template template, ViewType type)
        {
            return template.HasViewFor(type);
        }

        /// <summary>
        /// A tiled template has no typed views here, so its type is read from the suffix on its
        /// name.
        /// </summary>
        internal static bool CheckIfTemplated(TiledTemplate template, ViewType type)
        {
            return MatchesSuffixForType(template.Name, type);
        }

        /// <summary>
        /// Adds the type's suffix to a name. It throws ArgumentException for any type without a
        /// suffix, so CheckIfTemplated and GetUniqueName accept only these three types.
        /// </summary>
        internal static string AppendViewSuffix(string name, ViewType type)
        {
            switch (type)
            {
                case ViewType.Chart:
                    return string.Concat(name, ResourceStrings.Lookup(120641));
                case ViewType.HistoryGrid:
                    return string.Concat(name, ResourceStrings.Lookup(120656));
                case ViewType.IntelliScanGrid:
                    return string.Concat(name, ResourceStrings.Lookup(120669));
                default:
                    throw new ArgumentException(ResourceStrings.Lookup(149706));
            }
        }

        /// <summary>
        /// Removes at most one view suffix, trying the chart suffix first, then history grid, then
        /// scan. A name without any of them comes back unchanged.
        /// </summary>
        internal static string StripViewSuffix(string name)
        {
            if (TryStripPrefix(ResourceStrings.Lookup(120641), ref name))
                return name;
            if (TryStripPrefix(ResourceStrings.Lookup(120656), ref name))
                return name;
            TryStripPrefix(ResourceStrings.Lookup(120669), ref name);
            return name;
        }

        /// <summary>
        /// True only when the name ends with the suffix that belongs to the given type, so a name
        /// with another type's suffix is false.
        /// </summary>
        internal static bool MatchesSuffixForType(string name, ViewType type)
        {
            if (name.EndsWith(ResourceStrings.Lookup(120641)) && type == ViewType.Chart)
                return true;
            if (name.EndsWith(ResourceStrings.Lookup(120669)) && type == ViewType.IntelliScanGrid)
                return true;
            if (name.EndsWith(ResourceStrings.Lookup(120656)) && type == ViewType.HistoryGrid)
                return true;
            return false;
        }

        /// <summary>
        /// Shows or hides the trend items and separators for the view type, then inserts the
        /// custom-view items right after the separator tagged labelTag and adds a separator tagged
        /// secondLabelTag after them. The items must hold a Separator tagged labelTag, or First
        /// throws InvalidOperationException.
        /// </summary>
        internal static List<Control> BuildMenuSection(ItemCollection items, ViewType viewType, string labelTag, string secondLabelTag, MenuItem headerItem)
        {
            var separator = items.OfType<Separator>().First(x => Equals(x.Tag, labelTag));

            var isHistory = viewType == ViewType.HistoryGrid;

            // Trend commands are hidden for HistoryGrid and shown for every other type, before the
            // licence check, so this runs even when no custom items are added.
            foreach (var x in items.OfType<MenuItem>().Where(x => x.Command == ViewCommands.SelectTrend))
            {
                x.Visibility = isHistory ? Visibility.Collapsed : Visibility.Visible;
            }

            // Without this flag no custom items are built, and the empty list returned leaves
            // nothing for RemoveMenuControls to take out next time.
            if (!ApplicationContext.Instance.IsZalveFenPlus)
                return new List<Control>();

            var secondSeparator = items.OfType<Separator>().FirstOrDefault(x => Equals(x.Tag, secondLabelTag));
            if (secondSeparator != null)
                secondSeparator.Visibility = isHistory ? Visibility.Collapsed : Visibility.Visible;

            var newControls = LoadCustomViewsMenuItems(viewType, ResourceStrings.Lookup(149898), out var totalCount);

            // The earlier second separator is hidden when items are inserted, because a newly
            // tagged separator is added after them.
            if (newControls.IsAny())
            {
                if (separator != null && secondSeparator != null)
                    secondSeparator.Visibility = Visibility.Collapsed;

                separator.Visibility = isHistory ? Visibility.Collapsed : Visibility.Visible;

                // Items go in one after another from just below the separator. insertIndex ends
                // past the last one, which is where the closing separator goes.
                var insertIndex = items.IndexOf(separator) + 1;

                foreach (var c in newControls)
                {
                    items.Insert(insertIndex++, c);
                }

                // Example: 25 entries exceed 20, so the header item gets the text formatted with
                // 25. With 20 or fewer its header is left as it is.
                if (totalCount > maxItemsPerColumnBeforeDividing)
                {
                    headerItem.Header = HistoryItemsMenuHeader(totalCount);
                }

                var newSeparator = new Separator();
                newSeparator.Tag = secondLabelTag;
                items.Insert(insertIndex, newSeparator);
            }

            return newControls;
        }

        /// <summary>
        /// Refills the three favorite lists from valid favorite templates, by the view types each
        /// template holds. A template with several view types appears in several lists.
        /// </summary>
        internal static void LoadFavorites()
        {
            var templates = TemplateManager.Instance.Templates.Where(x => x.IsValid && x.IsFavorite);
            var tiledTemplates = TemplateManager.Instance.TiledTemplates.Where(x => x.IsFavorite);
            // The null added below stands for a separator between template and tiled favorites in
            // the chart list. It is added only when both favorite sets are non-empty, counted over
            // all view types.
            var addSeparator = templates.IsAny() && tiledTemplates.IsAny();

            ModelView.ApplicationServices.Instance.ChartFavoriteCustomViews.Clear();
            foreach (var x in templates.Where(x => x.HasViewFor(ViewType.Chart)))
            {
                ModelView.ApplicationServices.Instance.ChartFavoriteCustomViews.Add(CreateMenuDescriptor(x));
            }

            if (addSeparator)
                ModelView.ApplicationServices.Instance.ChartFavoriteCustomViews.Add(null);

            foreach (var x in tiledTemplates)
            {
                ModelView.ApplicationServices.Instance.ChartFavoriteCustomViews.Add(CreateMenuDescriptor(x));
            }

            ModelView.ApplicationServices.Instance.GridFavoriteCustomViews.Clear();
            foreach (var x in templates.Where(x => x.HasViewFor(ViewType.HistoryGrid)))
            {
                ModelView.ApplicationServices.Instance.GridFavoriteCustomViews.Add(CreateMenuDescriptor(x));
            }

            ModelView.ApplicationServices.Instance.IScanFavoriteCustomViews.Clear();
            foreach (var x in templates.Where(x => x.HasViewFor(ViewType.IntelliScanGrid)))
            {
                ModelView.ApplicationServices.Instance.IScanFavoriteCustomViews.Add(CreateMenuDescriptor(x));
            }
        }

        /// <summary>
        /// Removes the given text from the end of name and reports whether it was there. When it is
        /// not there, name is left unchanged.
        /// </summary>
        internal static bool TryStripPrefix(string suffix, ref string name)
        {
            var matches = name.EndsWith(suffix);
            if (matches)
                name = name.Remove(name.Length - suffix.Length, suffix.Length);
            return matches;
        }

        /// <summary>
        /// Builds a favorites menu entry that carries the template's RefID as a string. Tiled
        /// templates add their row and column counts to the header, and any other TemplateBase gets
        /// a null header.
        /// </summary>
        internal static ModelView.MenuItemDescriptor CreateMenuDescriptor(TemplateBase template)
        {
            var custom = new ModelView.MenuItemDescriptor();
            string header;
            if (template is Template normal)
                header = StripViewSuffix(normal.Name);
            else if (template is TiledTemplate tiled)
                header = string.Format(ResourceStrings.Lookup(150025), StripViewSuffix(tiled.Name), tiled.Layout.Rows(), tiled.Layout.Cols());
            else
                header = null;
            custom.Header = header;
            custom.CommandParameter = template.RefID.ToString();
            return custom;
        }

        /// <summary>
        /// Makes a menu item that runs SelectCustomView with the template as both Tag and
        /// parameter. Favorites get a 12 by 12 icon from the shared decoration brush and popup
        /// template.
        /// </summary>
        internal static MenuItem CreateSelectCustomViewItem(object tag, string header, bool addDefaultIcon)
        {
            var item = new MenuItem();
            item.Header = header;
            item.Command = ViewCommands.SelectCustomView;
            item.Tag = tag;
            item.CommandParameter = tag;
            if (addDefaultIcon)
            {
                var decoration = new ContentControl();

                decoration.Width = decoration.Height = 12;

                decoration.Background = ModelView.ApplicationServices.Instance.FavoriteCustomViewDecoration;

                decoration.Template = ResourceLookup.GetPopupTemplate();

                item.Icon = decoration;
            }

            // Command target is the view model of the context menu's placement target, found
            // through the nearest ContextMenu ancestor. This only resolves when the item is hosted
            // in a ContextMenu.
            var binding = new Binding("PlacementTarget.DataContext.ViewModel");

            binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ContextMenu), 1);

            var expression = item.SetBinding(MenuItem.CommandTargetProperty, binding);

            return item;
        }

        #endregion StaticMethods

        #region Implementation

        //--------------------------------------------------------------------------
        // Implementation
        //--------------------------------------------------------------------------
        static void ResetWatcher()
        {
            // Old handlers are removed first so a replaced watcher stops feeding the pending list.
            if (m_Watcher != null)
            {
                m_Watcher.Changed -= OnFileChanged;
                m_Watcher.Created -= OnFileChanged;
                m_Watcher.Deleted -= OnFileChanged;
                m_Watcher.Renamed -= OnFileChanged;
            }

            var folder = PathManager.Instance.UserTemplatesDirectory;
            // When the folder is missing, no new watcher is made and the version is not reset.
            if (Directory.Exists(folder))
            {
                m_Watcher = new FileSystemWatcher(folder);
                m_Watcher.Changed += OnFileChanged;
                m_Watcher.Created += OnFileChanged;
                m_Watcher.Deleted += OnFileChanged;
                m_Watcher.Renamed += OnFileChanged;
                m_Watcher.IncludeSubdirectories = false;
                m_Watcher.EnableRaisingEvents = true;
                // Starts the version again at 1 for the new watcher. Any menu stamp also at 1 will
                // then count as current.
                m_LibraryVersion = 1;
            }
        }

        /// <summary>
        /// Records the path once and bumps the version on every event, whether the file was
        /// created, changed, deleted or renamed. A file is not read here; that waits for the next
        /// template query.
        /// </summary>
        static void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            var path = e.FullPath;
            lock (s_watcherSyncRoot)
            {
                if (!s_pendingCustomViewsFilesToCreate.Contains(path))
                    s_pendingCustomViewsFilesToCreate.Add(path);
                m_LibraryVersion++;
            }
        }

        /// <summary>
        /// Removes the controls recorded for the slot from this menu item. Controls that are not in
        /// its Items collection are ignored by Remove.
        /// </summary>
        static void RemoveMenuControls(MenuItem menuItem, ViewType viewType)
        {
            var myControls = _controls[IndexOfViewType(viewType)];
            if (myControls == null)
                return;

            foreach (var control in myControls)
            {
                menuItem.Items.Remove(control);
            }
        }

        /// <summary>
        /// Maps Chart to 0 and HistoryGrid to 1. Every other type, IntelliScanGrid included, maps
        /// to 2.
        /// </summary>
        static int IndexOfViewType(ViewType viewType) { return viewType == ViewType.Chart ? 0 : viewType == ViewType.HistoryGrid ? 1 : 2; }

        /// <summary>
        /// Each queued template file is loaded if it still exists and removed from the library if
        /// not, which covers deletes and the old name of a rename. A failing file is logged and
        /// skipped; it is already out of the queue, so it is retried only after a new watcher
        /// event.
        /// </summary>
        static void LoadChangedTemplates()
        {
            foreach (var file in TakeChangedFiles(false))
            {
                try
                {
                    if (File.Exists(file))
                        TemplateManager.Instance.LoadUserTemplate(file);
                    else
                        TemplateManager.Instance.RemoveTemplate(file);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, string.Concat(ResourceStrings.Lookup(149515), file));
                }
            }
        }

        /// <summary>
        /// Tiled counterpart of LoadChangedTemplates, draining only tiled-extension paths.
        /// </summary>
        static void LoadChangedTiledTemplates()
        {
            foreach (var file in TakeChangedFiles(true))
            {
                try
                {
                    if (File.Exists(file))
                        TemplateManager.Instance.LoadTileTemplate(file);
                    else
                        TemplateManager.Instance.RemoveTileTemplate(file);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, string.Concat(ResourceStrings.Lookup(149578), file));
                }
            }
        }

        /// <summary>
        /// Under the lock, takes out and returns the pending paths whose extension matches,
        /// ignoring case. The returned list is a copy, so callers can iterate it after the lock is
        /// released while other paths stay queued.
        /// </summary>
        static IEnumerable<string> TakeChangedFiles(bool tiled)
        {
            lock (s_watcherSyncRoot)
            {
                var extension = tiled ? PathManager.Instance.TileTemplateExtension : PathManager.Instance.TemplateExtension;
                var files = s_pendingCustomViewsFilesToCreate.Where(x => string.Equals(Path.GetExtension(x), extension, StringComparison.OrdinalIgnoreCase)).ToList();
                foreach (var file in files)
                {
                    s_pendingCustomViewsFilesToCreate.Remove(file);
                }
                return files;
            }
        }

        /// <summary>
        /// Finds the view behind a chart, scan or grid view model, unwrapping an ObjectDataProvider
        /// through its ObjectInstance. It returns null for other objects or when a model or view is
        /// missing or not IPredictiveView.
        /// </summary>
        static IPredictiveView GetPredictiveView(object viewModel)
        {
            if (viewModel is ChartViewModel2 chartViewModel)
                return chartViewModel.ChartModel?.View as IPredictiveView;
            if (viewModel is IntelliScanViewModel scanViewModel)
                return scanViewModel.Model?.View as IPredictiveView;
            if (viewModel is GridViewModel gridViewModel)
                return gridViewModel.Model?.View as IPredictiveView;
            if (viewModel is ObjectDataProvider provider)
                return GetPredictiveView(provider.ObjectInstance);
            return null;
        }

        /// <summary>
        /// Returns a name with the type's suffix that no normal or tiled template of this type
        /// uses, with or without the suffix. The first try is the name as given. Further tries
        /// format the regex-trimmed base name with a counter starting at 1, so 1, 2 and so on are
        /// used until one is free.
        /// </summary>
        static string GetUniqueName(string name, ViewType type)
        {
            var candidate = name;
            var match = Regex.Match(name, ResourceStrings.Lookup(149689));
            if (match.Success)
                name = name.Remove(match.Index, match.Length).Trim();

            var counter = 1;
            var fullName = AppendViewSuffix(candidate, type);
            while (GetCurrentTemplates(candidate, type) != null || GetCurrentTemplates(fullName, type) != null ||
                   GetCurrentTiledTemplates(candidate, type) != null || GetCurrentTiledTemplates(fullName, type) != null)
            {
                candidate = string.Format(ResourceStrings.Lookup(106579), name, counter++);
                fullName = AppendViewSuffix(candidate, type);
            }
            return fullName;
        }

        /// <summary>
        /// Gives an empty view of the type for a template that has none yet, and throws
        /// ArgumentException for other types.
        /// </summary>
        static ISerializableView CreateDefaultView(ViewType type)
        {
            switch (type)
            {
                case ViewType.Chart:
                    return new Chart();
                case ViewType.HistoryGrid:
                    return new HistoryGrid();
                case ViewType.IntelliScanGrid:
                    return new IntelliScanGrid();
                default:
                    throw new ArgumentException(ResourceStrings.Lookup(149706));
            }
        }

        /// <summary>
        /// Finds the first template of the type whose name equals the argument exactly, case
        /// included, or returns null. Queued file changes are not loaded first.
        /// </summary>
        static Template GetCurrentTemplates(string template, ViewType viewType)
        {
            return TemplateManager.Instance.Templates.Where(x => CheckIfTemplated(x, viewType)).FirstOrDefault(x => x.Name == template);
        }

        /// <summary>
        /// Tiled counterpart, where the type comes from the name suffix.
        /// </summary>
        static TiledTemplate GetCurrentTiledTemplates(string template, ViewType viewType)
        {
            return TemplateManager.Instance.TiledTemplates.Where(x => CheckIfTemplated(x, viewType)).FirstOrDefault(x => x.Name == template);
        }

        /// <summary>
        /// Returns one fixed text for counts up to 20, and a text formatted with the count above
        /// that.
        /// </summary>
        static string HistoryItemsMenuHeader(int count)
        {
            if (count <= maxItemsPerColumnBeforeDividing)
                return ResourceStrings.Lookup(149820);

            return string.Format(ResourceStrings.Lookup(149851), count);
        }

        /// <summary>
        /// Builds the menu controls for one type: non-standard templates first, then a separator
        /// tagged with tag, then tiled templates. totalCount counts both kinds, submenu duplicates
        /// excluded.
        /// </summary>
        static List<Control> LoadCustomViewsMenuItems(ViewType viewType, string tag, out int totalCount)
        {
            // The second OrderBy is stable, so all favorites share one key and keep their name
            // order. Non-favorites are ordered by a prefix plus their name.
            var displayTemplates = GetSortedTemplates().Where(x => !x.IsStandardTemplate && CheckIfTemplated(x, viewType)).OrderBy(x => ToMenuItemHeader(x)).ToList();
            var displayTiledTemplates = GetSortedTiledTemplates().Where(x => CheckIfTemplated(x, viewType)).ToList();

            totalCount = displayTemplates.Count + displayTiledTemplates.Count;

            // Create a list to hold our new Controls
            List<Control> controls = new List<Control>();

            // Example: 12 templates give 9 direct items plus a submenu of all 12, so 10 controls.
            if (displayTemplates.Count > maxItemsPerTopLevelMenu)
            {
                controls.AddRange(displayTemplates.Take(maxItemsPerTopLevelMenu).Select(x => CreateTemplateMenuItem(x)));
                var subMenu = new MenuItem();
                subMenu.Header = string.Format(ResourceStrings.Lookup(149955), displayTemplates.Count);
                foreach (var item in displayTemplates.Select(x => CreateTemplateMenuItem(x)))
                {
                    subMenu.Items.Add(item);
                }
                controls.Add(subMenu);
            }
            else
            {
                controls.AddRange(displayTemplates.Select(x => CreateTemplateMenuItem(x)));
            }

            if (displayTiledTemplates.Count > 0)
            {
                // The separator is added only when normal template items came before it.
                if (controls.Count > 0)
                    controls.Add(new Separator { Tag = tag });

                if (displayTiledTemplates.Count > maxItemsPerTopLevelMenu)
                {
                    controls.AddRange(displayTiledTemplates.Take(maxItemsPerTopLevelMenu).Select(x => CreateTiledTemplateMenuItem(x)));
                    var subMenu = new MenuItem();
                    subMenu.Header = string.Format(ResourceStrings.Lookup(149982), displayTiledTemplates.Count);
                    foreach (var item in displayTiledTemplates.Select(x => CreateTiledTemplateMenuItem(x)))
                    {
                        subMenu.Items.Add(item);
                    }
                    controls.Add(subMenu);
                }
                else
                {
                    controls.AddRange(displayTiledTemplates.Select(x => CreateTiledTemplateMenuItem(x)));
                }
            }

            return controls;
        }

        /// <summary>
        /// Header is the name without its view suffix. Only favorites get the icon.
        /// </summary>
        static MenuItem CreateTemplateMenuItem(Template template)
        {
            var header = StripViewSuffix(template.Name) ?? "";
            return CreateSelectCustomViewItem(template, header, template.IsFavorite);
        }

        /// <summary>
        /// Header is the stripped name with the layout text placed between two resource texts.
        /// </summary>
        static MenuItem CreateTiledTemplateMenuItem(TiledTemplate template)
        {
            var header = string.Concat(StripViewSuffix(template.Name), ResourceStrings.Lookup(4498), template.Layout.ToString(), ResourceStrings.Lookup(4503));
            return CreateSelectCustomViewItem(template, header, template.IsFavorite);
        }

        /// <summary>
        /// Sort key for the menu. Every favorite returns the same text, so favorites are grouped,
        /// while other templates get a prefix plus their name.
        /// </summary>
        static string ToMenuItemHeader(TemplateBase template)
        {
            if (!template.IsFavorite)
                return string.Concat(ResourceStrings.Lookup(150019), template.Name);

            return ResourceStrings.Lookup(150022);
        }

        #endregion Implementation
    }
}
