/*
 * Event and command handlers for a grid of calculated rows shown in an Infragistics data
 * presenter; most of them pass the user's action on to the view model or to the template and view
 * managers. Copying to the clipboard rewrites the copied headings and cells in source-field order
 * and formats float cells using a display factor. Filter drop-downs lose some stock entries and
 * gain field, operand and history items. Custom views all pass through ApplyCustomView, which
 * resets the presenter and then applies the template and updates the menus under a wait cursor.
 */
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Utility.Helpers;

namespace MarketView {

    internal sealed partial class IntelliScanGridView : System.Windows.Controls.UserControl, ModelView.Services.IExportableGrid, IContentView, System.IDisposable, System.Windows.Markup.IComponentConnector {

        private void IntelliScanDataPresenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Clears the active record while holding a lock on dataContext, so other code that
            // locks the same object cannot run at the same moment.
            lock(this.dataContext) {
                this.DataPresenter.ActiveRecord = null;
            }
        }

        private void CanRolloverIntelliscanMarketCommand(object sender, CanExecuteRoutedEventArgs e) {
            // True only when at least one filtered-in data record holds a CalculatedRow whose
            // symbol comes out of SelectCurrentSymbols; with no DataPresenter the null result
            // falls back to false.
            e.CanExecute = DataPresenter?.RecordManager.GetFilteredInDataRecords().OfType<DataRecord>()
                .Select(l => l?.DataItem)
                .OfType<CalculatedRow>()
                .WhereAssigned()
                .Select(c => c.Symbol)
                .SelectCurrentSymbols().IsAny() ?? false;
        }

        private void RolloverIntelliscanMarketCommand_Executed(object sender, ExecutedRoutedEventArgs e) {
            // Queued at Background priority, so the handler returns at once and
            // UpdateRolloverSymbols runs after the dispatcher's higher-priority work.
            this.Dispatcher.BeginInvoke(new Action(this.UpdateRolloverSymbols), DispatcherPriority.Background);
        }

        private void IntelliScanDataPresenter_ClipboardCopying(object sender, ClipboardCopyingEventArgs e) {
            try {
                var indexAndRows = new List<(int index, int fieldIndex)>();

                // Pairs each copied column position with its source field's index. For positions
                // 0, 1 and 2 with field indices 5, 2 and 9, sorting by field index gives
                // orderedRows = [1, 0, 2].
                for(var i = 0; i < e.Values.FieldCount; i++) {
                    var fieldIndex = e.GetSourceField(i).Index;
                    indexAndRows.Add((i, fieldIndex));
                }

                var orderedRows = indexAndRows.OrderBy(t => t.fieldIndex).Select(t => t.index).ToList();

                var j = 0;
                // Label slot j takes the heading of the j-th column in field order, so the copied
                // headers come out in field order, not in copy order.
                foreach(var rs in orderedRows) {
                    var value = IndicatorHelpers.GetIndicatorItem(e.GetSourceField(rs).Name).Heading.Replace(ResourceStrings.Lookup(74646), ResourceStrings.Lookup(3682));
                    var val = e.GetLabelValueHolder(j++);
                    val.IsDisplayText = true;
                    val.Value = value;
                }

                // Attempt to format the values appropriately.
                if(e.Values.RecordCount > 0) {
                    // The grid model is taken from the first record; the row is read again for
                    // each copied record, so each row uses its own market's display factor.
                    var record = e.GetSourceRecord(0);
                    var cr = (CalculatedRow)record?.DataItem;
                    var gvm = record?.DataPresenter.DataContext as GridViewModel ??
                        (record?.DataPresenter.DataContext as ObjectDataProvider)?.Data as GridViewModel;
                    // vals is filled in field order and then written back to positions 0..n-1,
                    // which moves each cell under the heading placed for it above.
                    var vals = new object[e.Values.FieldCount];
                    for(var i = 0; i < e.Values.RecordCount; i++) {
                        cr = (CalculatedRow)e.GetSourceRecord(i)?.DataItem;
                        j = 0;
                        foreach(var rsi in orderedRows) {
                            var f = IndicatorHelpers.GetIndicatorItem(e.GetSourceField(rsi).Name);
                            var v = e.Values[i, rsi].Value;
                            if(v is float) {
                                // A nonzero indicator Format is used as is; zero or a missing
                                // indicator falls back to the market's DisplayFactor when the row
                                // and the grid model are known, and otherwise stays 0. Cells that
                                // are not float are copied unchanged.
                                var df = f?.Format ?? 0;
                                if(df == 0 && cr != null && gvm != null) {
                                    df = gvm.MarketFromSymbol(cr.Symbol).DisplayFactor;
                                }
                                v = CellValueFormatConverter.FormatValue(df.ToString(), v);
                            }
                            vals[j++] = v;
                        }

                        for(var k = 0; k < vals.Length; k++) {
                            var d = e.Values[i, k];
                            d.IsDisplayText = true;
                            d.Value = vals[k];
                        }
                    }
                }
            } catch(Exception ex) {
                LogHelper.Exception(ex);
                // Uses the inner exception's message when there is one, so the user sees the
                // underlying cause.
                new MessageService().ShowError(ResourceStrings.Lookup(184052) + (ex.InnerException ?? ex).Message + ResourceStrings.Lookup(184135));
            }
        }

