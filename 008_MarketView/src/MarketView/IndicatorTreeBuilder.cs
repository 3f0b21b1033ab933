/*
 * Builds tree-view wrappers around the stored indicator entities, keeps them in step with that
 * store, and applies template settings to them. Indicators come from
 * ViewModelFunctions.GetAllIndicators(). Each is wrapped in a ViewIndicator and a
 * TreeViewIndicator under a given group, and items are bound to stored chart lines or grid columns
 * through ResetViewIndicatorItems. SaveIndicator pushes a wrapper's lines and columns into the
 * store and clears IsChanged. SaveAllIndicators goes the other way and rebuilds wrappers from the
 * store. LoadTemplateIndicators copies template settings, lines and columns onto matching wrappers
 * and saves each wrapper it changed before refreshing compute settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BusinessServer;
using DataModel;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;
#pragma warning disable 168

#pragma warning disable 219

namespace MarketView
{
    internal static class IndicatorTreeBuilder
    {
        /// <summary>
        /// Returns one bound wrapper per indicator that GetMatchingIndicators selects for the
        /// group's GroupType, in that order, or an empty list when nothing matches.
        /// </summary>
        public static List<TreeViewIndicator> CreateGroupTreeItems(TreeViewIndicatorGroup indicator)
        {
            List<Indicator> matchingIndicators = ViewModelFunctions.GetMatchingIndicators(ViewModelFunctions.GetAllIndicators(),
                                                                       indicator.GroupType);
            List<TreeViewIndicator> result = new List<TreeViewIndicator>();

            foreach (Indicator pIndicator in matchingIndicators)
            {
                TreeViewIndicator mIndicator = BuildTreeViewIndicator(indicator, pIndicator);
                result.Add(mIndicator);
            }

            return result;
        }

        public static List<TreeViewIndicator> CreateFilteredTreeItems(TreeViewIndicatorGroup indicator)
        {
            // The group type plays no part in the selection here: every indicator accepted by
            // ShouldAddUnmatchedItem is taken, and the group is used only as the parent of each
            // wrapper.
            List<Indicator> matchingIndicators =
                ViewModelFunctions.GetIndicators(ViewModelFunctions.GetAllIndicators())
                                  .Where(x => ViewModelFunctions.ShouldAddUnmatchedItem(x)).ToList();
            List<TreeViewIndicator> result = new List<TreeViewIndicator>();

            foreach (Indicator pIndicator in matchingIndicators)
            {
                TreeViewIndicator mIndicator = BuildTreeViewIndicator(indicator, pIndicator);
                result.Add(mIndicator);
            }

            return result;
        }

        private static TreeViewIndicator BuildTreeViewIndicator(TreeViewIndicatorGroup indicator, Indicator pIndicator)
        {
            // ResetViewIndicatorItems must run after construction, because it reads the wrapper's
            // IndicatorItems and stores lines and columns by item Id.
            TreeViewIndicator mIndicator = new TreeViewIndicator(new ViewIndicator(pIndicator), indicator);

            // Get matching Line for Chart
            ResetViewIndicatorItems(mIndicator);
            return mIndicator;
        }

        public static List<TreeViewIndicator> CreateLicensedTreeItems(TreeViewIndicatorGroup indicator)
        {
            // The bag is filled by a sequential loop, and bag enumeration order is unspecified, so
            // callers should not rely on the returned order matching the store's.
            ConcurrentBag<TreeViewIndicator> result = new ConcurrentBag<TreeViewIndicator>();
            // If the group is not licensed, an empty list is returned without looking at any
            // indicator. Otherwise each indicator must also pass its own license check.
            if (ViewIndicator.IsIndicatorGroupLicensed(indicator.GroupType))
            {
                foreach (
                    Indicator pIndicator in
                        ViewModelFunctions.GetAllIndicators()
                            .GetIndicatorsByGroupType(indicator.GroupType))
                {
                    if (ViewIndicator.IsIndicatorLicensed(pIndicator))
                    {
                        ViewIndicator mIndicator = new ViewIndicator(pIndicator);
                        // Items are built straight from the entity's items and attached. Unlike
                        // the other Create methods, no lines or columns are bound here.
                        var items = pIndicator.GetIndicatorItems().Select(x => new ViewIndicatorItem(x, mIndicator)).ToList();
                        mIndicator.SetItems(items);
                        TreeViewIndicator mTreeViewIndicator = new TreeViewIndicator(mIndicator, indicator);
                        result.Add(mTreeViewIndicator);
                    }
                }
            }

            return result.ToList();
        }

        /// <summary>
        /// checkSettings is handed to UpdateIndicatorRelatedEntities, and LoadTemplateIndicators
        /// passes false. IsChanged is cleared only after the update call returns, so an exception
        /// leaves the wrapper marked as changed.
        /// </summary>
        public static void SaveIndicator(TreeViewIndicator indicator, bool checkSettings = true)
        {
            Indicator entity = indicator.Indicator;
            // The line and column values are collected before either formula step runs, and these
            // are the lists written back to the store.
            List<Line> lines = indicator.EnumerateLines().Select(x => x.Value).ToList();
            List<Column> columns = indicator.EnumerateColumns().Select(x => x.Value).ToList();

            ViewModelFunctions.ConfigurePriceIndicatorBaseFormula(entity);
            ConfigureDisplayIndicatorBaseFormula(indicator);
            ViewModelFunctions.UpdateIndicatorRelatedEntities(ViewModelFunctions.GetAllIndicators(), entity, lines, columns,
                                                              checkSettings);
            indicator.IsChanged = false;
        }

        private static void ConfigureDisplayIndicatorBaseFormula(ViewIndicator indicator)
        {
            // Only AICore indicators are touched; any other indicator keeps its Include values as
            // they are.
            if (!indicator.IsAICore())
            {
                return;
            }

            indicator.IndicatorItems.ForEach(x =>
            {
                // An explicit Include that equals the item's default is reset to null, so only
                // real overrides are kept. For example, Include true with IncludeDefault true
                // becomes null, while Include false with IncludeDefault true stays false.
                if (x.IndicatorItem.Include.HasValue && x.IndicatorItem.Include.Value == x.IncludeDefault)
                {
                    x.IndicatorItem.Include = null;
                }
            });
        }

        // Update the view indicator items from Entity model
        public static void SaveAllIndicators(IEnumerable<TreeViewIndicator> indicators)
        {
            // Each wrapper is refilled from the stored indicator found by Abbreviation and CopyId.
            // Its lines and columns are rebound and IsChanged is cleared. Compute settings are
            // updated once, after all wrappers.
            foreach (TreeViewIndicator indicator in indicators)
            {
                Indicator entity = indicator.Indicator;

                ViewModelFunctions.ConfigurePriceIndicatorBaseFormula(entity);
                // Collections are cleared before Copy, and ResetViewIndicatorItems then refills
                // lines and columns from the store.
                indicator.ClearCollections();

                ViewIndicator viewObject = new ViewIndicator(ViewModelFunctions.GetAllIndicators().GetIndicator(entity.Abbreviation, entity.CopyId));
                indicator.Copy(viewObject);

                ResetViewIndicatorItems(indicator);

                // This call again uses entity, the object read before Copy ran.
                ViewModelFunctions.ConfigurePriceIndicatorBaseFormula(entity);
                indicator.IsChanged = false;
            }

            DataModelFunctions.UpdateComputeSettings();
        }

        /// <summary>
        /// Create a new TreeViewIndicator from the stored indicator of the given one,
        /// placed under the same parent group.
        /// </summary>
        /// <param name="indicator">The TreeView indicator that this Copy is based on. </param>
        /// <returns>TreeViewObject that is a Copy</returns>
        public static TreeViewIndicator CloneTreeItem(TreeViewIndicator indicator)
        {
            // The fresh view object comes from the store, not from the given wrapper, so unsaved
            // edits on the source are not carried into the clone. If the parent is not a
            // TreeViewIndicatorGroup, the as cast yields null.
            ViewIndicator viewObject = new ViewIndicator(ViewModelFunctions.GetAllIndicators().GetIndicator(indicator.Indicator.Abbreviation, indicator.Indicator.CopyId));

            TreeViewIndicator childIndicator = new TreeViewIndicator(viewObject, indicator.Parent as TreeViewIndicatorGroup);
            childIndicator.Copy(viewObject);
            ResetViewIndicatorItems(childIndicator);

            return childIndicator;
        }

        // Update the view indicator items from Entity model

        private static void ResetViewIndicatorItems(TreeViewIndicator indicator)
        {
            foreach (ViewIndicatorItem item in indicator.IndicatorItems)
            {
                // The lookup key combines the owner indicator with the item abbreviation. When the
                // store has no line or column for it, the wrapper's existing entry for that Id is
                // kept, and ViewModelObject takes whatever Find returns.
                string abbreviation = ViewModelFunctions.GetAbbreviation(indicator.Indicator, item.Abbreviation);
                if (item.IsChart)
                {
                    Line line = ViewModelFunctions.GetAllIndicators().GetLine(abbreviation);
                    if (line != null)
                    {
                        indicator.SetLine(item.Id, line);
                    }
                    item.ViewModelObject = indicator.FindLine(item.Id);
                }
                // An item that is both a chart item and a grid item ends with the column as its
                // ViewModelObject, because this branch runs second.
                if (item.IsHistoryGrid || item.IsIntelliscan)
                {
                    Column column = ViewModelFunctions.GetAllIndicators().GetColumn(abbreviation);
                    if (column != null)
                    {
                        indicator.SetColumn(item.Id, column);
                    }
                    item.ViewModelObject = indicator.FindColumn(item.Id);
                }
            }
        }

        public static void RemoveIndicatorCopy(TreeViewIndicator indicator)
        {
            // Only copies may be removed. An original throws before the store is touched.
            if (indicator.IsACopy == false) { throw new Exception("The indicator must be a copy to reset"); }

            Indicator entity = indicator.Indicator;

            ViewModelFunctions.GetAllIndicators().RemoveIndicator(entity);
        }

        internal static void LoadTemplateIndicators(Template lTemplate, params ViewType[] viewFilter)
        {
            IEnumerable<TreeViewIndicator> allIndicators = IndicatorCollectionViewModel.Instance.AllIndicators.Indicators;
            // The key uses an empty item part. ToDictionary throws if two indicators produce the
            // same key.
            Dictionary<string, TreeViewIndicator> settingsMap = allIndicators.ToDictionary(x => ViewModelFunctions.GetAbbreviation(x.Indicator, ""));
            // Placeholder items that match TripleCrossPlaceHolderAbbreviation are left out. The
            // key is the owner's abbreviation combined with the item abbreviation, and a duplicate
            // key throws.
            Dictionary<string, ViewIndicatorItem> indicatorItemMap = allIndicators.SelectMany(x => x.IndicatorItems)
                .Where(x => !string.Equals(x.Abbreviation, CalculateIndicator.TripleCrossPlaceHolderAbbreviation))
                .ToDictionary(x => ViewModelFunctions.GetAbbreviation(x.GetViewIndicator().Indicator, x.IndicatorItem.Abbreviation));
            // View types are processed in the order given. With no view types passed, only
            // UpdateComputeSettings runs.
            foreach (ViewType type in viewFilter)
            {
                ISerializableView template = lTemplate.GetTemplateViewFor(type);
                foreach (Indicator templateItem in template.GetIndicators().Where(x => settingsMap.ContainsKey(ViewModelFunctions.GetAbbreviation(x, ""))))
                {
                    TreeViewIndicator settings = settingsMap[ViewModelFunctions.GetAbbreviation(templateItem, "")];
                    Indicator entity = settings.Indicator;
                    // Name and Abbreviation are saved before CopySettings and restored after it,
                    // so a template cannot rename the indicator or move it to a different
                    // settingsMap key.
                    string name = entity.Name;
                    string abbreviation = entity.Abbreviation;
                    string label = settings.Label;
                    entity.CopySettings(templateItem);
                    entity.Name = name;
                    entity.Abbreviation = abbreviation;
                    // The items-changed notification is raised only when the label is the same
                    // after the copy.
                    if (string.Equals(label, settings.Label))
                    {
                        settings.NotifyItemsChanged();
                    }
                    // For each matched item, a Chart view copies ChartSettings; every other view
                    // type copies GridSettings.
                    foreach (IndicatorItem templateIndicatorItem in templateItem.GetIndicatorItems().Where(x => indicatorItemMap.ContainsKey(ViewModelFunctions.GetAbbreviation(templateItem, x.Abbreviation))))
                    {
                        IndicatorItem item = indicatorItemMap[ViewModelFunctions.GetAbbreviation(templateItem, templateIndicatorItem.Abbreviation)].IndicatorItem;
                        if (type == ViewType.Chart)
                        {
                            item.ChartSettings = templateIndicatorItem.ChartSettings;
                        }
                        else
                        {
                            item.GridSettings = templateIndicatorItem.GridSettings;
                        }
                    }
                }

                // The set records each owner once, for saving below. The template is tested
                // against three types and at most one branch runs. A template of none of these
                // types leaves the set empty.
                HashSet<TreeViewIndicator> changedIndicators = new HashSet<TreeViewIndicator>();
                Chart chart = template as Chart;
                IntelliScanGrid intelliScanGrid = template as IntelliScanGrid;
                HistoryGrid historyGrid = template as HistoryGrid;
                if (chart != null)
                {
                    // Only lines whose key matches a mapped item are applied.
                    // Other lines in the template are ignored.
                    foreach (Line line in chart.GetLines().Where(x => indicatorItemMap.ContainsKey(x.ItemKey)))
                    {
                        ViewIndicatorItem item = indicatorItemMap[line.ItemKey];
                        TreeViewIndicator owner = item.GetViewIndicator() as TreeViewIndicator;
                        owner.SetLine(item.Id, line);
                        if (!changedIndicators.Contains(owner))
                        {
                            changedIndicators.Add(owner);
                        }
                    }
                }
                else if (intelliScanGrid != null)
                {
                    foreach (Column column in intelliScanGrid.GetColumns().Where(x => indicatorItemMap.ContainsKey(x.ItemKey)))
                    {
                        ViewIndicatorItem item = indicatorItemMap[column.ItemKey];
                        TreeViewIndicator owner = item.GetViewIndicator() as TreeViewIndicator;
                        owner.SetColumn(item.Id, column);
                        if (!changedIndicators.Contains(owner))
                        {
                            changedIndicators.Add(owner);
                        }
                    }
                }
                else if (historyGrid != null)
                {
                    foreach (Column column in historyGrid.GetColumns().Where(x => indicatorItemMap.ContainsKey(x.ItemKey)))
                    {
                        ViewIndicatorItem item = indicatorItemMap[column.ItemKey];
                        TreeViewIndicator owner = item.GetViewIndicator() as TreeViewIndicator;
                        owner.SetColumn(item.Id, column);
                        if (!changedIndicators.Contains(owner))
                        {
                            changedIndicators.Add(owner);
                        }
                    }

                    // History grids also assign columns whose ItemKey starts with this resource
                    // string to that indicator's items by position. For example, with three such
                    // columns and five items, items 0 to 2 get columns 0 to 2, and items 3 and 4
                    // keep their columns because ElementAtOrDefault returns null.
                    List<Column> keyColumns = historyGrid.GetColumns().Where(x => x.ItemKey.StartsWith(ResourceStrings.Lookup(8117))).ToList();
                    TreeViewIndicator targetIndicator = settingsMap.ItemWithKeyOrDefault(ResourceStrings.Lookup(8117));
                    if (keyColumns.IsAny() && targetIndicator != null)
                    {
                        targetIndicator.IndicatorItems.ForEach((item, index) =>
                        {
                            Column column = keyColumns.ElementAtOrDefault(index);
                            if (column != null)
                            {
                                targetIndicator.SetColumn(item.Id, column);
                            }
                        });
                        if (!changedIndicators.Contains(targetIndicator))
                        {
                            changedIndicators.Add(targetIndicator);
                        }
                    }
                }

                // ApplyTemplate runs after lines and columns are set, for every matched template
                // indicator, not only for the changed ones.
                foreach (Indicator templateItem in template.GetIndicators().Where(x => settingsMap.ContainsKey(ViewModelFunctions.GetAbbreviation(x, ""))))
                {
                    ViewModelFunctions.ApplyTemplate(settingsMap[ViewModelFunctions.GetAbbreviation(templateItem, "")], lTemplate, true, true, true);
                }

                // Only owners recorded in the set are reset and saved, with checkSettings false.
                // Indicators changed only through CopySettings are not saved here.
                foreach (TreeViewIndicator changedIndicator in changedIndicators)
                {
                    changedIndicator.ResetColumns();
                    SaveIndicator(changedIndicator, false);
                }
            }
            // Compute settings are refreshed once, after every view type has been applied.
            DataModelFunctions.UpdateComputeSettings();
        }
    }
}
