/*
 * Builds the view objects behind a chart display. Chart lines and IntelliScan or history-grid
 * columns are made for each indicator item, and each takes its visibility from the entry with the
 * same item key already on the chart or grid. It also builds indicator groups for a filter tree,
 * sorted by group type and id, with one entry per shown item. Each group's indicator and each
 * custom line is wired to a handler that marks indicators dirty, and the Detach methods
 * unsubscribe that handler and start fresh lists. The group whose indicator has base code one is
 * padded to three entries, and COREWGT items in the AI core group have their format strings and
 * rounding trimmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ModelView.Models;
using Shared;
using Utility.Helpers;
using DataModel;

namespace MarketView
{
    internal sealed partial class ChartDisplayState : BusyTracker
    {
        #region Methods

        #region Chart Methods

        /// <summary>
        /// Builds a new line for every indicator item, carries over IsVisible from the chart line
        /// with the same item key, and stores the line on the item. Seasonality items of a primary-base
        /// indicator get no line and their previous view object is cleared.
        /// </summary>
        void AssignLines(IEnumerable<ViewIndicator> indicators, DataModel.Chart chart, bool resetPropChangeHandler)
        {
            foreach (var viewIndicator in indicators)
            {
                foreach (var viewIndicatorItem in viewIndicator.IndicatorItems)
                {
                    if (IndicatorHelpers.IsPrimaryBase(viewIndicator) && viewIndicatorItem.Abbreviation == Shared.Constants.SEASONALITY_IND_ITEM_ABBREV) { viewIndicatorItem.ViewModelObject = null; continue; }
                    var line = CreateLine(viewIndicatorItem.Parent, viewIndicatorItem);
                    // If chart or its Lines is null, nothing matches and the line keeps the
                    // visible state set by CreateLine.
                    var curLine = chart?.Lines?.FirstOrDefault(l => l.ItemKey == line.ItemKey);
                    if (curLine != null) line.IsVisible = curLine.IsVisible;

                    if (resetPropChangeHandler)
                    {
                        // CreateLine always starts a line highlighted, so only a reset pass leaves
                        // new lines unhighlighted.
                        if (line.IsHighlighted == true) line.IsHighlighted = false;
                    }
                    viewIndicatorItem.ViewModelObject = line;
                }
            }
        }

        /// <summary>
        /// Lines lose their highlight and columns are hidden; items whose view object is neither
        /// are left as they are.
        /// </summary>
        void ResetItemHighlights(TreeViewIndicator vi)
        {
            foreach (var vii in vi.IndicatorItems)
            {
                var line = vii.ViewModelObject as Line;
                if (line != null) line.IsHighlighted = false;
                var col = vii.ViewModelObject as Column;
                if (col != null) col.IsVisible = false;
            }
        }
        #endregion

        #region IntelliScan Methods

        void ApplyIntelliScanColumns(IEnumerable<ViewIndicator> indicators, IntelliScanGrid isGrid)
        {
            foreach (var viewIndicator in indicators)
            {
                // The indicator's IsActive is cleared first, and each item's IsActive is set only
                // when the grid has a matching column; otherwise the item keeps its old value
                // while its column stays visible.
                viewIndicator.IsActive = null;
                foreach (var viewIndicatorItem in viewIndicator.IndicatorItems)
                {
                    var col = CreateColumn(viewIndicatorItem.Parent, viewIndicatorItem);

                    // Hiding an indicator will still retain the active status in IS Grid
                    var gridCol = isGrid.GetColumns().FirstOrDefault(c => c.ItemKey == col.ItemKey);
                    if (gridCol != null)
                    {
                        col.IsVisible = gridCol.IsVisible;
                        viewIndicatorItem.IsActive = col.IsVisible;
                    }
                    viewIndicatorItem.ViewModelObject = col;
                }
            }
        }
        #endregion

        #region History Grid Methods

        void ApplyHistoryColumns(IEnumerable<ViewIndicator> indicators, DataModel.HistoryGrid hisGrid)
        {
            foreach (var viewIndicator in indicators)
            {
                viewIndicator.IsActive = null;
                foreach (var viewIndicatorItem in viewIndicator.IndicatorItems)
                {
                    var col = CreateColumn(viewIndicatorItem.Parent, viewIndicatorItem);

                    // Same matching as the IntelliScan pass: GetColumns is called once per item,
                    // and an unmatched key leaves the column visible.
                    var gridCol = hisGrid.GetColumns().FirstOrDefault(c => c.ItemKey == col.ItemKey);
                    if (gridCol != null)
                    {
                        col.IsVisible = gridCol.IsVisible;
                        viewIndicatorItem.IsActive = col.IsVisible;
                    }
                    viewIndicatorItem.ViewModelObject = col;
                }
            }
        }

        #endregion

        #region Other Methods

        Column CreateColumn(ViewIndicator vi, ViewIndicatorItem vii)
        {
            var col = new Column() { HistoryGrid = true };
            // Lines and columns share this key for the same item, and every visibility carry-over
            // in this file matches on it.
            col.ItemKey = vi.Indicator.FullAbbreviation(vii.IndicatorItem);
            col.IsVisible = true;
            col.DataKey = string.Empty;
            return col;
        }

        Line CreateLine(ViewIndicator vi, ViewIndicatorItem vii)
        {
            var line = new Line();
            line.ItemKey = vi.Indicator.FullAbbreviation(vii.IndicatorItem);
            line.IsVisible = true;
            line.IsHighlighted = true;
            line.DataKey = string.Empty;
            return line;
        }

        void DetachGroupHandlers()
        {
            // The list is replaced rather than cleared, so any other holder of the old list keeps
            // its contents.
            foreach (var ind in groups)
            {
                ind.Indicator.PropertyChanged -= OnModelPropertyChanged;
            }

            groups = new List<IndicatorGroup>();
        }

        void DetachLineHandlers()
        {
            foreach (var lin in lineGroups)
            {
                lin.Line.PropertyChanged -= OnModelPropertyChanged;
            }

            lineGroups = new List<CustomLineWrapper>();
        }

        /// <summary>
        /// select maps each input to the indicator the group holds, and where filters which items
        /// become entries.
        /// </summary>
        void BuildGroups<A>(IEnumerable<A> indicators, Func<A, A> select, Func<ViewIndicatorItem, bool> where, bool resetPropChangeHandler)
            where A : ViewIndicator
        {
            // Cleared so that only a base-code-one indicator from this pass becomes active; if
            // several match, the last one in sort order wins.
            activeIndicator = null;

            foreach (var item in indicators.OrderBy(i => i.GroupType).ThenBy(i => i.IndicatorId))
            {
                var tempIndicator = select(item);

                if (resetPropChangeHandler)
                {
                    tempIndicator.IsChanged = true;
                    tempIndicator.IsRecalculate = true;
                }

                // Copies without a label get one generated from the indicator id and copy id; a
                // label that is already set is kept.
                if ((tempIndicator.Indicator).CopyId != null)
                {
                    if ((tempIndicator.Indicator).Label == null)
                    {
                        (tempIndicator.Indicator).Label = ViewIndicator.GetIndicatorCopyLabel(tempIndicator.IndicatorId, (tempIndicator.Indicator).CopyId);
                    }
                }

                var items = BuildItemEntries<A>(tempIndicator, where);
                // Every call subscribes again, so DetachGroupHandlers must remove earlier
                // subscriptions before groups are rebuilt.
                tempIndicator.PropertyChanged += OnModelPropertyChanged;

                var treeItem = new IndicatorGroup { Name = item.TranslatedName, Indicator = tempIndicator, Items = items };

                if (IndicatorHelpers.IsBaseCodeOne(tempIndicator)) { activeIndicator = treeItem; PadRootGroupItems(); }

                if (tempIndicator.IsAICore()) { aiCoreGroup = treeItem; UpdateAICoreItems(); }

                groups.Add(treeItem);
            }
        }

        public void PadRootGroupItems()
        {
            // Only the active root group is padded.
            if (activeIndicator == null) { return; }

            // Each added entry takes the indicator item at index Count - 1. With one entry, items
            // 0 and 1 are added, so at least one entry must already exist.
            while (activeIndicator.Items.Count < 3)
            {
                var lastItemInList = new FormFilterEntry()
                {
                    HiddenEntry = false,
                    Indicator = activeIndicator.Indicator,
                    IndicatorItem = activeIndicator.Indicator.IndicatorItems[activeIndicator.Items.Count - 1]
                };
                activeIndicator.Items.Add(lastItemInList);
            }

            // Each entry is then realigned to the indicator item at its own position, overriding
            // the Flags/Ordinal order from BuildItemEntries. The indicator needs at least as many
            // items as there are entries.
            for (int i = 0; i < activeIndicator.Items.Count; ++i)
            {
                var itemInList = activeIndicator.Items[i];
                var indicatorItem = activeIndicator.Indicator.IndicatorItems[i];

                itemInList.IndicatorItem = indicatorItem;
                itemInList.HiddenEntry = (indicatorItem.Flags == 0);
                itemInList.Name = indicatorItem.Name;
                itemInList.Notify(nameof(itemInList.Name));
            }
            activeIndicator.Notify(nameof(activeIndicator.Name));
        }

        public void UpdateAICoreItems()
        {
            try
            {
                // Nothing is done without a group that has entries.
                if (aiCoreGroup == null || aiCoreGroup.Items == null || aiCoreGroup.Items.Count == 0) return;

                var anyChanged = false;

                var ind = aiCoreGroup?.Indicator?.IndicatorItems?.Where(i => i.Abbreviation == "COREWGT");

                if (LinqHelper.IsNone(ind)) return;

                LinqHelper.ForEach(ind, i =>
                {
                    // Set for any matched item, even one whose format string is left untouched
                    // below.
                    if (!anyChanged) anyChanged = true;
                    try
                    {
                        // This counts the characters after the first '.'. For example, "0.##" has
                        // length 4 and its dot at index 1, which gives 2.
                        var decimalPlaces = i.FormatString.Contains(".") ? i.FormatString.Length - i.FormatString.IndexOf('.') - 1 : 0;
                        if (decimalPlaces == 0) return;

                        // A format ending in ".#" has every ".#" removed; otherwise the last two
                        // characters are cut, so "0.##" becomes "0.".
                        if (i.FormatString.EndsWith(".#")) i.FormatString = i.FormatString.Replace(".#", "");
                        else i.FormatString = i.FormatString.Substring(0, i.FormatString.Length - ".#".Length);

                        // The format string is already shortened here even when the tag is not an
                        // IndicatorTag4.
                        if (!(i.Tag is IndicatorTag4 tag4)) return;

                        // One decimal place maps to -1 and more map to -2, so "0.##" gets -2.
                        tag4.Rounding = decimalPlaces == 1 ? -1 : -2;
                    }
                    catch (Exception e)
                    {
                        // A failing item is logged and the remaining items are still processed.
                        Logger.LogError("Error occured while updating labels with FormatStrings", e);
                    }
                });

                // The group is notified once after all items, so the tree refreshes its labels.
                if (anyChanged) aiCoreGroup.Notify(nameof(aiCoreGroup.Name));
            }
            catch (Exception e)
            {
                Logger.LogError("Error Occured while Setting CoreW FormatString Correctly & Making CORE_VIS Visible", e);
            }
        }

        static List<FormFilterEntry> BuildItemEntries<A>(A indicator, Func<ViewIndicatorItem, bool> where)
            where A : ViewIndicator
        {
            // Only items with CanShow true that pass the filter are kept. They are sorted by Flags
            // ascending and then by Ordinal, and items with zero Flags are marked hidden.
            return indicator.IndicatorItems
                .Where(ii => ii.CanShow == true && where(ii))
                .OrderBy(ii => ii.Flags).ThenBy(ii => ii.Ordinal)
                .Select(ii => new FormFilterEntry
                {
                    Indicator = indicator,
                    IndicatorItem = ii,
                    HiddenEntry = ii.Flags == 0L,
                    Name = ii.Name,
                }).ToList();
        }

        /// <summary>
        /// Lines are appended in name order without clearing lineGroups, so DetachLineHandlers must
        /// run before a reload to avoid duplicates and leftover subscriptions.
        /// </summary>
        void LoadCustomLines(ChartViewModel2 _settings)
        {
            foreach (var csl in _settings.CustomLines.OrderBy(l => l.Name))
            {
                var line = new CustomLineWrapper { Name = csl.Name, Line = new CustomLine2(csl, false) };
                line.Line.PropertyChanged += OnModelPropertyChanged;
                lineGroups.Add(line);
            }
        }

        void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change on a subscribed indicator or custom line marks indicators dirty,
            // whatever property changed.
            MarkIndicatorsDirty();
        }

        bool CanRenderFont(FontFamily fontFamily)
        {
            try
            {
                // Only the first typeface that yields a glyph typeface decides the result: symbol
                // fonts return false, and other fonts return true.
                foreach (Typeface typeFace in fontFamily.GetTypefaces())
                {
                    GlyphTypeface glyph;
                    if (typeFace.TryGetGlyphTypeface(out glyph) == true)
                    {
                        return !glyph.Symbol;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "No glyph for specified font family:");
                // Any failure while reading typefaces is logged and treated as not renderable.
                return false;
            }
            // A family where no typeface yields a glyph typeface is still treated as renderable.
            return true;
        }

        internal static bool HasChartSeries(ViewIndicatorItem item)
        {
            // True only for chart items that ResourceLookup finds a style for.
            if (item.IsChart)
            {
                return ResourceLookup.GetIndicatorStyle(item) != null;
            }
            return false;
        }

        internal static bool IsHistoryItem(ViewIndicatorItem item)
        {
            return item.IsHistoryGrid;
        }
        #endregion

        #endregion
    }
}
