using System;
using System.Collections.Generic;
using System.Linq;

namespace MarketView
{
    /// <summary>
    /// Tiled or Tabled entry list.
    /// </summary>
    internal sealed class CustomViewManager : ObservableViewModel
    {
        /// <summary>
        /// All displayed (or atleast could be displayed) entries for Table view
        /// </summary>
        private List<CustomViewEntry> _allEntries;
        /// <summary>
        /// Filtered entryies for Table view
        /// </summary>
        private List<CustomViewEntry> _entries;
        /// <summary>
        /// Selected entry for Table view
        /// </summary>
        private CustomViewEntry _selected;

        /// <summary>
        /// All displayed (or atleast could be displayed) entries for Tile view
        /// </summary>
        private List<TiledTemplateItem> _allTiledEntries;
        /// <summary>
        /// Filtered entryies for Tile view
        /// </summary>
        private List<TiledTemplateItem> _tiledEntries;
        /// <summary>
        /// Selected entry for Tile view
        /// </summary>
        private TiledTemplateItem _selectedTiled;

        /// <summary>
        /// Should hidden items be displayed?
        /// </summary>
        private bool _showHidden;

        /// <summary>
        /// Are we in Tiled or Table view?
        /// </summary>
        private bool _isTiled;
        /// <summary>
        /// View type such as template view.
        /// </summary>
        private readonly Shared.ViewType _myViewType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewType">View type such as Template...</param>
        public CustomViewManager(Shared.ViewType viewType)
        {
            // The view type must be set before the lists are built, because AllowEntry and
            // AllowTiledEntry filter by it.
            _myViewType = viewType;

            // Load all possible entries (that are not hidden) based on helper function.
            // These are not yet filtered nor shown. Is done only the first time.
            refreshEntryList();
            // Filter hidden for current view. Affects Table view mode
            refreshEntries(e => true);

            // Load all possible tiled entries (that are not hidden) based on helper function.
            // These are not yet filtered nor shown. Is done only the first time.
            ReloadTiledEntries();
            // Show all tiled entries. Affects Tiled view mode
            refreshTiledEntries(e => true);

            // Runs after both lists exist, following the same order as ApplyEntryFilter and
            // ApplyTiledEntryFilter.
            ViewManager.LoadFavorites();
        }

        /// <summary>
        /// View type such as template view.
        /// </summary>
        public Shared.ViewType CustomViewsType => _myViewType;

        /// <summary>
        /// List of currently displayed entries
        /// </summary>
        public IEnumerable<CustomViewEntry> Entries => _entries;
        /// <summary>
        /// List of currently displayed tiled entries
        /// </summary>
        public IEnumerable<TiledTemplateItem> TiledEntries => _tiledEntries;

        /// <summary>
        /// All possible entries, used for refreshing the main list
        /// </summary>
        public IEnumerable<CustomViewEntry> AllEntries => _allEntries;
        /// <summary>
        /// All possible tiled entries, used for refreshing the main list
        /// </summary>
        public IEnumerable<TiledTemplateItem> AllTiledEntries => _allTiledEntries;

        /// <summary>
        /// Selected Table entry
        /// </summary>
        public CustomViewEntry Selected
        {
            get { return _selected; }
            set
            {
                // HasSelection reads _selected, so it is notified together with Selected.
                _ = SetPropertyWithDependents(ref _selected, value, new[] { nameof(Selected), nameof(HasSelection) });
            }
        }
        /// <summary>
        /// Selected Tiled entry
        /// </summary>
        public TiledTemplateItem SelectedTiled
        {
            get { return _selectedTiled; }
            set
            {
                // HasSelection reads _selectedTiled, so it is notified together with
                // SelectedTiled.
                _ = SetPropertyWithDependents(ref _selectedTiled, value, new[] { nameof(SelectedTiled), nameof(HasSelection) });
            }
        }

        /// <summary>
        /// Does Tiled or Table view have selected item?
        /// </summary>
        public bool HasSelection => _isTiled && _selectedTiled != null || !_isTiled && _selected != null;

