/*
 * Shows one symbol's history in a data presenter grid and keeps the grid and its GridViewModel in
 * step in both directions. SubscribeToViewEvents must run first: it finds the model from the
 * visual tree, hooks the model's template, column and calculation events to handlers that rebuild
 * indicator fields through ViewFieldBuilder, and hooks the grid's field-move, filter and sort
 * events so they write back into the model; Dispose removes these hooks. GenerateReport and
 * ReportCompleted are a pair: the first freezes the screen with a bitmap, clears the selection and
 * applies print styling, and the second undoes each of those steps. The control also runs the
 * export of all exportable grids with progress and cancel, the custom date-range popup, paging
 * commands, saved view templates and clipboard formatting.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Reporting;
using ModelView;
using ModelView.Features.PropertyView;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Views;
using Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Themes;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal sealed partial class HistoryReportControl : UserControl, IContentView, IDisposable
    {
        /// <summary>
        /// Set to true by DockingHelper.CancelAction while an export runs. ExportProgress reads it,
        /// and so does the wait loop that prepares each grid. It is cleared at the start of each
        /// export.
        /// </summary>
        private bool _cancelExport = false;
        /// <summary>
        /// Null until SubscribeToViewEvents and null again after Dispose. Some handlers check for
        /// null, while others use it directly and so assume the control is subscribed.
        /// </summary>
        private GridViewModel _model = null;
        /// <summary>
        /// Created in SubscribeToViewEvents. Its loading events turn the date-range combo off and
        /// on, and Dispose disposes it.
        /// </summary>
        private ModelLocator _watcher;
        /// <summary>
        /// Drop-down display texts removed from the record filter of double and float fields. The
        /// list is built once per control from resource strings.
        /// </summary>
        private List<string> _intelliScanFilter = new List<string> { ResourceStrings.Lookup(183057), ResourceStrings.Lookup(183084) };
        /// <summary>
        /// Drop-down display texts removed from the record filter of DateTime fields.
        /// </summary>
        private List<string> _bestLRFilter = new List<string>
        {
            ResourceStrings.Lookup(183111),
            ResourceStrings.Lookup(183124),
            ResourceStrings.Lookup(183159),
            ResourceStrings.Lookup(183178),
            ResourceStrings.Lookup(183219),
            ResourceStrings.Lookup(183236),
            ResourceStrings.Lookup(183255),
            ResourceStrings.Lookup(183276),
            ResourceStrings.Lookup(183301),
            ResourceStrings.Lookup(183320),
            ResourceStrings.Lookup(183339),
            ResourceStrings.Lookup(183358),
            ResourceStrings.Lookup(183377)
        };
        /// <summary>
        /// Makes GridView_Loaded subscribe to indicator changes at most once.
        /// </summary>
        private bool _indicatorsLoaded;
        /// <summary>
        /// True only while UpdateIndicatorAppearances runs. SortedFields_PropertyChanged then
        /// ignores sort changes, so appearance updates are not sent back to the model as user
        /// sorting.
        /// </summary>
        private bool _suspendSortChangeEvent;
        /// <summary>
        /// Active cell, data item, record and selection saved by GenerateReport and put back by
        /// ReportCompleted. It holds whatever the last GenerateReport call saved.
        /// </summary>
        private (Cell Cell, object DataItem, Record Record, object SelectedItem) _cellEditState;

        /// <summary>
        /// Both focus and any mouse press go to NotifyGotFocus. PreviewMouseDown also covers clicks
        /// on child elements that never take focus.
        /// </summary>
        public HistoryReportControl()
        {
            InitializeComponent();

            this.GotFocus += (o, e) => NotifyGotFocus();
            this.PreviewMouseDown += (o, e) => NotifyGotFocus();
        }

        public void NotifyGotFocus()
        {
        }

        public void Copy(object parameter)
        {
        }

        /// <summary>
        /// Builds a print report that embeds the live grid. The grid is paged through, its field
        /// layout is applied, a bitmap of it is shown as a frozen overlay, and its active and
        /// selected state is saved and cleared. After that the print theme and print colors are
        /// applied. Every one of these changes stays in place until ReportCompleted is called, so
        /// the two must always be used as a pair.
        /// </summary>
        public Report GenerateReport()
        {
            Report report = new Report();
            ReportSettings settings = report.ReportSettings;
            // Scale fits the grid's width onto the page, while Mosaic splits wide grids across
            // pages; the application setting chooses which.
            settings.HorizontalPaginationMode = ApplicationContext.Instance.ScaleGridPrinting ? HorizontalPaginationMode.Scale : HorizontalPaginationMode.Mosaic;
            report.ReportSettings.RepeatType = RepeatType.PageBreak;
            PrintSettingsManager.ApplyPrintSettings(report, Shared.ViewType.HistoryGrid);
            ResourceLookup.ApplyReportTemplates(report, this);
            // The page header receives the control's DataContext object itself.
            report.PageHeader = this.DataContext;

            var assemblyCopyright = (AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly().GetCustomAttribute(typeof(AssemblyCopyrightAttribute));
            report.PageFooter = assemblyCopyright.Copyright;

            var xamDataPresenter = historyReportDataPresenter;

            // Saves the user's scroll position so it can be put back after the scan below.
            var verticalOffset = xamDataPresenter.ScrollInfo.VerticalOffset;
            xamDataPresenter.ScrollInfo.SetVerticalOffset(0d);

            double previousOffset, currentOffset;
            // Scrolls to the top and pages down until a PageDown no longer moves the offset, so
            // each page is visited once. For example, offsets 0, 40, 80 and then 80 again stop the
            // loop after the fourth PageDown.
            do
            {
                previousOffset = xamDataPresenter.ScrollInfo.VerticalOffset;
                xamDataPresenter.ScrollInfo.PageDown();
                currentOffset = xamDataPresenter.ScrollInfo.VerticalOffset;
            }
            while (previousOffset != currentOffset);
            xamDataPresenter.ScrollInfo.SetVerticalOffset(verticalOffset);

            // Record order, field positions and group widths are applied before the snapshot and
            // before the grid is embedded, so both reflect the same layout.
            ViewFieldBuilder.ReorderRecords(xamDataPresenter);
            ViewFieldBuilder.ApplyFieldPositions(xamDataPresenter);
            ViewFieldBuilder.ApplyFieldGroupWidths(xamDataPresenter);

            // Takes a 96-DPI bitmap at the grid's current size, with fractional pixels dropped. It
            // is shown in busyImage so the user sees a still picture while the live grid is
            // restyled for printing.
            var image = new RenderTargetBitmap((int)xamDataPresenter.ActualWidth, (int)xamDataPresenter.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            image.Render(xamDataPresenter);

            busyImage.InvalidateVisual();
            busyImage.Source = image;
            busyImage.UpdateLayout();
            busyImage.Visibility = Visibility.Visible;

            // Saves the active and selected state, then clears it so no highlight appears in the
            // printout.
            _cellEditState = (xamDataPresenter.ActiveCell, xamDataPresenter.ActiveDataItem, xamDataPresenter.ActiveRecord, xamDataPresenter.SelectedDataItem);
            xamDataPresenter.ActiveCell = null;
            xamDataPresenter.ActiveDataItem = null;
            xamDataPresenter.ActiveRecord = null;
            xamDataPresenter.SelectedDataItem = null;

            // The report theme and the print colors stay on until ReportCompleted calls
            // ClearReportTheme and UpdateColorsForPrint(false).
            Themes.ThemeHelper.SetReportTheme(xamDataPresenter);
            _model.UpdateColorsForPrint(true);

            // The live grid is added as the report section; the bitmap is used only for the
            // overlay.
            var section = new EmbeddedVisualReportSection(xamDataPresenter);
            report.Sections.Add(section);

            return report;
        }

        /// <summary>
        /// Undoes GenerateReport: it clears the theme and print colors, puts back the saved active
        /// cell, record and selection, and hides the overlay. Record filtering is set to true
        /// whatever its earlier value was. Indicator columns are then rebuilt from the model's
        /// current items.
        /// </summary>
        public void ReportCompleted()
        {
            Themes.ThemeHelper.ClearReportTheme(historyReportDataPresenter);
            _model.UpdateColorsForPrint(false);

            historyReportDataPresenter.ActiveCell = _cellEditState.Cell;
            historyReportDataPresenter.ActiveDataItem = _cellEditState.DataItem;
            historyReportDataPresenter.ActiveRecord = _cellEditState.Record;
            historyReportDataPresenter.SelectedDataItem = _cellEditState.SelectedItem;

            historyReportDataPresenter.FieldSettings.AllowRecordFiltering = true;

            busyImage.Visibility = Visibility.Collapsed;
            this.RefreshIndicatorColumns();
        }

        /// <summary>
        /// Writes the current field positions first, so the dialog sees the column order as it is
        /// on screen. When the parameter is an IChartIndicator, the dialog receives both the model
        /// and that indicator; otherwise it receives only the model.
        /// </summary>
        public void Properties(object parameter)
        {
            ViewFieldBuilder.ApplyFieldPositions(historyReportDataPresenter);

            if (parameter is IChartIndicator)
            {
                PropertiesView.ShowPropertiesDialog(new object[] { _model, parameter });
                return;
            }
            PropertiesView.ShowPropertiesDialog(_model);
        }

        /// <summary>
        /// The date range stays disabled from the start of template application until
        /// EndApplyViewTemplate turns it back on.
        /// </summary>
        private void BeginApplyViewTemplate(object sender, EventArgs e)
        {
            this.SetDateRangeEnabled(false);
        }

        private void EndApplyViewTemplate(object sender, ApplyViewTemplateEventArgs e)
        {
            // Deferred with InvokeAsync, so columns for e.Items are built only after the current
            // dispatcher operation ends; the date range is then enabled again.
            Dispatcher.InvokeAsync(() =>
            {
                this.CreateIndicatorColumns(e.Items);
                this.SetDateRangeEnabled(true);
            });
        }

        private void CalculationsComplete(object sender, EventArgs e)
        {
            // Dispatcher.Invoke blocks the caller until the UI thread has re-sorted the records,
            // brought the first record into view and refreshed the labels, all at Background
            // priority.
            Dispatcher.Invoke((Action)(() =>
              {
                  historyReportDataPresenter.Records.RefreshSort();
                  if (historyReportDataPresenter.Records.IsAny())
                      historyReportDataPresenter.BringRecordIntoView(historyReportDataPresenter.Records[0]);
                  this.UpdateFieldLabels();
              }),
            DispatcherPriority.Background);
        }

        /// <summary>
        /// Gives each indicator item's field the right header. Fields are matched by item title.
        /// The label is item.Name when the indicator has several groupable items in the grid, and
        /// item.Heading otherwise. It is written only when it differs, and items with no view
        /// indicator or no matching field are skipped.
        /// </summary>
        private void UpdateFieldLabels()
        {
            if (_model == null || _model.Indicators == null)
                return;
            foreach (var item in _model.Indicators.SelectMany(i => i.IndicatorItems))
            {
                var indicator = item.GetViewIndicator();
                if (indicator == null)
                    continue;
                var indicatorName = IndicatorHelpers.GetItemTitle(indicator, item.IndicatorItem);
                var field = historyReportDataPresenter.DefaultFieldLayout.Fields.SingleOrDefault(f => f != null && f.Name == indicatorName);
                var heading = ViewFieldBuilder.HasMultipleGroupableItems(indicator, ViewKind.Grid) ? item.Name : item.Heading;
                if (field == null)
                    continue;
                if (heading != (string)field.Label)
                    field.Label = heading;
            }
        }

        private void CanExecuteExportCommandHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export is offered only when the grid holds at least one record.
            e.CanExecute = historyReportDataPresenter.Records.IsAny();
        }

        private void ColumnsCalculated(object sender, EventArgs e)
        {
            // The sender is the item list; because of the `as` cast, any other sender type gives
            // null. Appearances are updated before the field rebuild is scheduled.
            var indicatorItems = sender as List<ViewIndicatorItem>;
            this.UpdateIndicatorAppearances(indicatorItems);
            ViewFieldBuilder.ScheduleFieldRebuild(historyReportDataPresenter, indicatorItems, ViewKind.Grid);
        }

        private void ColumnsCreated(object sender, EventArgs e)
        {
            // The sender is the sequence of items whose fields have to be built.
            this.ApplyColumnWidths(sender as IEnumerable<ViewIndicatorItem>);
        }

        private void HandleColumnsPositionChanged(object sender, EventArgs e)
        {
            this.RefreshIndicatorColumns();
        }

        private void RefreshIndicatorColumns()
        {
            // Turns the model's current indicator items into a list and rebuilds their columns. It
            // needs _model to be set.
            var indicatorItems = _model.GetIndicatorItems().ToList();
            this.CreateIndicatorColumns(indicatorItems);
        }

        private void ColumnFilterRemoved(object sender, CancelEventArgs e)
        {
            // The sender is the field name. The removal is cancelled when TryClearFieldFilters
            // returns false.
            var indicatorItemName = sender as string;
            e.Cancel = !ViewFieldBuilder.TryClearFieldFilters(historyReportDataPresenter, indicatorItemName);
        }

        private void DragSource_Drop(object sender, Infragistics.DragDrop.DropEventArgs e)
        {
            // The drop is handled on the UI thread at Normal priority.
            DispatcherHelper.InvokeOnUi(() => this.HandleDrop(e.DropTarget), DispatcherPriority.Normal);
        }

        /// <summary>
        /// The payload is a list holding only this model's symbol. A drop inside an
        /// IntelliScanGridView adds the symbol to IntelliScan; anywhere else a new WPF drag starts
        /// with that list.
        /// </summary>
        private async void HandleDrop(UIElement element)
        {
            var symbols = new List<ViewSymbol> { _model.Symbol };
            if (ModelLocator.HasParentOfType(element, typeof(IntelliScanGridView)))
                await IntelliScanCollectionViewModel.Instance.AddToIntelliScan(symbols);
            else
                DragDrop.DoDragDrop(element, symbols, DragDropEffects.All);
        }

        /// <summary>
        /// Exports every exportable grid, not only this one, and shows progress on the main
        /// window's view model. Without an application or main window it returns at once. The
        /// finally block clears CancelAction and hides the progress UI even when Export throws.
        /// </summary>
        private void ExportCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Log.Message(ResourceStrings.Lookup(182206), ResourceStrings.Lookup(182247));
            if (Application.Current == null || Application.Current.MainWindow == null)
                return;

            var gridViews = DockingHelper.GetExportableGrids();
            var mainViewModel = ModelLocator.GetModel<MainViewModel>(Application.Current.MainWindow);

            // The cancel button only sets the flag; ExportProgress and the grid wait loop pass it
            // on.
            DockingHelper.CancelAction = () => _cancelExport = true;

            mainViewModel.ProcessText = ResourceStrings.Lookup(182399);
            mainViewModel.ProcessProgress = 0;
            // Starts as the number of grids; ExportProgress then replaces it with each stage's
            // total.
            mainViewModel.ProcessMaximum = gridViews.Count();
            mainViewModel.ProcessVisibility = Visibility.Visible;
            mainViewModel.CancelVisibility = Visibility.Visible;
            // Cleared so that a cancel from an earlier export does not stop this one.
            _cancelExport = false;

            try
            {
                // The service receives the two callbacks below, each with the main view model
                // captured.
                new ExportService().Export(ResourceStrings.Lookup(95747), gridViews, (exportData) => ExportInitiating(exportData, mainViewModel), (exportData) => ExportProgress(exportData, mainViewModel), ResourceStrings.Lookup(182444), true);
            }
            finally
            {
                DockingHelper.CancelAction = null;
                mainViewModel.ProcessVisibility = Visibility.Hidden;
                mainViewModel.CancelVisibility = Visibility.Hidden;
                mainViewModel.ProcessMaximum = 0;
                mainViewModel.ProcessProgress = 0;
            }
        }

        private void ExportProgress(ExportServiceCallbackData exportData, MainViewModel mainViewModel)
        {
            // Copies the cancel flag into the callback data on each call. After a cancel, the
            // progress display is no longer updated.
            exportData.Cancel = _cancelExport;
            if (exportData.Cancel)
                return;

            var processText = new StringBuilder();
            // A stage outside these three adds no stage text, so only the symbol part is shown.
            switch (exportData.Stage)
            {
                case ExportStage.Exporting:
                    processText.Append(ResourceStrings.Lookup(182475));
                    break;
                case ExportStage.Printing:
                    processText.Append(ResourceStrings.Lookup(182504));
                    break;
                case ExportStage.Distributing:
                    processText.Append(ResourceStrings.Lookup(182545));
                    break;
            }
            // The symbol name is added only when the current object is a GridView with a model.
            var gridViewModel = ModelLocator.GetModel<GridViewModel>(exportData.CurrentObject as ModelView.Views.GridView);
            if (gridViewModel != null)
                processText.AppendFormat(ResourceStrings.Lookup(182582), gridViewModel.Symbol.Name);

            mainViewModel.ProcessMaximum = exportData.StageTotal;
            mainViewModel.ProcessProgress = exportData.StageCounter;
            mainViewModel.ProcessText = processText.ToString();
            // Lets work at ApplicationIdle priority run, so the new progress values can be drawn.
            DispatcherHelper.InvokeIdleWork(DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Prepares each grid before it is exported. Any exception is logged and swallowed, so one
        /// failing grid does not end the export from inside the callback.
        /// </summary>
        private void ExportInitiating(ExportServiceCallbackData exportData, MainViewModel mainViewModel)
        {
            var gridView = exportData.CurrentObject as ModelView.Views.GridView;
            try
            {
                this.CreateIndicatorColumns(gridView, mainViewModel);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Builds the grid's content and loads its data, then waits until it is ready to export.
        /// Each 10 ms sleep runs through Dispatcher.Invoke at ApplicationIdle, so higher-priority
        /// UI work, such as loading, runs between checks. Only readiness or a cancel ends the wait;
        /// a null grid or model returns at once.
        /// </summary>
        private void CreateIndicatorColumns(ModelView.Views.GridView gridView, MainViewModel mainViewModel)
        {
            if (gridView == null)
                return;
            var gridViewModel = ModelLocator.GetModel<GridViewModel>(gridView);
            if (gridViewModel == null)
                return;

            gridView.CreateContent(true);
            gridViewModel.LoadData();

            var count = mainViewModel.ProcessProgress;
            while (ModelViewExportExceptionCondition(gridView, gridViewModel))
            {
                Dispatcher.Invoke(() => Thread.Sleep(10), DispatcherPriority.ApplicationIdle);
                if (_cancelExport)
                    return;
            }
        }

        /// <summary>
        /// Returns true while the grid is not ready: the model is requesting bars or is busy, or it
        /// has bars but the presenter is missing or has no records yet. A model with no bars that
        /// is not busy returns false, so an empty grid is exported as it is.
        /// </summary>
        private bool ModelViewExportExceptionCondition(ModelView.Views.GridView gridView, GridViewModel gridViewModel)
        {
            if (gridViewModel.IsRequestingBars || gridViewModel.IsBusy)
                return true;
            if (gridViewModel.ViewBars.IsAny())
            {
                var xamDataPresenter = gridView.GetDataPresenter();
                if (xamDataPresenter == null)
                    return true;
                return xamDataPresenter.Records.IsNone();
            }
            return false;
        }

        private void FieldPositionChanged(object sender, FieldPositionChangedEventArgs e)
        {
            var fields = historyReportDataPresenter.DefaultFieldLayout.Fields;
            // Maps each field name to its column. The current position is used, or the initial
            // layout position if the field was never moved; a field moved to column 3 maps to 3.
            var positions = fields.ToDictionary(f => f.Name, f => (f.Position.CurrentPosition ?? f.Position.InitialLayoutPosition).Column);
            _model.UpdateColumnOrdinals(positions);
        }

        private void Indicators_CollectionChanged(object sender, IndicatorsChangedEventArgs e)
        {
            // Reset collapses all fields, Expanded refreshes only the affected indicators, and
            // other actions are ignored.
            switch (e.Action)
            {
                case ViewMode.Reset:
                    ViewFieldBuilder.ScheduleFieldCollapse(historyReportDataPresenter);
                    break;
                case ViewMode.Expanded:
                    ViewFieldBuilder.ScheduleIndicatorRefresh(historyReportDataPresenter, e.Affected, ViewKind.Grid);
                    break;
            }
        }

        private void GridView_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so it runs only on the first Loaded.
            // SubscribeToViewEvents must therefore have set _model before then for the indicator
            // subscription to happen.
            Loaded -= this.GridView_Loaded;
            if (_model != null)
                if (_model.Model != null && !_indicatorsLoaded)
                {
                    _indicatorsLoaded = true;
                    _model.Model.SubscribeIndicatorsChanged(this.Indicators_CollectionChanged);
                }
            historyReportDataPresenter.Focus();
        }

        private void gridViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property named by this resource string counts. Handling is deferred, and
            // the sender is read as a ViewIndicator.
            if (string.Equals(e.PropertyName, ResourceStrings.Lookup(109073)))
                Dispatcher.InvokeAsync(() => this.HandleIndicatorChanged(sender as ViewIndicator));
        }

        /// <summary>
        /// Each toggle also moves keyboard focus back to the grid.
        /// </summary>
        internal void SetDateRangeEnabled(bool isEnabled)
        {
            dateRangeComboBox.IsEnabled = isEnabled;
            historyReportDataPresenter.Focus();
        }

        /// <summary>
        /// Grid handlers are detached first, so the attachments made in OnInitialized or an earlier
        /// call do not double up. They are attached again only after ApplyViewTemplate and
        /// UpdateRanges, so field moves, filters and sort changes made while the template is
        /// applied are not sent to the model.
        /// </summary>
        internal void SubscribeToViewEvents()
        {
            historyReportDataPresenter.FieldPositionChanged -= this.FieldPositionChanged;
            historyReportDataPresenter.RecordFilterChanged -= this.RecordFilterChanged;
            ((INotifyPropertyChanged)historyReportDataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged -= this.SortedFields_PropertyChanged;

            _model = ModelLocator.GetModel<GridViewModel>(this);
            // UpdateRanges is called both before and after the template is applied.
            _model.UpdateRanges();
            _model.DurationRangeChanged += this.FocusDataPresenter;
            _model.BeginApplyViewTemplate += this.BeginApplyViewTemplate;
            _model.PropertyChanged += this.gridViewModel_PropertyChanged;
            _model.CalculationsComplete += this.CalculationsComplete;
            _model.ColumnsCalculated += this.ColumnsCalculated;
            _model.ColumnsCreated += this.ColumnsCreated;
            _model.ColumnFilterRemoved += this.ColumnFilterRemoved;
            _model.EndApplyViewTemplate += this.EndApplyViewTemplate;
            _model.ColumnsPositionChanged += this.HandleColumnsPositionChanged;
            _model.GridRefreshNeeded += this.HandleGridRefreshNeeded;

            // The date range is disabled for as long as the located model reports loading.
            _watcher = new ModelLocator(this);
            _watcher.LoadingStarted += (s, e) => this.SetDateRangeEnabled(false);
            _watcher.LoadingFinished += (s, e) => this.SetDateRangeEnabled(true);

            _model.ApplyViewTemplate(false);
            _model.UpdateRanges();

            historyReportDataPresenter.FieldPositionChanged += this.FieldPositionChanged;
            historyReportDataPresenter.RecordFilterChanged += this.RecordFilterChanged;
            ((INotifyPropertyChanged)historyReportDataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged += this.SortedFields_PropertyChanged;

            _model.SetInfoBar();
        }

        private void HandleGridRefreshNeeded(object sender, EventArgs e)
        {
            // BeginInvoke queues the auto-size after the current dispatcher work; the returned
            // operation is not used.
            var x = this.Dispatcher.BeginInvoke(new Action(this.AutoSizeFields));
        }

        private void AutoSizeFields()
        {
            foreach (var field in historyReportDataPresenter.DefaultFieldLayout.Fields)
                field.PerformAutoSize();
        }

        private void FocusDataPresenter(object sender, EventArgs e)
        {
            // Focus is posted at ApplicationIdle, after pending layout and input work.
            DispatcherHelper.InvokeOnUi(() => historyReportDataPresenter.Focus(), DispatcherPriority.ApplicationIdle);
        }

        private void RecordFilterChanged(object sender, RecordFilterChangedEventArgs e)
        {
            // The filter is stored in the model under its field name, in the form produced by
            // SerializeRecordFilter.
            _model.UpdateColumnFilter(e.RecordFilter.FieldName, ViewFieldBuilder.SerializeRecordFilter(e.RecordFilter));
        }

        /// <summary>
        /// Grid sorting is copied into the model only for the property named by the resource
        /// string, and never while appearance updates are running.
        /// </summary>
        private void SortedFields_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_suspendSortChangeEvent)
                return;
            if (string.Equals(e.PropertyName, ResourceStrings.Lookup(182603)))
                SortColumnUpdater.ApplyGridSorting(_model, historyReportDataPresenter);
        }

        /// <summary>
        /// Removes built-in filter entries whose display text matches. Two fixed entries are
        /// removed for every field. Double and float fields also lose the IntelliScan entries and
        /// get no unique-value list, and DateTime fields also lose the BestLR entries.
        /// valuesToRemove is the same list object as dropDownValues.
        /// </summary>
        private void historyReportDataPresenter_RecordFilterDropDownPopulating(object sender, RecordFilterDropDownPopulatingEventArgs e)
        {
            var dropDownValues = new List<string>();

            dropDownValues.Add(ResourceStrings.Lookup(182616));
            dropDownValues.Add(ResourceStrings.Lookup(182633));
            List<string> valuesToRemove = dropDownValues;

            if (e.Field.DataType != typeof(string))
            {
                if (e.Field.DataType == typeof(double) || e.Field.DataType == typeof(float))
                {
                    valuesToRemove.AddRange(_intelliScanFilter);
                    e.IncludeUniqueValues = false;
                }
                else if (e.Field.DataType == typeof(DateTime))
                {
                    valuesToRemove.AddRange(_bestLRFilter);
                }
            }

            // Walks backwards so RemoveAt never shifts an entry not yet checked. For items A, B, C
            // where B matches, C at index 2 is checked before B at index 1 is removed.
            for (int i = e.DropDownItems.Count - 1; i >= 0; i--)
            {
                if (valuesToRemove.Contains(e.DropDownItems[i].DisplayText))
                {
                    e.DropDownItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Goes back to the default history template. The presenter reset is scheduled before the
        /// template is applied.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = ModelLocator.GetModel<GridViewModel>(this);
            if (viewModel == null)
                return;

            var defaultTemplate = Builders.DefaultHistoryViewTemplate();

            ViewFieldBuilder.SchedulePresenterReset(historyReportDataPresenter);

            viewModel.ApplyTemplate(defaultTemplate, true);
        }

        /// <summary>
        /// Does nothing when IsNone reports no items. Otherwise fields are built with the
        /// calculated-values binding expression.
        /// </summary>
        private void ApplyColumnWidths(IEnumerable<ViewIndicatorItem> items)
        {
            if (items.IsNone())
                return;
            var calculatedValue = UiStrings.BindingExpressionCalculatedValues;
            ViewFieldBuilder.BuildIndicatorFields(items, historyReportDataPresenter, calculatedValue, ViewKind.Grid);
        }

        /// <summary>
        /// Fields are built before their appearances are updated, so the snapshot finds them.
        /// </summary>
        private void CreateIndicatorColumns(IEnumerable<ViewIndicatorItem> indicatorItems)
        {
            this.ApplyColumnWidths(indicatorItems);
            this.UpdateIndicatorAppearances(indicatorItems);
        }

        /// <summary>
        /// The flag is set around the snapshot call, and the finally block clears it even if
        /// scheduling throws.
        /// </summary>
        private void UpdateIndicatorAppearances(IEnumerable<ViewIndicatorItem> indicatorItems)
        {
            _suspendSortChangeEvent = true;
            try
            {
                ViewFieldBuilder.ScheduleIndicatorSnapshot(historyReportDataPresenter, indicatorItems, ViewKind.Grid);
            }
            finally
            {
                _suspendSortChangeEvent = false;
            }
        }

        /// <summary>
        /// For each item with a matching field, it tags the field with the item, which
        /// SetColumnOrdinal later reads. It then updates the header and binds the field's
        /// visibility to the item. Before the comparison, one resource-string substring in the
        /// current label is replaced by another, so a label that differs only by that text is left
        /// as it is.
        /// </summary>
        private void HandleIndicatorChanged(ViewIndicator viewIndicator)
        {
            foreach (var item in viewIndicator.IndicatorItems)
            {
                var indicatorName = IndicatorHelpers.GetItemTitle(viewIndicator, item.IndicatorItem);
                var field = historyReportDataPresenter.DefaultFieldLayout.Fields.SingleOrDefault(f => f.Name == indicatorName);
                if (field == null)
                    continue;

                field.Tag = item;
                var heading = ViewFieldBuilder.HasMultipleGroupableItems(item?.Parent, ViewKind.Grid) ? item.Name : item.GetHeading();
                var label = (field.Label as string)?.Replace(ResourceStrings.Lookup(74646), ResourceStrings.Lookup(3682));
                if (!string.Equals(label, heading))
                    field.Label = heading;
                BindingOperations.SetBinding(field, FieldItem.VisibilityProperty, IndicatorHelpers.CreateBinding(item));
            }
        }

        /// <summary>
        /// Grid handlers are attached here and again in SubscribeToViewEvents, which detaches them
        /// first. The report view leaves out expanded state.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += this.GridView_Loaded;

            historyReportDataPresenter.FieldPositionChanged += this.FieldPositionChanged;
            historyReportDataPresenter.RecordFilterChanged += this.RecordFilterChanged;
            ((INotifyPropertyChanged)historyReportDataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged += this.SortedFields_PropertyChanged;

            var reportView = new TabularReportView();
            reportView.ExcludeExpandedState = true;
            reportView.Theme = ResourceStrings.Lookup(182656);
            historyReportDataPresenter.ReportView = reportView;
        }

        /// <summary>
        /// Every copied cell is switched to display text. Float cells are formatted with the market
        /// of the row's symbol and the column's indicator format. A float cell becomes an empty
        /// string when its record is missing or special, its item is not a CalculatedRow, no
        /// GridViewModel is found, the model is faulted, or no market matches. Values of other
        /// types are kept as they are.
        /// </summary>
        private void historyReportDataPresenter_ClipboardCopying(object sender, ClipboardCopyingEventArgs e)
        {
            for (int recordIndex = 0; recordIndex < e.Values.RecordCount; recordIndex++)
            {
                for (int fieldIndex = 0; fieldIndex < e.Values.FieldCount; fieldIndex++)
                {
                    var cellValue = e.Values[recordIndex, fieldIndex];
                    cellValue.IsDisplayText = true;
                    if (!(cellValue.Value is float))
                        continue;

                    var record = e.GetSourceRecord(recordIndex);
                    if (record == null || record.IsSpecialRecord)
                    {
                        cellValue.Value = "";
                        continue;
                    }

                    var row = record.DataItem as CalculatedRow;
                    if (row == null)
                    {
                        cellValue.Value = "";
                        continue;
                    }

                    // The model may be the DataContext itself or the Data of an
                    // ObjectDataProvider.
                    var viewModel = record.DataPresenter.DataContext as GridViewModel;
                    if (viewModel == null)
                    {
                        var provider = record.DataPresenter.DataContext as ObjectDataProvider;
                        if (provider != null)
                            viewModel = provider.Data as GridViewModel;
                    }

                    if (viewModel == null || viewModel.Faulted == true)
                    {
                        cellValue.Value = "";
                        continue;
                    }

                    // The source field's name gives the indicator item whose Format is used.
                    var indicatorItem = IndicatorHelpers.GetIndicatorItem(e.GetSourceField(fieldIndex).Name);
                    var market = viewModel.MarketFromSymbol(row.Symbol);
                    cellValue.Value = market == null ? "" : MarketFormatter.ToString(market, indicatorItem.Format, cellValue.Value);
                }
            }
        }

        private void RetryLoadData(object sender, ExecutedRoutedEventArgs e)
        {
            this.RetryLoadData();
        }

        /// <summary>
        /// Clears the fault and loading flag, then runs LoadData on the thread pool. _model is read
        /// again inside the task, so if Dispose has cleared it by then, nothing loads.
        /// </summary>
        private void RetryLoadData()
        {
            _model?.ResetFault();
            _model?.ClearLoadingFlag();
            Task.Run(() => _model?.LoadData());
        }

        private void GoOnlineAndRetryLoadData(object sender, ExecutedRoutedEventArgs e)
        {
            // Sets online mode before retrying.
            MainViewModel.Instance.IsOnline = true;
            this.RetryLoadData();
        }

        /// <summary>
        /// Detaches every handler added in SubscribeToViewEvents, GridView_Loaded and
        /// OnInitialized, then sets _model to null so the null-checked handlers do nothing. The
        /// watcher is disposed and the info bar cleaned up.
        /// </summary>
        public void Dispose()
        {
            if (_model != null)
            {
                _model.BeginApplyViewTemplate -= this.BeginApplyViewTemplate;
                _model.PropertyChanged -= this.gridViewModel_PropertyChanged;
                _model.CalculationsComplete -= this.CalculationsComplete;
                _model.ColumnsCalculated -= this.ColumnsCalculated;
                _model.ColumnsCreated -= this.ColumnsCreated;
                _model.ColumnFilterRemoved -= this.ColumnFilterRemoved;
                _model.EndApplyViewTemplate -= this.EndApplyViewTemplate;
                _model.ColumnsPositionChanged -= this.HandleColumnsPositionChanged;
                _model.GridRefreshNeeded -= this.HandleGridRefreshNeeded;
                _model.Model?.UnSubscribeIndicatorsChanged(this.Indicators_CollectionChanged);
                _model.DurationRangeChanged -= this.FocusDataPresenter;
                _model = null;
            }
            ((INotifyPropertyChanged)historyReportDataPresenter.DefaultFieldLayout.SortedFields).PropertyChanged -= SortedFields_PropertyChanged;
            historyReportDataPresenter.FieldPositionChanged -= this.FieldPositionChanged;
            historyReportDataPresenter.RecordFilterChanged -= RecordFilterChanged;
            _watcher?.Dispose();
            infoBar.Cleanup();
        }

        public string GetViewLayout() { return ""; }

        private void DragSource_DragStart(object sender, Infragistics.DragDrop.DragDropStartEventArgs e)
        {
            // The drag payload is the model's description, so _model must be set.
            e.Data = _model.Description;
        }

        internal void UpdateViewModel()
        {
            _model.Model?.UpdateView();
        }

        /// <summary>
        /// Each paging command is unavailable without a model. The pairs are CanRefreshBars with
        /// LoadNewerBarsAsync, CanLoadPredictions with LoadBars, CanRefreshPredictions with
        /// ReloadBars, and CanLoadBars2 with LoadOlderBarsAsync.
        /// </summary>
        private void CanExecuteFirstPageCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _model switch
            {
                null => false,
                _ => this._model.CanRefreshBars(),
            };
        }

        private void FirstPageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_model is null)
                return;
            // The returned task is not awaited, so the handler returns at once.
            this._model.LoadNewerBarsAsync();
        }

        private void CanExecutePreviousPageCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _model switch
            {
                null => false,
                _ => this._model.CanLoadPredictions(),
            };
        }

        private void PreviousPageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_model is null)
                return;
            this._model.LoadBars();
        }

        private void CanExecuteNextPageCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _model switch
            {
                null => false,
                _ => this._model.CanRefreshPredictions(),
            };
        }

        private void NextPageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_model is null)
                return;
            this._model.ReloadBars();
        }

        private void CanExecuteLastPageCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _model switch
            {
                null => false,
                _ => this._model.CanLoadBars2(),
            };
        }

        private void LastPageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_model is null)
                return;
            // The returned task is not awaited, as with the first-page command.
            this._model.LoadOlderBarsAsync();
        }

        private void customDatesPopup_Closed(object sender, EventArgs e)
        {
            // On close, the combo is set back to the model's current range description and the
            // duration-changing state is ended; opening the popup sets it.
            if (_model != null)
            {
                dateRangeComboBox.SelectedItem = _model.DurationRange.Range.Description();
                _model.IsDurationChanging = false;
            }
        }

        private void customDatesPopup_Opened(object sender, EventArgs e)
        {
            if (_model != null)
                _model.IsDurationChanging = true;
        }

        /// <summary>
        /// Relies on HandleCustomDateChanged enabling OK only when both dates are set. A change is
        /// either date missing or differing from the model, where null counts as DateTime.MinValue.
        /// On a change, days is the whole days toDate lies past Newest, or 0; otherwise it stays
        /// LookForward. For example, toDate 3.5 days after Newest gives 3. A toDate equal to Newest
        /// always gives 0.
        /// </summary>
        private void CustomDatesPopupOKClick(object sender, RoutedEventArgs e)
        {
            var fromDate = customDateFromEditor.Value as DateTime?;
            var toDate = customDateToEditor.Value as DateTime?;

            bool isDateRangeChanged = !fromDate.HasValue || fromDate.Value != (_model.CustomDateFrom ?? DateTime.MinValue);
            if (!isDateRangeChanged)
                isDateRangeChanged = !toDate.HasValue || toDate.Value != (_model.CustomDateTo ?? DateTime.MinValue);

            int days = _model.DurationRange.LookForward;
            if (isDateRangeChanged)
            {
                // A changed range marks the portfolio as unsaved.
                PortfolioViewModel.MarkAsDirty();
                if (toDate.Value > _model.Newest)
                {
                    TimeSpan daysDiff = toDate.Value.Subtract(_model.Newest);
                    days = (int)daysDiff.TotalDays;
                }
                else
                {
                    days = 0;
                }
            }

            if (toDate.Value == _model.Newest)
                days = 0;

            customDatesPopup.IsOpen = false;
            _model.Reconfigure(_model.DurationRange.Duration, BarRange.Custom, fromDate.Value, toDate.Value, days);
        }

        private void HandleCustomDateChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var fromDate = customDateFromEditor.Value as DateTime?;
            var toDate = customDateToEditor.Value as DateTime?;
            // OK is enabled only when both dates are set and the end is strictly after the start.
            customDatesOkButton.IsEnabled = fromDate != null && toDate != null && toDate > fromDate;
        }

        private void CustomDatesPopupCancelClick(object sender, RoutedEventArgs e)
        {
            customDatesPopup.IsOpen = false;
            // Cancel drops the edit and puts the combo back to the model's current range.
            dateRangeComboBox.SelectedItem = _model.DurationRange.Range.Description();
        }

        private void dateRangeControl_DropDownClosed(object sender, EventArgs e)
        {
            // Turns the selected description back into a BarRange; the popup opens only for
            // Custom.
            var range = EnumUtils.GetEnumFromDescription<BarRange>(dateRangeComboBox.SelectedItem as string);
            customDatesPopup.IsOpen = (range == BarRange.Custom);
        }

        /// <summary>
        /// A null template is ignored. Otherwise the presenter reset is scheduled before the
        /// template is applied, and the menus are then updated.
        /// </summary>
        private void SetGridView(DataModel.Template template)
        {
            if (template == null)
                return;

            Log.Message(string.Format(ResourceStrings.Lookup(182679), template.Name));

            ViewFieldBuilder.SchedulePresenterReset(historyReportDataPresenter);

            _model.ApplyTemplate(template, true);
            ViewManager.UpdateMenus(Shared.ViewType.HistoryGrid, true);
        }

        private void SaveCustomViewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The current view and indicators are saved as a template, which is applied only when
            // the save succeeds.
            if (ViewManager.TrySaveViewAsTemplate(_model.Model.View, _model.Indicators, out var customTemplate))
                this.SetGridView(customTemplate);
        }

        private void LoadCustomViewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A null result means the picker was cancelled. A path that is not a file shows an
            // error; otherwise the template is read relative to the application directory.
            var templateFileName = ViewManager.PickCustomView(Shared.ViewType.HistoryGrid);
            if (templateFileName == null)
                return;
            if (!templateFileName.IsFile())
            {
                new MessageService().ShowError(string.Format(ResourceStrings.Lookup(182716), templateFileName, ResourceStrings.Lookup(182751)));
                return;
            }
            var fromTemplate = TemplateFile.ReadTemplateOrView(Tools.AppDirectory(), templateFileName);
            this.SetGridView(fromTemplate);
        }

        private void SelectCustomViewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetGridView(e.Parameter as DataModel.Template);
        }

        /// <summary>
        /// The header found on mouse down and used on mouse up: either a LabelPresenter or a
        /// FieldGroupLabelPresenter.
        /// </summary>
        private ContentControl _labelpresenter;

        /// <summary>
        /// A header is captured only when none is pending. The original source is checked first,
        /// then an ancestor LabelPresenter, then an ancestor FieldGroupLabelPresenter.
        /// </summary>
        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_labelpresenter == null)
            {
                var labelPresenter = e.OriginalSource as LabelPresenter;
                if (labelPresenter != null)
                {
                    _labelpresenter = labelPresenter;
                    return;
                }
                else
                {
                    var element = e.OriginalSource as FrameworkElement;
                    if (element != null)
                    {
                        var presenter = element.FindParent<LabelPresenter>();
                        if (presenter != null)
                        {
                            _labelpresenter = presenter;
                            return;
                        }

                        var groupPresenter = element.FindParent<FieldGroupLabelPresenter>();
                        if (groupPresenter != null)
                            _labelpresenter = groupPresenter;
                    }
                }
            }
        }

        /// <summary>
        /// After a header drag or click, this writes column ordinals for the field, or for each
        /// field in the group. It then marks the portfolio dirty when needed and releases the
        /// captured header.
        /// </summary>
        private void HandlePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_labelpresenter == null)
                return;

            if (_labelpresenter as LabelPresenter is { } labelpresenter)
            {
                SetColumnOrdinal(labelpresenter.FieldItem);
            }
            else if (_labelpresenter as FieldGroupLabelPresenter is { } groupPresenter)
            {
                var items = groupPresenter.FieldItem.Fields();
                foreach (var item in items)
                    SetColumnOrdinal(item);
            }

            // The model is reset before its dirty flag is read: while the view is shown, Reset
            // compares it with its template and sets the flag from that.
            _model?.Reset();
            if (_model?.IsViewDirty ?? false)
                PortfolioViewModel.MarkAsDirty();

            _labelpresenter = null;
        }

        /// <summary>
        /// Works only when the field's Tag is a ViewIndicatorItem whose ViewModelObject is a
        /// Column; the calculated index is cut down to an int.
        /// </summary>
        internal static void SetColumnOrdinal(FieldItem item)
        {
            if (item.Tag is ViewIndicatorItem indicatorItem)
            {
                if (indicatorItem.ViewModelObject is DataModel.Column column)
                {
                    column.Ordinal = (int)item.CalculatedItemIndex;
                }
            }
        }

        private void MarketDetailsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Telemetry.Track(ResourceStrings.Lookup(182808));

            // The dialog gets a null symbol when there is no model; the returned view is not used.
            var propertiesView = MarketPropertiesView.ShowPropertiesDialog(_model?.Symbol);
        }

        private void LocateInMarketTreeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Telemetry.Track(ResourceStrings.Lookup(182871));

            var view = ApplicationServices.Instance.MainView;
            // Nothing happens when there is no main view.
            view?.ProcessViewSymbol(_model?.Symbol);
        }
    }
}