        private void RecordFilterDropDownPopulating(object sender, RecordFilterDropDownPopulatingEventArgs e) {
            // Collects the display texts of stock drop-down items to remove: three fixed entries,
            // plus operator labels for numeric fields or column names for DateTime fields.
            var viListHistory = new List<string>();
            viListHistory.Add(ResourceStrings.Lookup(182616));
            viListHistory.Add(ResourceStrings.Lookup(182633));
            viListHistory.Add(ResourceStrings.Lookup(184178));

            switch(Type.GetTypeCode(e.Field.DataType)) {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    viListHistory.AddRange(this.operatorLabels);
                    // Numeric fields also drop the list of unique values.
                    e.IncludeUniqueValues = false;
                    break;
                case TypeCode.DateTime:
                    viListHistory.AddRange(this.columnNames);
                    break;
            }

            // ToList takes a snapshot first, so items can be removed from DropDownItems without
            // changing the collection being enumerated.
            foreach(var item in e.DropDownItems.Where(i => viListHistory.Contains(i.DisplayText)).ToList()) {
                var delete = e.DropDownItems.Remove(item);
            }

            // Add the custom items that we know are useful for our grid.
            var values = viewModel.GetFieldFilterOptions(e.Field.Name);
            // A non-null option list from the view model also turns off unique values. Each
            // history item keeps the raw value and shows the field name, the looked-up suffix and
            // the value.
            if(values != null) {
                e.IncludeUniqueValues = false;
                var fieldName = e.Field.Name + ResourceStrings.Lookup(184201);
                var historyValueItems = values.Select(v => new FilterDropDownItem(v, fieldName + v));
                e.DropDownItems.AddRange(historyValueItems);
            }

            // Adds one operand item for each field that GetCompatibleFields returns, so the field
            // can be compared with another column.
            var fieldList = GetCompatibleFields(e.Field)
                .Select(f => new FieldFilterOperand(f))
                .Select(o => new FilterDropDownItem(o, o.ToString()));
            e.DropDownItems.AddRange(fieldList);

            // Only Single fields get the two extra Equals conditions. Any error reported through
            // the out parameter is not checked.
            if(e.Field.DataType == typeof(Single)) {
                Exception error;
                e.DropDownItems.Add(new FilterDropDownItem(ComparisonCondition.Create(ComparisonOperator.Equals, ResourceStrings.Lookup(184236), false, out error), ResourceStrings.Lookup(184236)));
                e.DropDownItems.Add(new FilterDropDownItem(ComparisonCondition.Create(ComparisonOperator.Equals, ResourceStrings.Lookup(184239), false, out error), ResourceStrings.Lookup(184239)));
            }
        }

        #region Handling Filter Events

        private static ComparisonCondition CreateComparisonCondition(object a) {
            ComparisonCondition cc = null;

            // Maps the four stock top/bottom resource strings to a count of 10 or a percentile of
            // 10; any other value gives null.
            if(Object.Equals(a, ModelView.Properties.Resources.FilterTop10)) {
                cc = new ComparisonCondition(ComparisonOperator.Top, 10);
            }
            else if(Object.Equals(a, ModelView.Properties.Resources.FilterTop10Percent)) {
                cc = new ComparisonCondition(ComparisonOperator.TopPercentile, 10);
            }
            else if(Object.Equals(a, ModelView.Properties.Resources.FilterBottom10)) {
                cc = new ComparisonCondition(ComparisonOperator.Bottom, 10);
            }
            else if(Object.Equals(a, ModelView.Properties.Resources.FilterBottom10Percent)) {
                cc = new ComparisonCondition(ComparisonOperator.BottomPercentile, 10);
            }

            return cc;
        }

