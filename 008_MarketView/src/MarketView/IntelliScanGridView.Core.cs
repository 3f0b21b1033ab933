using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Reporting;
using Infragistics.Windows.Selection;
using Microsoft.Licensing;
using ModelView.Features.PropertyView;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Views;
using Shared;
using Themes;
using Utility;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class IntelliScanGridView : UserControl, IExportableGrid, IContentView, IDisposable
    {

        #region Fields 

        public static RoutedCommand ControlWCommand = new RoutedCommand();

        /// <summary>
        /// The model source
        /// </summary>
        private object modelSource; 
   
        /// <summary>
        /// The data context
        /// </summary>
        private readonly object dataContext;
        /// <summary>
        /// The intelli scan model
        /// </summary>
        private IntelliScanViewModel viewModel;
        /// <summary>
        /// The indicators helper
        /// </summary>
        private ModelLocator indicatorsHelper;
        /// <summary>
        /// The symbols
        /// </summary>
        private readonly IList<ViewSymbol> symbols;
        private bool legacyFiltersEnabled;
        /// <summary>
        /// The deleted records
        /// </summary>
        private IEnumerable<CalculatedRow> deletedRecords;
        private ContentControl reportHost;
        private Guid instanceId;
        private CalculatedRow currentItem;

        private readonly ComparisonOperator[] comparisonOperators;

        private readonly string[] operatorLabels;


        private readonly string[] columnNames;

        /// <summary>
        /// The cell state saved while printing
        /// </summary>
        private (Cell cell, object dataItem, Record record, object selectedItem) savedCellState;
        private bool isCreatingColumns;
        private bool isLoadingModel;
        private bool isApplyingTemplate;
        private int selectionCount;
        private bool isPrinting;
        /// <summary>
        /// The properties view
        /// </summary>
        private MarketPropertiesView propertiesView;
        private bool isLoaded;
        private bool hasUnknownComponent;

        #endregion Fields 

        public IntelliScanGridView()
        {
            InitializeComponent();
            dataContext = new object();
            symbols = new List<ViewSymbol>();
            instanceId = Guid.NewGuid();
            // The operators that a saved filter can hold (ConvertComparisonOperator); the grid's
            // own drop-down entries are all kept.
            comparisonOperators = Enum.GetValues(typeof(ComparisonOperator)).Cast<ComparisonOperator>().ToArray();
            operatorLabels = new string[0];
            columnNames = new string[0];
            // The handlers that Dispose unregisters.
            Slps.License.LicenseChanged += LicenseChanged;
            Utility.Messaging.Messenger.Default.Register<ThemeChangedMessage>(this, OnThemeChanged);
            Utility.Messaging.Messenger.Default.Register<MarkerKindChangedMessage>(this, OnApplicationSettingChanged);
        }

        #region Disposal 

        /// <inheritdoc />
        /// <summary>Free all resources.</summary>
        public void Dispose()
        {
            // Unsubscribes the license, dispatcher and message handlers so this view no longer
            // receives them after disposal.
            propertiesView?.CloseView();
            Slps.License.LicenseChanged -= LicenseChanged;
            Dispatcher.UnhandledException -= Dispatcher_UnhandledException;
            Utility.Messaging.Messenger.Default.Unregister(this);
            indicatorsHelper?.Dispose();
            viewModel?.Dispose();
            infoBar.Cleanup();
        }

        #endregion Disposal 

        #region Public Methods 

        /// <summary>Called [copy].</summary>
        /// <param name="parameter">The parameter.</param>

        public void Copy(object parameter)
        {
        }

        /// <summary>Creates a copy of this view sharing its data context.</summary>
        /// <returns>The copy.</returns>
        public IntelliScanGridView Clone()
        {
            // The clone shares this view's data context rather than copying it.
            var clone = new IntelliScanGridView();
            clone.DataContext = DataContext;
            clone.modelSource = DataContext;
            return clone;
        }

        /// <inheritdoc />
        /// <summary>Generates a report graphical element.</summary>
        /// <returns>The graphical element</returns>
        public Report GenerateReport()
        {
            var report = new Report();
            var settings = report.ReportSettings;
            // Mosaic splits a wide grid across several pages; Scale shrinks it to fit the page
            // width.
            settings.HorizontalPaginationMode = ApplicationContext.Instance.ScaleGridPrinting ? HorizontalPaginationMode.Scale : HorizontalPaginationMode.Mosaic;
            report.ReportSettings.RepeatType = RepeatType.PageBreak;
            PrintSettingsManager.ApplyPrintSettings(report, Shared.ViewType.IntelliScanGrid);
            ResourceLookup.ApplyReportTemplates(report, this);
            report.PageHeader = DataContext;
            var copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
            report.PageFooter = copyright.Copyright;
           
            var datapresenter = GetDataPresenter();
            var container = (FrameworkElement)datapresenter.Parent;

            double width = container.ActualWidth;
            double currentWidth;
            double curheight;
            double newheight;
            // Repeats layout passes until the container's width stops changing between two reads,
            // so the snapshot and report use a settled size.
            do
            {
                currentWidth = container.ActualWidth;
                container.UpdateLayout();
                curheight = currentWidth;
                newheight = container.ActualWidth;
            } while (curheight != newheight);


            // Pins the container to the width read before the layout loop, so later layout changes
            // do not resize the grid being printed.
            container.Width = width;
            ViewFieldBuilder.ReorderRecords(datapresenter);

            // The bitmap is sized from the presenter's rendered size at 96 DPI, so it matches the
            // on-screen pixels; a zero-sized presenter yields an empty snapshot.
            var bitmap = new RenderTargetBitmap((int) datapresenter.ActualWidth, (int) datapresenter.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(datapresenter);

            logoImage.UpdateLayout();
            logoImage.Source = bitmap;
            logoImage.InvalidateVisual();
            logoImage.Visibility = Visibility.Visible;

            // Active and selected state is saved before being cleared so that ReportCompleted can
            // restore it; clearing keeps the focus and selection highlight out of the printed
            // grid.
            savedCellState = new ValueTuple<Cell, object, Record, object>(datapresenter.ActiveCell, datapresenter.ActiveDataItem, datapresenter.ActiveRecord, datapresenter.SelectedDataItem);
            datapresenter.ActiveCell = null;
            datapresenter.ActiveDataItem = null;
            datapresenter.ActiveRecord = null;
            datapresenter.SelectedDataItem = null;
            // Filtering is turned off while printing so the filter row is not rendered;
            // ReportCompleted always turns it back on rather than restoring the prior value.
            datapresenter.FieldSettings.AllowRecordFiltering = false;
            ThemeHelper.SetReportTheme(datapresenter);

            // Print colours stay on until ReportCompleted switches them off, so every
            // GenerateReport call must be followed by ReportCompleted.
            viewModel.UpdateColorsForPrint(inReport: true);
            var embeddedVisualReport = new EmbeddedVisualReportSection(datapresenter);
            report.Sections.Add(embeddedVisualReport);
            return report;
        }

        /// <inheritdoc />
        /// <summary>Notifies that the report has been completed.</summary>
        public void ReportCompleted()
        {
            // Undoes GenerateReport in reverse: theme and colours first, then the saved active
            // cell, record and selection, then filtering and the snapshot image.
            ThemeHelper.ClearReportTheme(GetDataPresenter());

            viewModel.UpdateColorsForPrint(inReport: false);
            GetDataPresenter().ActiveCell = savedCellState.cell;
            GetDataPresenter().ActiveDataItem = savedCellState.dataItem;
            GetDataPresenter().ActiveRecord = savedCellState.record;
            GetDataPresenter().SelectedDataItem = savedCellState.selectedItem;
            GetDataPresenter().FieldSettings.AllowRecordFiltering = true;
            logoImage.Visibility = Visibility.Collapsed;
            ((FrameworkElement)GetDataPresenter().Parent).Width = double.NaN;
            ScheduleColumnPositionUpdate();
        }

        #endregion Public Methods 

        #region Private Methods 

        private void OnThemeChanged(ThemeChangedMessage m)
        {
            viewModel?.UpdateAfterThemeChange();
        }

        private void OnApplicationSettingChanged(MarkerKindChangedMessage msg)
        {
            if (msg.Kind == ToggleState.On)
            {
                // Filters are only reset when the legacy setting has actually changed since the
                // last message, so repeated On messages do nothing.
                if (legacyFiltersEnabled != ApplicationContext.Instance.LegacyIntellisScanFilters)
                {
                    // Captures the negation of the old mode before it is overwritten; it is passed
                    // on so ApplyFormFilter knows which way the mode switched.
                    var compareFilters = !legacyFiltersEnabled;
                    legacyFiltersEnabled = ApplicationContext.Instance.LegacyIntellisScanFilters;
                    // Grid record filters and view-model column filters are both cleared, because
                    // filters from one mode do not carry over to the other.
                    DataPresenter.DefaultFieldLayout.RecordFilters.Clear();
                    viewModel.ClearColumnFilters();
                    viewModel.ApplyFormFilter(RowHighlighter.IsEnabled(), compareFilters);
                }
            }
        }

        /// <summary>
        /// Selects the trend.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void SelectTrend(object sender, ExecutedRoutedEventArgs e)
        {
            var trend = e.Parameter as string;
            viewModel?.AddOrRemovePredictiveIndicatorsByHotKey(trend);
        }

        private void NotifyLicenseChanged()
        {
            SettingsViewModel.Instance.Notify(new[] { ResourceStrings.Lookup(18770) });
        }

        private void LicenseChanged(object sender, EventArgs e)
        {
            NotifyLicenseChanged();
        }

        public void NotifyGotFocus()
        {
        }

        /// <summary>
        /// Shows the properties.
        /// </summary>
        /// <param name="parameter">The indicator to show, if any.</param>
        public void Properties(object parameter)
        {
            // Field positions are applied before the dialog opens so it shows the current column
            // order.
            ViewFieldBuilder.ApplyFieldPositions(GetDataPresenter());
            // An indicator parameter is passed with the view model so the dialog can open on that
            // indicator.
            if (parameter is IChartIndicator)
            {
                PropertiesView.ShowPropertiesDialog(new object[] { viewModel, parameter });
            }
            else
            {
                PropertiesView.ShowPropertiesDialog(viewModel);
            }
        }

        /// <summary>
        /// Handles the Executed event of the AddToPortfolioCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void AddToPortfolioCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Pending dispatcher frames are processed before the idle update is scheduled.
            DispatcherHelper.PumpFrames();
            ScheduleApplicationIdleUpdate();
        }

        /// <summary>
        /// Handles the CanExecute event of the AddToPortfolioCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void CanExecuteAddToPortfolioCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when at least one selected record is an ISelectableItem.
            e.CanExecute = LinqHelper.IsAny<ISelectableItem>(GetDataPresenter().SelectedItems.Records);
        }

        /// <summary>
        /// Determines whether this instance [can execute export command handler] the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void CanExecuteExportCommandHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export depends on the grid having records at all, not on a selection.
            e.CanExecute = GetDataPresenter().Records.Any();
        }

        /// <summary>
        /// Determines whether this instance [can execute new tab from selected markets command] the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void CanExecuteNewTabFromSelectedMarketsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike the other handlers, a null presenter leaves the command disabled instead of
            // throwing.
            e.CanExecute = GetDataPresenter()?.SelectedItems.Records.Any() ?? false;
        }

        private void CanExecuteOpenCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetDataPresenter().SelectedItems.Records.Any();
        }

        private void CanExecuteMarketDetailsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetDataPresenter().SelectedItems.Records.Any();
        }

        /// <summary>
        /// Determines whether this instance [can execute locate in market tree] the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void CanExecuteLocateInMarketTree(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetDataPresenter().SelectedItems.Records.Any();
        }

        private void CanExecuteOpenReportCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetDataPresenter().SelectedItems.Records.Any();
        }

        /// <summary>
        /// Handles the ColumnsCreated control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ColumnsCreated(object sender, EventArgs e)
        {
            // Guard against re-entry: the work below can raise ColumnsCreated again, and the flag
            // is reset in finally so an exception cannot leave it set.
            if (isCreatingColumns)
            {
                return;
            }

            isCreatingColumns = true;
            try
            {
                UpdateIndicatorItems(sender);

                // Indicator items are updated first so the scheduled snapshot sees the current set
                // before they are applied to the grid.
                ViewFieldBuilder.ScheduleIndicatorSnapshot(GetDataPresenter(), viewModel.Model.IndicatorItems, ViewKind.IntelliScan);
                ApplyIndicatorItems(sender);
                RefreshFilterState();
            }
            finally
            {
                isCreatingColumns = false;
            }
        }

        private void RefreshFilterState()
        {
        }

        /// <summary>
        /// Columns the filter removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
        private void ColumnFilterRemoved(object sender, CancelEventArgs e)
        {
            var columnName = sender as string;
            // Cancels removal of the filter when the field filters could not be cleared; a sender
            // that is not a string gives a null column name.
            e.Cancel = !ViewFieldBuilder.TryClearFieldFilters(GetDataPresenter(), columnName);
            RefreshFilterState();
        }

        /// <summary>
        /// Dispatchers the UnhandledException.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Threading.DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only these two exception types are marked handled; every other dispatcher exception
            // still propagates normally.
            if (e.Exception is IndexOutOfRangeException || e.Exception is TargetInvocationException)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Exports the command handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void ExportCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return;
            }

            // Finds the dock manager by resource-named elements under the main window; a missing
            // element or a non-Grid window content throws a NullReferenceException here.
            var dockManager = ((Application.Current.MainWindow.Content as Grid).FindName(ResourceStrings.Lookup(183635)) as UserControl).FindName(ResourceStrings.Lookup(183686)) as XamDockManager;
            // Exports every closable pane that can be exported, in activation order, not only this
            // view.
            var exportableGrids = DockingHelper.GetClosablePanes(dockManager, PaneNavigationOrder.ActivationOrder)
                                               .Select(pane => pane.Content)
                                               .OfType<IExportableGrid>();

            new ExportService().Export(ResourceStrings.Lookup(129120), exportableGrids, null, null, "", true);
        }

        /// <summary>
        /// Gets the data presenter.
        /// </summary>
        /// <returns>XamDataPresenter.</returns>
        public XamDataPresenter GetDataPresenter()
        {
            return DataPresenter;
        }

        /// <summary>
        /// Gets the data title.
        /// </summary>
        /// <param name="useFullName">if set to <c>true</c> [use full name].</param>
        /// <returns>System.String.</returns>
        public string GetDataTitle(bool useFullName)
        {
            return viewModel.Title;
        }

        /// <summary>
        /// Fields the position changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FieldPositionChangedEventArgs"/> instance containing the event data.</param>
        private void FieldPositionChanged(object sender, Infragistics.Windows.DataPresenter.Events.FieldPositionChangedEventArgs e)
        {
            // Each field maps to its actual column, or to its default column when it has never
            // been moved; a later duplicate name overwrites the earlier one.
            var positions = new Dictionary<string, int>();
            foreach (Field field in GetDataPresenter().DefaultFieldLayout.Fields)
            {
                FieldPosition position = field.ActualPosition ?? field.DefaultPosition;
                positions[field.Name] = position.Column;
            }
            viewModel.UpdateColumnOrdinals(positions);

            // Column order is stored in the view model first, then a position update is scheduled
            // so the grid follows.
            ScheduleColumnPositionUpdate();
        }

        /// <summary>
        /// Indicators the items collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="IndicatorsChangedEventArgs"/> instance containing the event data.</param>
        private void Indicators_CollectionChanged(object sender, IndicatorsChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Collapse only hides fields; Expanded refreshes just the affected indicators.
                case ViewMode.Collapsed:
                    ViewFieldBuilder.ScheduleFieldCollapse(GetDataPresenter());
                    break;
                case ViewMode.Expanded:
                    ViewFieldBuilder.ScheduleIndicatorRefresh(GetDataPresenter(), e.Affected, ViewKind.IntelliScan);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Handles the InitializeRecord event of the IntelliScanDataPresenter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Infragistics.Windows.DataPresenter.Events.InitializeRecordEventArgs"/> instance containing the event data.</param>
        private void IntelliScanDataPresenter_InitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // A failing sort refresh is reported to the user rather than stopping record
            // initialisation.
            try
            {
                e.Record.RefreshSortPosition();
            }
            catch (Exception exc)
            {
                new MessageService().ShowError(exc);
            }
        }

        #endregion Private Methods 
    }
}
