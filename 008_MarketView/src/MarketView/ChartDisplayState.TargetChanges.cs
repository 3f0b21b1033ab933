/*
 * Adds indicator columns to grids and indicator lines to charts, and pushes edited indicator or
 * template state back through ApplySource. CommitTargetChanges works out what the current source
 * stands for, re-applies it, then sets the font and indicator dirty flags and notifies. MarkDirty
 * does the same but re-applies the source as it is, and ClearTarget re-applies it with false and
 * leaves the flags alone. The two static helpers make sure each indicator is on the target before
 * adding new copies of its items.
 */
using System.Collections.Generic;
using System.Linq;

using Utility;

using ModelView.Models;
using ModelView.ViewModels;

namespace MarketView
{
    internal sealed partial class ChartDisplayState : BusyTracker
    {
        #region Private Functions

        static private void ApplyGridIndicators(DataModel.IntelliScanGrid IntelliScanGrid2, List<ViewIndicator> indicators)
        {
            bool isGridEntity        = IntelliScanGrid2 is DataModel.IGridView;
            bool isIntellispanEntity = IntelliScanGrid2 is DataModel.IntelliScanGrid;

            foreach (ViewIndicator vi in indicators)
            {
                // Items without a grid or with a null Column give no column; three items, one
                // lacking a grid and one with a null Column, give one column.
                var columnsToAdd = (from i in vi.IndicatorItems where i.IntelliScanGrid != null select new { Column = i.Column, ItemKey = i.ItemKey } into c where c.Column != null select c).ToList();
                // Because of short-circuiting, AddIndicator runs only when HasIndicator returns
                // false.
                bool isPremise = IntelliScanGrid2.HasIndicator(vi.Indicator) || IntelliScanGrid2.AddIndicator(vi.Indicator);

                // Create a Column for each indicator item and add it to the grid
                foreach (var colItem in columnsToAdd)
                {
                    // The grid gets a new Column holding the copied settings plus the item's key,
                    // not the item's own Column object.
                    DataModel.Column column = new DataModel.Column();
                    column.Copy(colItem.Column);
                    column.ItemKey = colItem.ItemKey;

                    bool success = IntelliScanGrid2.AddColumn(column);
                }
            }
        }

        static private void ApplyChartIndicators(DataModel.Chart chart, List<ViewIndicator> indicators)
        {
            bool isGridEntity        = chart is DataModel.IGridView;
            bool isIntellispanEntity = false;

            foreach (ViewIndicator vi in indicators)
            {
                // Only chart items whose Entity is a Line count; OfType drops any other entity
                // type.
                var linesToAdd = (from i in vi.IndicatorItems where i.Chart != null select i.Entity).OfType<DataModel.Line>().ToList();
                bool isPremise = chart.HasIndicator(vi.Indicator) || chart.AddIndicator(vi.Indicator);

                // Create a Line for each indicator item and add it to the chart
                foreach (DataModel.Line line in linesToAdd)
                {
                    // The chart gets a new Line holding the copied settings, not the item's own
                    // Line object.
                    DataModel.Line dupline = new DataModel.Line();
                    dupline.Copy(line);

                    bool success = chart.AddLine(dupline);
                }
            }
        }

        internal void MarkDirty()
        {
            // The source is re-applied before the flags are set.
            ApplySource(source, true);
            IsFontDirty = true;
            IsIndicatorsDirty = true;
            MarkDirtyAndNotify();
        }

        internal void CommitTargetChanges()
        {
            ModelView.Models.TreeViewIndicator treeViewIndicator = source as ModelView.Models.TreeViewIndicator;
            if (treeViewIndicator != null)
            {
                // The shared collection maps the edited entry to a resolved indicator, and that
                // resolved object, not the edited one, becomes the new source.
                ModelView.Models.TreeViewIndicator resolvedIndicator = ModelView.ViewModels.IndicatorCollectionViewModel.Instance.ResolveIndicator(treeViewIndicator);

                // if indicator is copied/pasted and then changed, Indicator and Label are kept in sync, instead of using the original.
                if (treeViewIndicator.IsACopy) {
                    // The resolved entry takes a new Indicator built from the edited one, then the
                    // edited label.
                    resolvedIndicator.Indicator.Copy(new DataModel.Indicator(treeViewIndicator.Indicator));
                    resolvedIndicator.Label = treeViewIndicator.Label;
                }

                ResetItemHighlights(resolvedIndicator);
                ApplySource(resolvedIndicator, true);

                this.OnPropertyChangedEx("ViewIndicatorClick", "SelectedIndicator", "CurrentSelectedIndicator");
            }
            else if (source is ChartViewModel2 || source is ModelView.ViewModels.GridViewModel)
            {
                // If the source does not implement IChartTab, the null-conditional passes null to
                // ApplySource.
                ApplySource((source as IChartTab)?.Template, true);
            }
            else
            {  // unknown object
                // Any other source returns here, so the dirty flags and notification below are
                // skipped.
                return;
            }

            IsFontDirty = true;
            IsIndicatorsDirty = true;
            MarkDirtyAndNotify();
        }

        /// <summary>
        /// A null name gives false; "a;b" and "dir\x" give true, "abc" gives false.
        /// </summary>
        private bool IsExcludedName(string name)
        {
            // true when the name contains '\' or ";"
            return name != null && (name.Contains("\\") || name.Contains(";"));
        }
        #endregion

        public void ClearTarget()
        {
            // Passes false where MarkDirty passes true, and sets no dirty flags.
            ApplySource(source, false);
        }
    }
}