        /// <summary>
        /// Show hidden items?
        /// </summary>
        public bool ShowHidden
        {
            get { return _showHidden; }
            set
            {
                // Save the selection to restore it. Filtering Changes its index wrongly.
                CustomViewEntry restoreSelection = Selected;
                // If the value does not change, SetProperty returns false and the selection stays
                // cleared.
                Selected = null; // Deselect in command (need initiated change) so name and others are updated!

                // Toggle quick filter, show or hide hidden items.
                if (SetProperty(ref _showHidden, value, nameof(ShowHidden)))
                {
                    // Note: OnPropertyChanged happens before the next command, we need to take selection back.
                    Selected = null;
                    // Refresh list of shown entries with all avaiable entries and ... (type)
                    refreshEntries(e => e == restoreSelection); // ... re-select the item again
                }
            }
        }

        /// <summary>
        /// Tiled or Table view?
        /// </summary>
        public bool IsTiled
        {
            get { return _isTiled; }
            set
            {
                // HasSelection changes meaning with the mode, so a mode switch must notify it even
                // when neither selection changes.
                _ = SetPropertyWithDependents(ref _isTiled, value, new[] { nameof(IsTiled), nameof(HasSelection) });
            }
        }


        /// <summary>
        /// Try to delete the selected item and select the next item for Table or Tiled view mode.
        /// </summary>
        internal void SelectNeighbour()
        {
            if (IsTiled)
            {
                // The neighbour comes from the full tiled list. IndexOf below zero means there is
                // no selection, or it is no longer in the list, so nothing is deleted.
                int index = _allTiledEntries.IndexOf(SelectedTiled);

                if (index < 0)
                    return;

                string indexName = null;

                // Pick the neighbour's name before deleting, because the reload after a delete
                // builds new item objects, so only the name can find it again. With three entries
                // and the third selected, this takes the first; with a single entry, indexName
                // stays null and nothing is selected afterwards.
                if (index < _allTiledEntries.Count() - 1)
                {
                    // Entry following the new / current 
                    indexName = _allTiledEntries.ElementAt(index + 1).Name;
                }
                else if (_allTiledEntries.Count() > 1)
                {
                    // First entry in the list
                    indexName = _allTiledEntries.ElementAt(0).Name;
                }

                if (ViewManager.TryDeleteTiledTemplate(SelectedTiled.Name, CustomViewsType))
                {
                    ApplyTiledEntryFilter(indexName);
                }
            }
            else
            {
                // The neighbour comes from _allEntries, which includes hidden entries. If the next
                // entry is hidden and ShowHidden is off, it is not in _entries and the selection
                // ends up empty.
                int index = _allEntries.IndexOf(Selected);

                if (index < 0)
                    return;

                string indexName = null;

                // With three entries and the third selected, this takes the first; with a single
                // entry, indexName stays null and nothing is selected after the delete.
                if (index < _allEntries.Count() - 1)
                {
                    // Entry following the new / current 
                    indexName = _allEntries.ElementAt(index + 1).Name;
                }
                else if (_allEntries.Count() > 1)
                {
                    // First entry in the list
                    indexName = _allEntries.ElementAt(0).Name;
                }

                // The list is reloaded only when the delete succeeds; otherwise the current
                // selection and lists stay unchanged.
                if (ViewManager.TryDeleteTemplate(Selected.Name, CustomViewsType))
                {
                    ApplyEntryFilter(indexName);
                }
            }
        }

        /// <summary>
        /// Refreshes the list of entries and selects the 'restoreSelectName' item.
        /// </summary>
        /// <param name="restoreSelectName">Name of the item to select</param>
        internal void ApplyEntryFilter(string restoreSelectName)
        {
            // The entries are rebuilt as new objects, so the old selection is dropped first and
            // re-found by name rather than by reference.
            Selected = null; // Deselect in command (need initiated change) so name and others are updated!

            // Update the list of shown entries...
            refreshEntryList();
            // Refresh list of shown entries with all avaiable entries and ... (type)
            refreshEntries(e => e.Name == restoreSelectName); // ... re-select the item again

            ViewManager.LoadFavorites();
        }

