using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Threading;
using DataModel;
using MarketView;
using Shared;
using ModelView.Models;
using ModelView.Properties;
using Slps.ProtectionAttributes;
using Utility;
using Utility.Helpers;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Container of lists of indicators which can be shown, displayed or directly worked on
    /// </summary>
    internal sealed class IndicatorCollectionViewModel : ObservableViewModel
    {
        /// <summary>
        /// Set by the constructor, so Instance returns whichever instance was constructed last, and
        /// null until one has been.
        /// </summary>
        private static IndicatorCollectionViewModel instance;

        private readonly IndicatorCollectionSubViewModel allIndicators;
        private readonly IndicatorCollectionSubViewModel favoriteIndicators;

        private Dictionary<string, TreeViewIndicator> indicatorsByAbbreviation = new Dictionary<string, TreeViewIndicator>();
        private Dictionary<(long indicator, string indicatorItem), TreeViewIndicator> indicatorsByIds = new Dictionary<(long indicator, string indicatorItem), TreeViewIndicator>();

        /// <summary>
        /// Initialises a new instance of the ModelView.ViewModels.IndicatorCollectionViewModel class.
        /// </summary>
        public IndicatorCollectionViewModel()
        {
            instance = this;

            this.allIndicators = new IndicatorCollectionSubViewModel();
            this.favoriteIndicators = new IndicatorCollectionSubViewModel();
            this.FavoriteIndicators.IsAlphabetical = true;

            // The lists are not filled here; they stay empty until application services raise
            // InitialiseCompleted.
            ApplicationServices.InitialiseCompleted += this.ApplicationServices_InitialiseCompleted;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static IndicatorCollectionViewModel Instance
        {
            get
            {
                return instance;
            }
        }

        public IndicatorCollectionSubViewModel AllIndicators
        {
            get
            {
                return this.allIndicators;
            }
        }

        public IndicatorCollectionSubViewModel FavoriteIndicators
        {
            get
            {
                return this.favoriteIndicators;
            }
        }

        /// <summary>
        /// Refreshes the indicators
        /// </summary>
        public void Refresh()
        {
            this.PopulateIndicators();
        }

        /// <summary>
        /// Updates modified indicators.
        /// </summary>
        public void UpdateIndicators(IEnumerable<TreeViewIndicator> indicators)
        {
            var indicatorsToUpdate = new List<TreeViewIndicator>();

            // Indicators whose abbreviation is not already known are skipped, and only the
            // existing entries are changed and saved, so this never adds new indicators.
            foreach (var indicator in indicators)
            {
                // If it already exists, update any changes
                if (indicatorsByAbbreviation.TryGetValue(indicator.Abbreviation, out var target))
                {
                    // The values are copied into the existing object rather than swapping objects,
                    // so the groups, favourites and both lookups that hold this object all see the
                    // change.
                    target.Copy(indicator);
                    indicatorsToUpdate.Add(target);
                }
            }

            IndicatorTreeBuilder.SaveAllIndicators(indicatorsToUpdate);
        }

        /// <summary>
        /// Gets a copy of an indicator
        /// </summary>
        public TreeViewIndicator ResolveIndicator(TreeViewIndicator original)
        {
            return IndicatorTreeBuilder.CloneTreeItem(original);
        }

        /// <summary>
        /// Determines whether the specified copy already exists in indicators.
        /// </summary>
        internal bool ContainsIndicator(ViewIndicator copy)
        {
            return this.AllIndicators.Indicators.Any(a => a.AbbreviationHash == copy.AbbreviationHash);
        }

        /// <summary>
        /// Get indicator by abbreviation
        /// </summary>
        public TreeViewIndicator GetIndicatorByAbbreviation(string abbreviation)
        {
            return this.indicatorsByAbbreviation.ItemWithKeyOrDefault(abbreviation);
        }

        /// <summary>
        /// Get indicator by index/item combo
        /// </summary>
        public TreeViewIndicator GetIndicatorById(long indicator, string indicatorItem)
        {
            return this.indicatorsByIds.ItemWithKeyOrDefault((indicator, indicatorItem));
        }

        /// <summary>
        /// Adds the indicator with the specified abbreviation to the favourites
        /// </summary>
        /// <param name="abbreviation">The abbreviation for the metric</param>
        public void AddFavorite(string abbreviation)
        {
            var indicators = this.AllIndicators.IndicatorGroups;
            var favourites = this.FavoriteIndicators.IndicatorGroups;

            // The indicator is not yet a favourite
            if (favourites.SelectMany(a => a.Indicators).Any(w => w.Abbreviation == abbreviation) == false)
            {
                var indicator = indicators.SelectMany(a => a.Indicators).FirstOrDefault(a => a.Abbreviation == abbreviation);

                if (indicator != null)
                {
                    // First throws if no group of the indicator's type is left in the All list.
                    var parentGroup = indicators.First(a => a.GroupType == indicator.GroupType);
                    var group = favourites.FirstOrDefault(a => a.Name == parentGroup.Name);

                    if (group == null)
                    {
                        // A new group for this type comes back already filled with that type's
                        // indicators. If it is empty the type has no indicators, so nothing is
                        // added. Otherwise it is cleared so it holds only favourites.
                        group = new TreeViewIndicatorGroup(parentGroup.GroupType);

                        if (group.Indicators.IsNone())
                        {
                            return;
                        }

                        group.Indicators.Clear();
                        favourites.Add(group);
                        // This subscribes only to the new group's indicator list. The groups
                        // collection was subscribed in PopulateIndicators, so removing indicators
                        // or groups from favourites saves them.
                        group.Indicators.CollectionChanged += this.Favorites_CollectionChanged;
                    }

                    group.Indicators.Add(indicator);

                    this.FavoriteIndicators.SaveFavoriteIndicators();
                }
            }

            // Redo the filter, otherwise the newly added indicators won't show in the view
            this.FavoriteIndicators.Filter = string.Empty;
        }

        /// <summary>
        /// Adds a copy of the specified indicator.
        /// </summary>
        /// <param name="indicatorViewModel">The indicator view model.</param>
        /// <param name="recreateCollection">if set to <c>true</c> the copy is added to the favourites.</param>
        internal void AddIndicator(TreeViewIndicator indicatorViewModel, bool recreateCollection)
        {
            // Update All indicators collection
            var allIndicator = this.allIndicators.Indicators.FirstOrDefault(a => a.Abbreviation == indicatorViewModel.Abbreviation && a.GroupType == indicatorViewModel.GroupType);

            // The copy is made only from an indicator present in All with the same abbreviation
            // and group type. Unknown or filtered-out indicators are ignored silently.
            if (allIndicator == null)
            {
                return;
            }

            // The labels already used in the group are passed along, presumably so the copy's
            // label can differ from them.
            var indicatorsPresent = this.allIndicators.Indicators.Where(a => a.GroupType == indicatorViewModel.GroupType).Select(w => w.Label).ToArray();

            // Create the item
            var viewIndicator = ViewIndicator.CreateIndicatorCopy(allIndicator, indicatorsPresent);

            var allIndicatorGroup = this.AllIndicators.IndicatorGroups.First(a => a.GroupType == allIndicator.GroupType);

            var indicatorViewModelCopy = new TreeViewIndicator(viewIndicator, allIndicatorGroup);

            // The same copy object goes into its type group and, when it qualifies, into the
            // seasonal and gauges groups, so one object is shared by every group it appears in.
            AddIndicatorViewModelToGroup(allIndicatorGroup, allIndicator, indicatorViewModelCopy);

            // Add to seasonal and gauges groups
            if (indicatorViewModelCopy.IsSeasonal())
            {
                if (this.AllIndicators.SeasonalGroup != null)
                {
                    AddIndicatorViewModelToGroup(this.AllIndicators.SeasonalGroup, allIndicator, indicatorViewModelCopy);
                }
            }

            if (indicatorViewModelCopy.HasGauge())
            {
                if (this.AllIndicators.GaugesGroup != null)
                {
                    AddIndicatorViewModelToGroup(this.AllIndicators.GaugesGroup, allIndicator, indicatorViewModelCopy);
                }
            }

            // Add to favourites
            if (recreateCollection)
            {
                this.AddFavorite(viewIndicator.Abbreviation);
            }

            // Lines and columns are copied from the source indicator before the copy is accepted
            // and saved, so the copy is saved with its own chart and grid settings.
            this.SetDataModelIndicator(indicatorViewModelCopy, allIndicator);

            // Add to the indicators dictionary too
            this.indicatorsByAbbreviation[viewIndicator.Abbreviation] = indicatorViewModelCopy;

            // Keyed by the indicator id and each item's abbreviation, so a copy that repeats a pair
            // already in the lookup replaces that entry.
            foreach (var item in indicatorViewModelCopy.IndicatorItems)
                this.indicatorsByIds[(indicatorViewModelCopy.Id, item.Abbreviation)] = indicatorViewModelCopy;

            // Ensure the copy is 'accepted'
            indicatorViewModelCopy.AcceptChanges();

            // Save the new indicator
            IndicatorTreeBuilder.SaveIndicator(indicatorViewModelCopy, true);

            // Repopulate the displayed indicators (the group and indicator itself have to be kept in sync)
            this.AllIndicators.NotifyDisplayIndicatorsChanged();

            // A fresh list is made for each collection so that the two selections never share one
            // list.
            var addedItems = new List<object>();
            addedItems.Add(indicatorViewModelCopy);
            this.AllIndicators.SetDisplayIndicatorsSelection(addedItems);

            // Repopulate favs collection (the group and indicator itself have to be kept in sync)
            this.FavoriteIndicators.NotifyDisplayIndicatorsChanged();

            addedItems = new List<object>();
            addedItems.Add(indicatorViewModelCopy);
            this.FavoriteIndicators.SetDisplayIndicatorsSelection(addedItems);
        }

        /// <summary>
        /// Adds the copy of an indicator right after the indicator it was cloned from.
        /// </summary>
        /// <param name="viewIndicatorGroup">The group to add the clone of another indicator to.</param>
        private static void AddIndicatorViewModelToGroup(TreeViewIndicatorGroup viewIndicatorGroup, TreeViewIndicator indicatorModelToClone, TreeViewIndicator indicatorModelCopy)
        {
            var index = viewIndicatorGroup.Indicators.IndexOf(indicatorModelToClone);

            // The copy goes right after its source. If the source is last, or is not in this group
            // (index -1), the copy goes at the end, so the two Add branches act the same.
            if (0 <= index && index < viewIndicatorGroup.Indicators.Count - 1)
            {
                viewIndicatorGroup.Indicators.Insert(index + 1, indicatorModelCopy);
            }
            else if (index == viewIndicatorGroup.Indicators.Count - 1)
            {
                viewIndicatorGroup.Indicators.Add(indicatorModelCopy);
            }
            else
            {
                viewIndicatorGroup.Indicators.Add(indicatorModelCopy);
            }
        }

        /// <summary>
        /// Set the datamodel indicators/indicator items for the copy of the viewmodel
        /// </summary>
        private void SetDataModelIndicator(TreeViewIndicator indicatorModelCopy, TreeViewIndicator indicatorModelClone)
        {
            // Runs over the source's items. Each item id is reused as the key for the copy's line
            // or column, so the copy mirrors the source one item at a time.
            foreach (var viewModel in indicatorModelClone.IndicatorItems)
            {
                var indicatorIndex = viewModel.Id;

                // Line may not exist for this indicator
                if (viewModel.IsChart)
                {
                    var line = indicatorModelClone.FindLine(indicatorIndex);

                    if (line != null)
                    {
                        // The new line is marked as a new record before Copy, and then takes the
                        // source's settings.
                        var newLine = new Line();
                        newLine.SavedState = SavedState.New;

                        newLine.Copy(line);

                        // The copied item link still points to the source indicator, so it is
                        // pointed at the copy's indicator instead.
                        newLine.ItemKey = IndicatorAbbreviationsHelper.FullAbbreviation(indicatorModelCopy.Indicator, viewModel.IndicatorItem);

                        newLine.AcceptChanges();

                        indicatorModelCopy.SetLine(indicatorIndex, newLine);
                    }
                }

                // Column may not exist for this indicator
                if (viewModel.IsHistoryGrid || viewModel.IsIntelliscan)
                {
                    var column = indicatorModelClone.FindColumn(indicatorIndex);

                    if (column != null)
                    {
                        var newColumn = new Column();
                        newColumn.SavedState = SavedState.New;

                        newColumn.Copy(column);

                        newColumn.ItemKey = IndicatorAbbreviationsHelper.FullAbbreviation(indicatorModelCopy.Indicator, viewModel.IndicatorItem);
                        
                        newColumn.AcceptChanges();

                        indicatorModelCopy.SetColumn(viewModel.Id, newColumn);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the indicator with the specified abbreviation
        /// </summary>
        internal void RemoveIndicator(string abbreviation)
        {
            var indicator = this.allIndicators.Indicators.FirstOrDefault(x => x.Abbreviation == abbreviation);

            if (indicator == null)
            {
                return;
            }

            // Kept here so the id key can still be removed from indicatorsByIds after the
            // indicator has left the groups.
            var indicatorModel = indicator.Indicator;

            this.AllIndicators.IndicatorGroups.First(a => a.GroupType == indicator.GroupType).Indicators.Remove(indicator);

            if (indicator.IsSeasonal())
            {
                if (this.AllIndicators.SeasonalGroup != null)
                {
                    this.AllIndicators.SeasonalGroup.Indicators.Remove(indicator);
                }
            }

            if (indicator.HasGauge())
            {
                if (this.AllIndicators.GaugesGroup != null)
                {
                    this.AllIndicators.GaugesGroup.Indicators.Remove(indicator);
                }
            }

            ApplicationServices.UpdateTreeViewIndicators(indicator);

            // This is called on the favourites sub view model while removing an indicator. Its
            // effect comes from code not shown here.
            this.FavoriteIndicators.AddIndicator(abbreviation);
            this.indicatorsByAbbreviation.Remove(abbreviation);
            foreach (var item in indicatorModel.GetIndicatorItems())
                this.indicatorsByIds.Remove((indicatorModel.Id, item.Abbreviation));

            IndicatorTreeBuilder.RemoveIndicatorCopy(indicator);

            // The selection is read before NotifyDisplayIndicatorsChanged rebuilds the display
            // list, so it can be put back after the rebuild.
            var selectedIndicators = this.AllIndicators.GetSelectionForIndicator(indicator);

            this.AllIndicators.NotifyDisplayIndicatorsChanged();

            this.AllIndicators.SetDisplayIndicatorsSelection(selectedIndicators);

            selectedIndicators = this.FavoriteIndicators.GetSelectionForIndicator(indicator);

            this.FavoriteIndicators.NotifyDisplayIndicatorsChanged();

            this.FavoriteIndicators.SetDisplayIndicatorsSelection(selectedIndicators);
        }

        /// <summary>
        /// Event raised when application services have completed their initialization.
        /// </summary>
        /// <param name="source">Object from which the event was raised</param>
        /// <param name="args">Any arguments</param>
        private void ApplicationServices_InitialiseCompleted(object source, EventArgs args)
        {
            // Load the actual indicator lists once the application has completed starting up
            DispatcherHelper.BeginInvokeOnUi(new Action(this.PopulateIndicators), DispatcherPriority.Background);
        }

        /// <summary>
        /// Populates the list of indicators shown in indicator selection dialogs
        /// </summary>
        [Feature("Execute")]
        private void PopulateIndicators()
        {
            // The AI core default licence check below needs the All list filled first, because it
            // finds the indicator there.
            this.Populate(this.allIndicators, false);

            this.FindAndSetDefaultChartLicense();

            // ToDictionary throws if two indicators share an abbreviation or an id and item pair,
            // which would stop the population from finishing.
            this.indicatorsByAbbreviation = this.AllIndicators.Indicators.ToDictionary(a => a.Abbreviation);
            this.indicatorsByIds = this.AllIndicators.Indicators.SelectMany(a => a.IndicatorItems.Select(i => (key: (a.Id, i.Abbreviation), indicator: a))).ToDictionary(x => x.key, x => x.indicator);

            // The gauge group goes at this index and the seasonal group right after it. The
            // post-increment keeps them in that order.
            int mostCapableListIndex = this.GetMostCapableIndicatorListIndex();

            // Setup gauge and seasonal groups
            var gaugeItems = this.CreateLimitedGroup(Shared.IndicatorGroupType.Gauges, a => a.HasGauge());

            if (gaugeItems != null)
            {
                this.AllIndicators.IndicatorGroups.Insert(mostCapableListIndex++, gaugeItems);
            }

            // Set even when the value is null, so a group left over from an earlier populate is
            // cleared. Add and Remove check these for null.
            this.AllIndicators.GaugesGroup = gaugeItems;

            var seasonalItems = this.CreateLimitedGroup(Shared.IndicatorGroupType.Seasonal, a => a.IsSeasonal());

            if (seasonalItems != null)
            {
                this.AllIndicators.IndicatorGroups.Insert(mostCapableListIndex, seasonalItems);
            }

            this.AllIndicators.SeasonalGroup = seasonalItems;

            ////////////////////////////////////////favourites
            this.FavoriteIndicators.IndicatorGroups.CollectionChanged -= this.Favorites_CollectionChanged;

            foreach (var item in this.FavoriteIndicators.IndicatorGroups)
            {
                item.Indicators.CollectionChanged -= this.Favorites_CollectionChanged;
            }

            this.Populate(this.favoriteIndicators, true);

            this.FavoriteIndicators.IndicatorGroups.CollectionChanged += this.Favorites_CollectionChanged;

            foreach (var item in this.FavoriteIndicators.IndicatorGroups)
            {
                item.Indicators.CollectionChanged += this.Favorites_CollectionChanged;
            }

            this.AllIndicators.NotifyIndicatorsChanged();
            this.FavoriteIndicators.NotifyIndicatorsChanged();
        }
        
        /// <summary>
        /// returns the index of the most capable list of indicators
        /// </summary>
        private int GetMostCapableIndicatorListIndex()
        {
            // Retrieve the lowest index of a group whose type is above 5, or the end of the list.
            return this.AllIndicators.IndicatorGroups.Select((a, index) => new { Grp = a.GroupType, Index = index }).Where(a => (int)a.Grp > 5).MinOrDefault(a => a.Index, this.AllIndicators.IndicatorGroups.Count);
        }

        /// <summary>
        /// Creates a group of the indicators that match the predicate
        /// </summary>
        private TreeViewIndicatorGroup CreateLimitedGroup(IndicatorGroupType groupType, Func<TreeViewIndicator, bool> predicate)
        {
            var group = new TreeViewIndicatorGroup(groupType);

            // ToList takes a snapshot of the matches before any are added, so adding to the new
            // group does not change what is being enumerated.
            foreach (var indicator in this.AllIndicators.Indicators.Where(predicate).ToList())
            {
                group.Indicators.Add(indicator);
            }

            // Remove indicators that cannot be shown
            if (group.Indicators.IsAny())
            {
                // The filtering can leave the group empty, so it is checked again below.
                this.AddAICoreToSpecialGroups(group);
            }

            // Only return the group if it has items in it
            if (group.Indicators.IsAny())
            {
                return group;
            }

            return null;
        }

        /// <summary>
        /// Sets the default chart license.
        /// </summary>
        private void FindAndSetDefaultChartLicense()
        {
            try
            {
                // Errors are only traced here, so a failed licence check never stops the
                // population. A missing AI core indicator ends the check early.
                var original = this.AllIndicators.Indicators.FirstOrDefault(a => a.IsAICore());

                if (original == null)
                {
                    return;
                }

                // If no item has this series index, item is null and DetermineLicensedState
                // throws, which the catch below traces.
                var item = original.IndicatorItems.FirstOrDefault(a => a.SeriesIndex == 4);

                this.DetermineLicensedState(original, IndicatorGroupType.FxRates, item, ResourceStrings.Lookup(110372));

                item = original.IndicatorItems.FirstOrDefault(a => a.SeriesIndex == 5);
                this.DetermineLicensedState(original, IndicatorGroupType.FxRates, item, ResourceStrings.Lookup(110381));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// Determines whether [the specified item] [can be displayed without being by licensed].
        /// </summary>
        /// <param name="indicator">The indicator.</param>
        /// <param name="item">The item.</param>
        private void DetermineLicensedState(ViewIndicator indicator, IndicatorGroupType type, ViewIndicatorItem item, string itemType)
        {
            // The default item counts as licensed only when the source indicator is found and is
            // licensed.
            var source = BusinessServer.IndicatorManager.Instance.GetIndicatorsByGroupType(type).FirstOrDefault(i => i.Abbreviation == itemType || i.GetIndicatorItems().Any(x => x.Abbreviation == itemType));

            // Check the default chart indicator is licensed
            item.IncludeDefault = source != null && ViewIndicator.IsIndicatorLicensed(source);

            if (item.IncludeDefault == false)
            {
                // If the default chart indicator is selected
                if (item.IndicatorItem.Include == true)
                {
                    // The Include == true test already means HasValue is true, so this nested
                    // check always passes.
                    if (item.IndicatorItem.Include.HasValue)
                    {
                        // Ensure it's not shown in Chart Setup, indicator Manager
                        item.IndicatorItem.Include = null;
                    }
                }
            }
            else
            {
                // If indicator is not currently shaded, shade it.
                if (item.IndicatorItem.Include != true)
                {
                    this.ShadeIndicator(indicator);
                }
            }
        }

        /// <summary>
        /// Make indicator shaded
        /// </summary>
        /// <param name="indicator">The indicator.</param>
        private void ShadeIndicator(ViewIndicator indicator)
        {
            // items is null when the indicator is null, and IsNone is expected to treat null as
            // none.
            var items = indicator?.IndicatorItems;

            if (items.IsNone())
            {
                return;
            }

            // SingleOrDefault throws if a series index appears more than once, and a missing index
            // gives null, so reading .Include then throws. All of indexes 0 to 5 must be present
            // exactly once.
            var geometryItem = items.SingleOrDefault(a => a.SeriesIndex == 0).Include;
            var optionsItem = items.SingleOrDefault(a => a.SeriesIndex == 1).Include;
            var modifierItem = items.SingleOrDefault(a => a.SeriesIndex == 2).Include;
            var historyItem = items.SingleOrDefault(a => a.SeriesIndex == 3).Include;
            var automationOutputItem = items.SingleOrDefault(a => a.SeriesIndex == 4).Include;
            var automationUnitItem = items.SingleOrDefault(a => a.SeriesIndex == 5).Include;

            var indicatorHasItemOptionChanges = optionsItem || modifierItem;

            indicator.Init(geometryItem, optionsItem, modifierItem, indicatorHasItemOptionChanges, historyItem, automationOutputItem, automationUnitItem);
        }

        /// <summary>
        /// Handles the event of a favourite being removed.
        /// </summary>
        private void Favorites_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Update the favourites when indicators are removed from the favourites treeview
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Groups removed from the favourites groups collection are unsubscribed so they
                // are not kept alive by the handler. Removed indicators fall through the type
                // check.
                foreach (var item in e.OldItems)
                {
                    if (item is ObservableCollection<TreeViewIndicator> group)
                    {
                        group.CollectionChanged -= this.Favorites_CollectionChanged;
                    }
                }

                this.favoriteIndicators.NotifyDisplayIndicatorsChanged();

                this.favoriteIndicators.SaveFavoriteIndicators();
            }
        }

        /// <summary>
        /// Populates the lists of indicators to show.
        /// </summary>
        /// <param name="subModel">The IndicatorCollectionSubViewModel to ppulate</param>
        /// <param name="fromFavorites">if set to <c>true</c> indicattors come from user favorites.</param>
        private void Populate(IndicatorCollectionSubViewModel subModel, bool fromFavorites)
        {
            var indicators = subModel.IndicatorGroups;

            // Clearing and refilling keeps the same collection instance, so bindings to
            // IndicatorGroups stay connected.
            indicators.Clear();

            foreach (var indicatorGroup in ViewIndicator.GetGroupsForPresentation().Where(ViewIndicator.IsIndicatorGroupLicensed))
            {
                var newIndicators = new TreeViewIndicatorGroup(indicatorGroup);

                // Empty groups skip the filtering, and any group left empty after filtering is not
                // added.
                if (newIndicators.Indicators.IsAny())
                {
                    this.AddAICoreToSpecialGroups(newIndicators);

                    // The favourites are filtered after the licence and copy filtering, so an
                    // unlicensed or hidden favourite never appears.
                    if (fromFavorites)
                    {
                        this.HandleIfFavorite(newIndicators);
                    }
                }

                if (newIndicators.Indicators.IsAny())
                {
                    indicators.Add(newIndicators);
                }
            }
        }

        /// <summary>
        /// Removes the indicators that are not user favourites
        /// </summary>
        /// <param name="indicatorGroup">The indicator group.</param>
        private void HandleIfFavorite(TreeViewIndicatorGroup indicatorGroup)
        {
            // Keep only the favourite indicators
            if (Settings.Default.FavoriteIndicators != null)
            {
                // A null setting means there are no favourites, so every group is emptied and then
                // left out by Populate.
                foreach (var fav in indicatorGroup.Indicators.Where(a => Settings.Default.FavoriteIndicators.Contains(a.Abbreviation) == false).ToList())
                {
                    indicatorGroup.Indicators.Remove(fav);
                }
            }
            else
            {
                indicatorGroup.Indicators.Clear();
            }
        }

        /// <summary>
        /// Filters the grouping for UI using roles and licenses
        /// </summary>
        /// <param name="indicatorGroup">The indicator group.</param>
        private void AddAICoreToSpecialGroups(TreeViewIndicatorGroup indicatorGroup)
        {
            // Remove unlicensed indicators
            foreach (var unlicensed in indicatorGroup.Indicators.WhereNot(ViewIndicator.IsIndicatorLicensed).ToList())
            {
                indicatorGroup.Indicators.Remove(unlicensed);
            }

            // Only Zalvefen plus users see indicator copies.
            if (ApplicationContext.Instance.IsZalveFenPlus == false)
            {
                foreach (var indicatorCopy in indicatorGroup.Indicators.Where(a => a.IsACopy).ToList())
                {
                    indicatorGroup.Indicators.Remove(indicatorCopy);
                }
            }

            // Remove the indicators that cannot be show in the standard UI (charts/grids).
            foreach (var copy in indicatorGroup.Indicators.Where(a => a.IsChart == false && a.IsHistoryGrid == false && a.IsIntelliScan == false).ToList())
            {
                indicatorGroup.Indicators.Remove(copy);
            }
        }
    }
}
