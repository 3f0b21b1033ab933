/*
 * Rebuilds the selected view template from the current source view model. It merges cached
 * indicators with those derived from the indicator groups, then branches on the source's type:
 * chart, IntelliScan or history grid. In each branch it clears the matching template view, refills
 * it with the indicators and new copies of their lines or columns, and copies display and date
 * settings onto it. It yields to the dispatcher between indicators, then applies the template on a
 * thread-pool task.
 */
namespace MarketView {
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Threading;
    using DataModel;
    using ModelView.Models;
    using ModelView.ViewModels;
    using Shared;

    internal sealed partial class ChartDisplayState : BusyTracker {
        private async Task Refresh() {
            RefreshMode refreshMode = new RefreshMode();
            refreshMode.Owner = this;

            // A null cache counts as an empty list. Union keeps cached indicators first, then
            // appends group-derived ones, dropping any that ViewIndicator's equality judges
            // duplicates; for example, cached [A, B] plus groups [B, C] gives [A, B, C].
            List<ViewIndicator> viewIndicators = (cachedIndicators ?? new List<ViewIndicator>())
                .Union(groups.Select<IndicatorGroup, ViewIndicator>(DelegateCache.Instance.GetIndicatorForSource))
                .ToList();

            refreshMode.SelectedTemplate = ViewTemplates.Selected;
            // ViewKind stays null if the source matches none of the three branches, and the
            // template is still applied.
            refreshMode.ViewKind = null;

            // Chart
            ChartViewModel2 context = source as ChartViewModel2;
            if (context != null) {
                Chart chart = refreshMode.SelectedTemplate.GetTemplateViewFor(ViewType.Chart) as Chart;
                // Clearing first makes each refresh replace the chart's indicators and lines
                // instead of appending to those from an earlier refresh.
                chart.ClearIndicators();
                chart.ClearLines();

                foreach (ViewIndicator indicator in viewIndicators) {
                    // Yielding before each indicator lets the dispatcher handle pending work, so a
                    // long indicator list does not block it for the whole rebuild.
                    await Dispatcher.Yield();

                    // Only item entities that are Line instances are kept; other entity types are
                    // ignored for charts.
                    List<Line> lines = indicator.IndicatorItems
                        .Select<ViewIndicatorItem, Entity>(DelegateCache.Instance.GetItemEntity)
                        .OfType<Line>()
                        .ToList();

                    chart.AddIndicator(indicator.Indicator);

                    foreach (Line line in lines) {
                        // The chart receives new Line objects filled through Copy, not the
                        // entities taken from the indicator items.
                        Line copy = new Line();
                        copy.Copy(line);
                        chart.AddLine(copy);
                    }
                }

                chart.Range = context.Range;
                chart.Duration = context.Duration;
                // A missing custom date is stored as DateTime.MinValue, because the chart takes a
                // non-nullable value here.
                chart.CustomDateFrom = context.CustomDateFrom.HasValue ? context.CustomDateFrom.Value : System.DateTime.MinValue;
                chart.CustomDateTo = context.CustomDateTo.HasValue ? context.CustomDateTo.Value : System.DateTime.MinValue;
                chart.IsCustomDateToNow = context.IsCustomDateToNow;
                chart.LookForwardPeriods = context.LookForward;
                chart.AutoUpdate = context.ChartModelView.AutoUpdate;
                chart.Layout = context.Layout;
                chart.BackgroundColor = backgroundColorText;

                refreshMode.ViewKind = ViewType.Chart;
            }
            else if (source is IntelliScanViewModel) {
                IntelliScanGrid scanGrid = refreshMode.SelectedTemplate.GetTemplateViewFor(ViewType.IntelliScanGrid) as IntelliScanGrid;
                scanGrid.BackgroundColor = backgroundColorText;
                scanGrid.FontDescriptor = fontDescriptorText;
                scanGrid.ClearIndicators();
                scanGrid.ClearColumns();

                foreach (ViewIndicator indicator in viewIndicators) {
                    await Dispatcher.Yield();

                    // Each item is turned into a column-label pair, and only pairs that pass
                    // HasColumn go on to the grid.
                    List<ColumnLabelPair<Column, string>> columns = indicator.IndicatorItems
                        .Select<ViewIndicatorItem, ColumnLabelPair<Column, string>>(DelegateCache.Instance.CreateColumnLabel)
                        .Where<ColumnLabelPair<Column, string>>(DelegateCache.Instance.HasColumn)
                        .ToList();

                    scanGrid.AddIndicator(indicator.Indicator);

                    foreach (ColumnLabelPair<Column, string> item in columns) {
                        Column column = new Column();
                        column.Copy(item.Column);
                        // ItemKey is set after Copy, so the pair's key replaces whatever key Copy
                        // brought over.
                        column.ItemKey = item.ItemKey;
                        scanGrid.AddColumn(column);
                    }
                }

                refreshMode.ViewKind = ViewType.IntelliScanGrid;
            }
            else {
                GridViewModel gridViewModel = source as GridViewModel;
                if (gridViewModel != null) {
                    HistoryGrid historyGrid = refreshMode.SelectedTemplate.GetTemplateViewFor(ViewType.HistoryGrid) as HistoryGrid;
                    historyGrid.BackgroundColor = backgroundColorText;
                    historyGrid.FontDescriptor = fontDescriptorText;
                    historyGrid.ClearIndicators();
                    historyGrid.ClearColumns();

                    foreach (ViewIndicator indicator in viewIndicators) {
                        await Dispatcher.Yield();

                        // The history grid builds its pairs with its own delegates, separate from
                        // the IntelliScan branch.
                        List<ColumnLabelPair<Column, string>> columns = indicator.IndicatorItems
                            .Select<ViewIndicatorItem, ColumnLabelPair<Column, string>>(DelegateCache.Instance.CreateLabelForItem)
                            .Where<ColumnLabelPair<Column, string>>(DelegateCache.Instance.LabelHasColumn)
                            .ToList();

                        historyGrid.AddIndicator(indicator.Indicator);

                        foreach (ColumnLabelPair<Column, string> item in columns) {
                            Column column = new Column();
                            column.Copy(item.Column);
                            column.ItemKey = item.ItemKey;
                            historyGrid.AddColumn(column);
                        }
                    }

                    historyGrid.Range = gridViewModel.DurationRange.Range;
                    historyGrid.Duration = gridViewModel.DurationRange.Duration;
                    // The grid takes the custom dates straight from DurationRange, with none of
                    // the MinValue mapping used for the chart.
                    historyGrid.CustomDateFrom = gridViewModel.DurationRange.CustomDateFrom;
                    historyGrid.CustomDateTo = gridViewModel.DurationRange.CustomDateTo;
                    historyGrid.IsCustomDateToNow = gridViewModel.DurationRange.IsCustomDateToNow;
                    historyGrid.LookForwardPeriods = gridViewModel.DurationRange.LookForward;
                    historyGrid.AutoUpdate = gridViewModel.Model.View.AutoUpdate;

                    refreshMode.ViewKind = ViewType.HistoryGrid;
                }
            }

            // ApplyTemplate runs on a thread-pool thread. Awaiting it means Refresh completes only
            // after the template has been applied.
            await Task.Run(() => refreshMode.ApplyTemplate());
        }
    }
}