        /// <summary>
        /// Refreshes list of tiled entries and selects the 'restoreSelectName' item.
        /// </summary>
        /// <param name="restoreSelectName">Name of the item to select</param>
        internal void ApplyTiledEntryFilter(string restoreSelectName)
        {
            // The tiled entries are rebuilt as new objects, so the old selection is dropped and
            // re-found by name.
            SelectedTiled = null;

            // Update the list of shown entries...
            ReloadTiledEntries();
            // Refresh list of shown entries with all avaiable entries and ... (type)
            refreshTiledEntries(e => e.Name == restoreSelectName); // ... re-select the item again

            ViewManager.LoadFavorites();
        }

        /// <summary>
        /// Rebuild the list of possible entries for Table view. Filter them by default
        /// state. Does not refresh the tiled entries.
        /// </summary>
        private void refreshEntryList()
        {
            // Each call replaces the list with new CustomViewEntry objects, so references held
            // from before no longer match by reference.
            _allEntries = ViewManager.GetSortedTemplates().Where(a => AllowEntry(a, _myViewType)).Select(
                e => new CustomViewEntry(e)).ToList();

            foreach (CustomViewEntry t in _allEntries)
                t.CopyFrom(this);
        }

        /// <summary>
        /// Rebuild the list of possible entries for Tiled view. Filter them by default
        /// state. Does not refresh the table entries.
        /// </summary>
        private void ReloadTiledEntries()
        {
            // Each call replaces the list with new TiledTemplateItem objects, so references held
            // from before no longer match by reference.
            _allTiledEntries = ViewManager.GetSortedTiledTemplates().Where(a=>AllowTiledEntry(a, _myViewType)).Select(
                e => new TiledTemplateItem(e)).ToList();

            foreach (TiledTemplateItem t in _allTiledEntries)
            {
                t.PopulateFrom(this);
            }
        }

        /// <summary>
        /// Filters possible Table entries and selects the first one matching 'filter'
        /// </summary>
        /// <param name="filter">Condition of the Table entry to select</param>
        private void refreshEntries(Func<CustomViewEntry, bool> filter)
        {
            // Copy all entries, filter if hidden should no be shown.
            _entries = _allEntries.Where(a => ShowHidden || !a.IsHidden).ToList();

            // Select if if found. Empty list means no selection.
            _selected = _entries.FirstOrDefault(filter);
            // Tell UI control bindings that properties have changed.
            OnPropertyChangedEx(nameof(Entries), nameof(Selected), nameof(HasSelection));
        }

        /// <summary>
        /// Copies possible Tiled entries and selects the first one matching 'filter'
        /// </summary>
        /// <param name="filter">Condition of the Tiled entry to select</param>
        private void refreshTiledEntries(Func<TiledTemplateItem, bool> filter)
        {
            // Copy all entries
            _tiledEntries = _allTiledEntries.ToList();

            // Select if if found. Empty list means no selection.
            _selectedTiled = _tiledEntries.FirstOrDefault(filter);
            // Tell UI control bindings that properties have changed.
            OnPropertyChangedEx(nameof(TiledEntries), nameof(SelectedTiled), nameof(HasSelection));
        }

        /// <summary>
        /// Tells item to save its view so it can be re-opened
        /// </summary>
        internal void SaveSelection()
        {
            // Only the selection of the active mode is saved; the other mode's selection is left
            // untouched. SaveView runs before the change is stored, so the stored item holds the
            // updated view.
            if (IsTiled && SelectedTiled != null)
            {
                SelectedTiled.IsFavorite = !SelectedTiled.IsFavorite;
                SelectedTiled.SaveView();
                ViewManager.SaveTiledTemplateChange(this, SelectedTiled.Name, SelectedTiled);
            }
            // Not an else branch, but IsTiled cannot be true and false at once, so at most one
            // save runs.
            if (!IsTiled && Selected != null)
            {
                Selected.IsFavorite = !Selected.IsFavorite;
                Selected.SaveView();
                ViewManager.SaveTemplateChange(this, Selected.Name, Selected);
            }
        }

        /// <summary>
        /// Only allow templates in template view
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private bool AllowEntry(DataModel.Template template, Shared.ViewType viewType)
        {
            return ViewManager.CheckIfTemplated(template, viewType);
        }
        /// <summary>
        /// Only allow templates in template view
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private bool AllowTiledEntry(DataModel.TiledTemplate template, Shared.ViewType viewType)
        {
            return ViewManager.CheckIfTemplated(template, viewType);
        }
    }
}