        private void ClearFilter_Click(object sender, MouseButtonEventArgs e) {
            // Applies an empty form filter and keeps the current UseFormFilter mode.
            this.viewModel.ApplyFormFilter(Shared.FormFilter.CreateEmpty(), this.viewModel.UseFormFilter);
        }

        private void ApplyAdvancedFilter() {
            var filterMemento = new IntelliScanFilterModel(this.viewModel);
            // ShowDialog returns a nullable bool; only true applies the edited filter, and false
            // or null leaves the current filter as it is.
            var filterRes = AdvancedFilterView.ShowDialog(filterMemento);
            if(filterRes == true) {
                var filterCond = filterMemento.ToFormFilter();
                this.viewModel.ApplyFormFilter(filterCond, this.viewModel.UseFormFilter);
            }
        }

        private void ChangeFilter_Click(object sender, RoutedEventArgs e) {
            // In form-filter mode the advanced dialog opens; otherwise this toggles whether the
            // filter is shown.
            if(this.viewModel.UseFormFilter) {
                this.ApplyAdvancedFilter();
            }
            else {
                this.viewModel.ShowFilter = !this.viewModel.ShowFilter;
            }
        }

        #endregion

        #region Handle Custom Views

        private void ApplyCustomView(DataModel.Template iT) {
            // Ensure we have a valid template.
            if(iT is null) {
                return;
            }

            System.Diagnostics.Trace.WriteLine(string.Format(ResourceStrings.Lookup(182679), iT.Name));

            // The using block disposes the wait cursor even if applying the template throws.
            using(ModelView.Views.Helpers.WaitCursor curws = new ModelView.Views.Helpers.WaitCursor()) {
                // The presenter reset is scheduled and the change is marked as coming from this
                // grid before ApplyTemplate runs; the menus are updated last.
                ViewFieldBuilder.SchedulePresenterReset(DataPresenter);
                this.viewModel.MarkChangeTemplateFromIntelliscan(true);
                // apply it to the current view.
                this.viewModel.ApplyTemplate(iT, true);
                ViewManager.UpdateMenus(Shared.ViewType.IntelliScanGrid, true);
            }
        }

        private void SaveCustomViewExecuted(object sender, ExecutedRoutedEventArgs e) {
            DataModel.Template iT;
            if(ViewManager.TrySaveViewAsTemplate(this.viewModel.Model.View, this.viewModel.Indicators, out iT)) {
                this.ApplyCustomView(iT);
            }
        }

        private void LoadCustomViewExecuted(object sender, ExecutedRoutedEventArgs e) {
            var view = ViewManager.PickCustomView(Shared.ViewType.IntelliScanGrid);
            // A null pick means no view was chosen, and the command ends.
            if(view is null) {
                return;
            }
            // A name that no loaded template has produces an error message instead of a null
            // template; when several templates share the name, FirstOrDefault takes the first.
            if(!BusinessServer.TemplateManager.Instance.Templates.Any(t => t.Name == view)) {
                new MessageService().ShowError(ResourceStrings.Lookup(182716) + view + ResourceStrings.Lookup(182751));
                return;
            }

            DataModel.Template iT = BusinessServer.TemplateManager.Instance.Templates.FirstOrDefault(t => t.Name == view);

            this.ApplyCustomView(iT);
        }

        private void SelectCustomViewExecuted(object sender, ExecutedRoutedEventArgs e) {
            // A parameter that is not a Template becomes null, which ApplyCustomView ignores.
            DataModel.Template iT = e.Parameter as DataModel.Template;

            this.ApplyCustomView(iT);
        }

        #endregion

        private void HandleDataPresenterPreviewRightMouseDown(object sender, MouseButtonEventArgs e) {
            // In the preview phase, selects the record under the element that was right-clicked,
            // so later right-click handling works on that record.
            this.SelectRecordFromSource(e.OriginalSource as DependencyObject);
        }
    }
}
