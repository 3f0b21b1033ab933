/*
 * Shows scan results in an Infragistics XamDataPresenter grid, turning the view model's indicator
 * definitions into grid fields and keeping the grid's filters, sorting and column labels in step
 * with the view model. Applying a view template runs in two halves: the begin handler clears the
 * presenter's data source, active record and active cell, and the end handler rebuilds the
 * indicator fields, rebinds the calculated values and pushes the grid's record filters back to the
 * view model. The begin, end and column-position steps detach HandleSortItemsChange from the
 * layout's SortedFields and reattach it in a finally block, so sort changes made while fields are
 * rebuilt don't reach SortColumnUpdater. Work that must run on the UI thread goes through the
 * Dispatcher: synchronously for field building, and queued at lower priorities for idle and tree
 * updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using Common;

using DataModel;

using DataProvider;

using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DataPresenter.ExcelExporter;

using ModelView.Services;
using ModelView.ViewModels;

using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// Interaction logic for IntelliScanGridView.xaml
    /// </summary>
    internal sealed partial class IntelliScanGridView : UserControl, IExportableGrid, IContentView, IDisposable
    {
        /// <summary>
        /// Turns each record filter of the default field layout into a grid filter item through
        /// ToGridFilterItem. It keeps only items that have both a field name and an operand whose
        /// string form is not blank; for example, a filter whose operand is null becomes an empty
        /// string under Convert.ToString and is dropped. The result may hold no filters at all.
        /// </summary>
        private DataModel.GridFilterData BuildFilterData()
        {
            GridFilterData filterData = new GridFilterData();
            var filters = ((IEnumerable<RecordFilter>)this.DataPresenter.DefaultFieldLayout.RecordFilters).Select(ToGridFilterItem)
                .Where(a => !(string.IsNullOrWhiteSpace(a.FieldName) || string.IsNullOrWhiteSpace(Convert.ToString(a.Operand))))
                .ToList();
            filterData.GridFilters.AddRange(filters);
            return filterData;
        }

        /// <summary>
        /// Maps the grid's comparison operator one to one onto the model's filter operator. Any
        /// operator not listed here throws, and the message names that operator.
        /// </summary>
        private GridFilterOperator ConvertComparisonOperator(ComparisonCondition condition)
        {
            switch (condition.Operator)
            {
                case ComparisonOperator.Bottom:
                    return GridFilterOperator.Bottom;
                case ComparisonOperator.BottomPercentile:
                    return GridFilterOperator.BottomPercentile;
                case ComparisonOperator.Contains:
                    return GridFilterOperator.Contains;
                case ComparisonOperator.EndsWith:
                    return GridFilterOperator.EndsWith;
                case ComparisonOperator.Equals:
                    return GridFilterOperator.Equals;
                case ComparisonOperator.LessThan:
                    return GridFilterOperator.LessThan;
                case ComparisonOperator.LessThanOrEqualTo:
                    return GridFilterOperator.LessThanOrEqualTo;
                case ComparisonOperator.GreaterThan:
                    return GridFilterOperator.GreaterThan;
                case ComparisonOperator.GreaterThanOrEqualTo:
                    return GridFilterOperator.GreaterThanOrEqualTo;
                case ComparisonOperator.NotEquals:
                    return GridFilterOperator.NotEquals;
                case ComparisonOperator.StartsWith:
                    return GridFilterOperator.StartsWith;
                case ComparisonOperator.Top:
                    return GridFilterOperator.Top;
                case ComparisonOperator.TopPercentile:
                    return GridFilterOperator.TopPercentile;
                default:
                    throw new Exception(string.Format("Filter operator {0} is not matched to a filter type.", condition.Operator));
            }
        }

        #region Methods
        /// <summary>
        /// Reacts only to the SortedFields property, and only while no template is being applied,
        /// by copying the grid's current sort onto the view model.
        /// </summary>
        private void HandleSortItemsChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!isApplyingTemplate)
            {
                if (e.PropertyName == "SortedFields")
                    SortColumnUpdater.ApplyGridSorting(viewModel, this.DataPresenter);
            }
        }

        /// <summary>
        /// Hides the field chooser button and empties the tray border, both looked up by name in
        /// the toolbar template; a part the template lacks is skipped. This runs on Loaded because
        /// template parts can only be found once the template has been applied.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;

            FrameworkElement XamDataPresenter = toolBar.Template.FindName("FieldChooserMenuButton", toolBar) as FrameworkElement;
            if (XamDataPresenter != null)
                XamDataPresenter.Visibility = Visibility.Collapsed;

            var border = toolBar.Template.FindName("mainToolBarTray", toolBar) as Border;
            if (border != null)
                border.Child = null;
        }

        /// <summary>
        /// This is the first half of applying a view template: it clears the presenter's bindings,
        /// then hands the presenter to ViewFieldBuilder for a scheduled reset. The sort handler
        /// stays detached throughout and is reattached in finally even if the reset throws.
        /// </summary>
        private void ViewModel_BeginApplyViewTemplate(object sender, EventArgs e)
        {
            ((INotifyPropertyChanged)DataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged -= HandleSortItemsChange;
            try
            {
                ResetDataPresenter();
                ViewFieldBuilder.SchedulePresenterReset(DataPresenter);
            }
            finally
            {
                ((INotifyPropertyChanged)DataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged += HandleSortItemsChange;
            }
        }

        /// <summary>
        /// This is the second half of applying a view template. It builds the fields synchronously,
        /// schedules the indicator snapshot and the field rebuild, then reads the filters currently
        /// on the grid and stores them in the view model.
        /// </summary>
        private void ViewModel_EndApplyViewTemplate(object sender, ApplyViewTemplateEventArgs e)
        {
            ((INotifyPropertyChanged)DataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged -= HandleSortItemsChange;
            try
            {
                UpdateIndicatorItems(e.Items);
                ViewFieldBuilder.ScheduleIndicatorSnapshot(this.DataPresenter, this.viewModel.Model.IndicatorItems, ViewKind.IntelliScan);
                ViewFieldBuilder.ScheduleFieldRebuild(this.DataPresenter, e.Items, ViewKind.IntelliScan);
                GridFilterData gridFilterData = BuildFilterData();
                viewModel.SetGridFilterData(gridFilterData);
                // Marks the collection as changed except while it is being opened, so loading a
                // saved collection does not itself count as an edit.
                if (!ModelView.ViewModels.IntelliScanCollectionViewModel.Instance.IsOpening)
                    ModelView.ViewModels.IntelliScanCollectionViewModel.Instance.IsDirty = true;
            }
            finally
            {
                ((INotifyPropertyChanged)DataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged += HandleSortItemsChange;
            }
        }

        private void HandleColumnPositionChanged(object sender, EventArgs e)
        {
            ScheduleColumnPositionUpdate();
        }

        /// <summary>
        /// Reads the view's indicators on the calling thread, then relabels and rebinds their
        /// fields synchronously on the UI thread through Dispatcher.Invoke. Sort notifications are
        /// off meanwhile.
        /// </summary>
        private void ScheduleColumnPositionUpdate()
        {
            var indicators = this.viewModel.GetViewIndicators();

            ((INotifyPropertyChanged)DataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged -= HandleSortItemsChange;
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    foreach (var indicator in indicators)
                        ApplyIndicator(indicator);
                });
            }
            finally
            {
                ((INotifyPropertyChanged)DataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged += HandleSortItemsChange;
            }
        }

        /// <summary>
        /// Applies the fields on the UI thread at Send priority, which runs ahead of other queued
        /// dispatcher work. The call blocks until it is done, so RefreshFilterState sees the new
        /// fields. An empty list changes nothing.
        /// </summary>
        private void UpdateIndicatorItems(object items)
        {
            var indicators = items as List<ModelView.Models.ViewIndicatorItem>;
            if (indicators.Any())
            {
                Dispatcher.Invoke(() => ApplyIndicatorItems(indicators), DispatcherPriority.Send);
                RefreshFilterState();
            }
        }

        private void ScheduleApplicationIdleUpdate()
        {
            // Queued at ApplicationIdle, so it runs only after pending work of higher priority,
            // such as input and rendering. The call returns at once.
            Dispatcher.BeginInvoke(() => AddCalculatedRowsToPortfolio(), DispatcherPriority.ApplicationIdle);
        }

        private void ScheduleTreeNodeUpdate(IList<ModelView.Models.ITreeNode> nodes)
        {
            // Queued at Background priority; the nodes list is read when the work runs, not when
            // it is queued.
            Dispatcher.BeginInvoke(() => CollectViewSymbols(nodes), DispatcherPriority.Background);
        }

        /// <summary>
        /// Builds the indicators' fields, puts their stored filters back and shows the scan's rows
        /// (the view model's calculated values) in them.
        /// </summary>
        private void ApplyIndicatorItems(object items)
        {
            // Expects a List of ViewIndicatorItem. The data source is set last, once the fields
            // are built.
            var indicators = items as List<ModelView.Models.ViewIndicatorItem>;
            ViewFieldBuilder.BuildIndicatorFields(indicators, this.DataPresenter, UiStrings.BindingExpressionCalculatedValues, ViewKind.IntelliScan);
            ViewFieldBuilder.ScheduleFieldRebuild(this.DataPresenter, indicators, ViewKind.IntelliScan);
            this.DataPresenter.DataSource = viewModel.CalculatedValues;
        }

        private void ResetDataPresenter()
        {
            ClearBindings();
        }

        /// <summary>
        /// Sets the report view the grid uses for its reports, leaving out the expanded state of
        /// records.
        /// </summary>
        private void ConfigureReportView()
        {
            TabularReportView reportView = new TabularReportView
            {
                ExcludeExpandedState = true,
                Theme = ResourceStrings.Lookup(182656)
            };
            this.DataPresenter.ReportView = reportView;
        }

        /// <summary>
        /// Clears the data source and the active record and cell, so the grid holds no record from
        /// the previous view.
        /// </summary>
        private void ClearBindings()
        {
            this.DataPresenter.DataSource = null;
            this.DataPresenter.ActiveRecord = null;
            this.DataPresenter.ActiveCell = null;
        }

        /// <summary>
        /// Walks the tree depth first. Each ViewSymbol node is added to symbols; any other node is
        /// replaced by its child collection, fetched by type, and that collection is searched in
        /// turn. Children of a symbol are not visited, and a null collection ends its branch.
        /// </summary>
        private void CollectViewSymbols(IEnumerable<ModelView.Models.ITreeNode> model)
        {
            if (model == null)
                return;
            foreach (var node in model)
            {
                var symbol = node as ModelView.Models.ViewSymbol;
                if (symbol != null)
                    this.symbols.Add(symbol);
                else
                    CollectViewSymbols(ModelView.Views.Helpers.CollectionHelper.GetChildCollectionByType(node));
            }
        }

        private void ApplyIndicator(ModelView.Models.ViewIndicator indicator)
        {
            bool indicatorIsVariable = ViewFieldBuilder.HasMultipleGroupableItems(indicator, ViewKind.IntelliScan);
            // For each item, the grid field is found by the title GetItemTitle gives.
            // SingleOrDefault throws if two fields share that name, and items that have no field
            // are skipped.
            foreach (var item in indicator.IndicatorItems)
            {
                var indicatorItem = item;
                string fieldName = IndicatorHelpers.GetItemTitle(indicator, item.IndicatorItem);
                var fieldItem = ((IEnumerable<Field>)this.DataPresenter.DefaultFieldLayout.Fields).SingleOrDefault(f => f.Name == fieldName);

                if (fieldItem != null)
                {
                    fieldItem.Tag = indicatorItem;

                    // A variable indicator, one with several groupable items, labels each field by
                    // item name so the fields can be told apart. Otherwise a forced heading, when
                    // present, takes the place of the plain heading.
                    string name = indicatorIsVariable ? indicatorItem.Name : (indicatorItem.GetForcedHeading() ?? indicatorItem.Heading);

                    string header = fieldItem.Label as string;
                    // The current label goes through a pattern replacement before the comparison,
                    // so the label is rewritten only when it still differs from the wanted name
                    // after that replacement. A non-string label gives null, which differs from
                    // any non-null name.
                    string currentHeader = header == null ? null : Regex.Replace(header, ResourceStrings.Lookup(74646), ResourceStrings.Lookup(3682));
                    if (!string.Equals(currentHeader, name))
                    {
                        fieldItem.Label = name;
                    }

                    // Field visibility follows the indicator item through the binding that
                    // IndicatorHelpers creates.
                    var be = BindingOperations.SetBinding(fieldItem, Infragistics.Windows.DataPresenter.FieldItem.VisibilityProperty, IndicatorHelpers.CreateBinding(indicatorItem));
                }
            }
        }

        /// <summary>
        /// Subscribes to grid, dispatcher and drag events once the control is initialised. The view
        /// type is registered for IntelliScan views once, by ViewFactory: registering it again here
        /// for every new view threw (the registry refuses a kind twice), so no IntelliScan view
        /// could be made.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            DataPresenter.FieldPositionChanged += FieldPositionChanged;
            DataPresenter.RecordFilterChanged += RecordFilterChanged;
            DataPresenter.RecordFilterChanging += RecordFilterChanging;
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            this.Drop += ParentControl_Drop;
            // The report view is set once per control, at initialisation.
            this.ConfigureReportView();
        }

        /// <summary>
        /// Both bindings are two-way with the view model as source, so edits to the attached
        /// description or header properties are written back to the view model.
        /// </summary>
        private void BindDescriptionAndHeader(IntelliScanViewModel viewModel)
        {
            Binding descriptionBinding = new Binding(ResourceStrings.Lookup(96152))
            {
                Mode = BindingMode.TwoWay,
                Source = viewModel
            };

            this.SetBinding(ItemAttachedProperties.DescriptionProperty, descriptionBinding);

            Binding headerBinding = new Binding(ResourceStrings.Lookup(96152))
            {
                Mode = BindingMode.TwoWay,
                Source = viewModel
            };

            this.SetBinding(ItemAttachedProperties.HeaderProperty, headerBinding);
        }

        private void CanExecuteCancelProcess(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel is offered only while a view model exists and reports busy; with no view
            // model the command is disabled.
            e.CanExecute = (this.viewModel != null && this.viewModel.IsBusy);
        }

        private void CancelProcessCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.viewModel != null)
            {
                this.viewModel.CancelOperation();
            }
            // Asks WPF to re-query CanExecute, so the cancel command's state is re-evaluated
            // straight away rather than on the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        private void ButtonCancelProcessing_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Re-queries when the cancel button shows or hides, so its enabled state matches the
            // view model's busy state.
            CommandManager.InvalidateRequerySuggested();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each change of DataContext initialises the view model again, timed and logged at
            // debug level under the name IntelliScanGridViewInitialize.
            using (Log.StartTimer(nameof(IntelliScanGridView) + "Initialize", Log.Level.Debug))
                InitializeViewModel();
        }

        public string GetViewLayout()
        {
            // Layout export is not available for this view, and callers get NotSupportedException.
            throw new NotSupportedException();
        }

        private void IntelliScanDataPresenter_RecordsDeleting(object sender, RecordsDeletingEventArgs e)
        {
            // Captures the rows before the grid removes them, keeping only DataRecords whose item
            // is an IndicatorRow. The query is lazy: it is evaluated when RecordsDeleted passes it
            // on, not here.
            this.deletedRecords = ((IEnumerable)e.Records).OfType<DataRecord>().Select(r => r.DataItem).OfType<IndicatorRow>();
        }

        private void IntelliScanDataPresenter_RecordsDeleted(object sender, RecordsDeletedEventArgs e)
        {
            // Copied to a local so the null check and the call see the same view model. The
            // removal is started without being awaited.
            var viewmModel = this.viewModel;
            if (viewmModel is null)
            {
                return;
            }
            viewmModel.RemoveIntelliScanModelsAsync(this.deletedRecords);
        }

        private void RetryLoadDataExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Clears the error state before reloading; both steps are skipped when no view model
            // is set.
            viewModel?.ClearErrorCondition();
            this.viewModel?.PerformLoadTaskAsync();
        }
        #endregion Methods
    }
}
