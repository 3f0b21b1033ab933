using Infragistics.Windows.Controls;
using System.Linq;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using ModelView;
using ModelView.Commands;
using ModelView.ViewModels;
using ModelView.Views;
using System.Windows.Input;
using ModelView.Models;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows.Data;
using System.ComponentModel;
using System.Diagnostics;
using Utility.Helpers;
using DataModel;

namespace MarketView
{
	internal sealed partial class IntelliScanGridView : UserControl, ModelView.Services.IExportableGrid, IContentView, IDisposable
	{
		private void IntelliScanDataPresenter_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// This is a hack to workaround a problem wherein the grid does not select
			// the record being clicked with the right button.
			lock (dataContext)
			{
				if (e.OriginalSource == null) return;

				var elem = e.OriginalSource as FrameworkElement;
				if (elem == null) return;

				var dr = elem.DataContext as DataRecord;
				if (dr == null) return;

				// Only rows whose item is a CalculatedRow are selected this way; other records
				// keep the grid's default right-click behaviour.
				if (!(dr.DataItem is CalculatedRow)) return;

				var dp = e.Source as XamDataPresenter;
				if (dp == null) return;

				// A record that is already selected is left alone, so right-clicking inside a
				// multi-selection keeps the whole selection for the context menu.
				if (dp.SelectedItems.Records.Contains(dr)) return;

				// isLoaded stays true only while the selection is cleared, so handlers that check
				// it can tell this programmatic clear from a user action; the finally resets it
				// even if Clear throws.
				isLoaded = true;
				dp.ActiveRecord = dr;
				try
				{
					dp.SelectedItems.Records.Clear();
				}
				finally
				{
					isLoaded = false;
				}

				// The clicked record is added after the clear and outside the isLoaded window, so
				// the selection change for the new record is handled normally.
				dp.SelectedItems.Records.Add(dr);
			}
		}
		/// <summary>
		/// Occurs when node properties are modified
		/// </summary>
		private void Ivm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var propertyName = e.PropertyName;
			if (propertyName == nameof(ModelView.Models.ViewIndicator.Label))
			{
				ApplyIndicator(sender as ModelView.Models.ViewIndicator);
			}
			else if (propertyName == nameof(IntelliScanViewModel.FormFilter))
			{
				// Column filters are dropped only when neither the form filter nor the filter row
				// is in use, so the view model and the grid stay in step.
				if (!viewModel.UseFormFilter && !viewModel.ShowFilter)
				{
					viewModel.ClearColumnFilters();
					DataPresenter.DefaultFieldLayout.RecordFilters.Clear();
				}
			}
			else if (propertyName == nameof(IntelliScanViewModel.HasDataError))
			{
				// Queued on the dispatcher so the record selector moves after the layout has
				// reacted to the data error flag (ApplyRecordSelectorLocation reads it).
				Dispatcher.BeginInvoke(new Action(ApplyRecordSelectorLocation), System.Windows.Threading.DispatcherPriority.Normal);
			}
			else if (propertyName == nameof(GridViewModel.CalculatedValuesCount))
			{
				// A scan's new rows: the grid shows them again, also after a reset
				// (ResetDataPresenter) cleared its data source when the scan began.
				DataPresenter.DataSource = viewModel.CalculatedValues;
			}
		}
		/// <summary>
		/// Handles begin adding indicators event by resetting the data presenter.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private void Helper_BeginAddIndicators(object sender, EventArgs e)
		{
			ResetDataPresenter();
		}
		/// <summary>
		/// Handles new tab from selected markets execute event.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private void NewTabFromSelectedMarketsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			List<ViewSymbol> symbolsFromSelection =
			DataPresenter.SelectedItems.Records.OfType<DataRecord>().
				Select(dataRecord => ((CalculatedRow)dataRecord.DataItem).Symbol).
				ToList();

			ViewCommands.AddNewIntelliScan.Execute(
				symbolsFromSelection, Application.Current.MainWindow);
		}
		/// <summary>
		/// Handles new tab command execution.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private void NewTabCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ViewCommands.AddNewIntelliScan.Execute(
				null, Application.Current.MainWindow);
		}
		/// <summary>
		/// Handles object data provider data changed event.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private void ObjectDataProvider_DataChanged(object sender, EventArgs e)
		{
			Utility.Logging.Log.Diagnostics(nameof(ObjectDataProvider_DataChanged));

			InitializeViewModel();

			Utility.Logging.Log.Diagnostics(nameof(ObjectDataProvider_DataChanged));
		}
		private void InitializeViewModel()
		{
			if (modelSource != null)
			{
				// Setting DataContext can raise the data-changed event again and re-enter this
				// method; the flag makes that nested call return at once instead of recursing.
				if (isLoadingModel) return;
				isLoadingModel = true;
				try
				{
					DataContext = modelSource;
				}
				finally
				{
					isLoadingModel = false;
				}
				// The DataContext may be the view model itself or an ObjectDataProvider that
				// carries it as a parameter, so both forms are tried.
				viewModel = (DataContext as IntelliScanViewModel) ?? GetParameterViewModel(DataContext as ObjectDataProvider) as IntelliScanViewModel;
			}
			else
			{
				var ivm = ModelLocator.GetModel<IntelliScanViewModel>(this);
				if (ivm == null) return;
				viewModel = ivm;
			}

			BindDescriptionAndHeader(viewModel);

			if (viewModel.Model == null)
			{
				viewModel.Model = DataContext as IntelliScanViewModel2;
			}

			// Without a model the handlers below are never attached, so this view stays unbound
			// until a later data change supplies one.
			if (viewModel.Model == null) return;
			var model = DataContext as IntelliScanViewModel2;

			// Handlers are attached each time this runs and none are removed here, so a second run
			// on the same view model would attach each handler twice.
			viewModel.ColumnsCreated += ColumnsCreated;
			viewModel.ColumnFilterRemoved += ColumnFilterRemoved;
			viewModel.Model.SubscribeIndicatorsChanged(Indicators_CollectionChanged);
			viewModel.PropertyChanged += Ivm_PropertyChanged;

			indicatorsHelper = new ModelLocator(this);
			viewModel.BeginApplyViewTemplate += ViewModel_BeginApplyViewTemplate;
			viewModel.EndApplyViewTemplate += ViewModel_EndApplyViewTemplate;
			viewModel.ColumnsPositionChanged += HandleColumnPositionChanged;
			viewModel.GridRefreshNeeded += HandleGridRefreshNeeded;

			viewModel.Initialize(model);
			if (modelSource == null)
			{
				// A view with no indicator items is treated differently by the template, so IsNone
				// is passed through.
				viewModel.ApplyViewTemplate(viewModel.Model.IndicatorItems.IsNone());
			}
			else
			{
				// isApplyingTemplate marks the template run started here so template handlers can
				// tell it apart; it is not reset if ApplyViewTemplate throws.
				isApplyingTemplate = true;
				viewModel.ApplyViewTemplate(false);
				isApplyingTemplate = false;
				// The template may add or move fields, so field order is assigned again once it
				// has run.
				ViewFieldBuilder.AssignFieldOrder(DataPresenter.DefaultFieldLayout.Fields);
			}
			// The scan starts once the template has filled the indicators it computes.
			_ = viewModel.PerformLoadTaskAsync();
			// This is attached last, after the template has been applied, so the template run does
			// not trigger a reset.
			indicatorsHelper.BeginAddIndicators += new EventHandler(Helper_BeginAddIndicators);
		}
		private void HandleGridRefreshNeeded(object sender, EventArgs e)
		{
			ViewFieldBuilder.ReorderRecords(DataPresenter);
		}

		/// <summary>
		/// Handles open selected chart execute event.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private async void OpenChartCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (DataPresenter.ActiveRecord == null) return;

				// The record's market opens as a chart pane of the main window.
				await ModelView.Views.Helpers.CollectionHelper.OpenViewsFromIntelliscan(ViewKind.Chart, GetRows(DataPresenter.ActiveRecord), null, null, null);
			}
			catch (Exception ex)
			{
				// This is an async void handler, so an exception not caught here would reach the
				// dispatcher and could end the application.
				Utility.Logging.Log.Error(ex);
			}
		}
		/// <summary>
		/// Handles open grid command execution.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private async void OpenGridCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (DataPresenter.ActiveRecord == null) return;

				await ModelView.Views.Helpers.CollectionHelper.OpenViewsFromIntelliscan(ViewKind.Grid, GetRows(DataPresenter.ActiveRecord), null, null, null);
			}
			catch (Exception ex)
			{
				Utility.Logging.Log.Error(ex);
			}

		}

		private static IEnumerable<CalculatedRow> GetRows(params Record[] records) =>
			records.OfType<DataRecord>().Select(d => d.DataItem).OfType<CalculatedRow>();

		/// <summary>
		/// The view model an ObjectDataProvider supplies as its data.
		/// </summary>
		private static object GetParameterViewModel(ObjectDataProvider provider) => provider?.Data;

		internal IEnumerable<IndicatorRow> GetSelectedRows()
		{
			return DataPresenter.
				SelectedItems.Records.OfType<DataRecord>().
				Select(d => d.DataItem).
				OfType<IndicatorRow>();
		}
		/// <summary>
		/// Handles market details command execution.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private void MarketDetailsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var selectedCharts = GetSelectedRows();
			var selectedChartObject = selectedCharts.FirstOrDefault();
			var selectedSymbol = selectedChartObject == null ?
				null :
				selectedChartObject.Symbol;

			var marketProperties = ModelView.Views.MarketPropertiesView.ShowMarketPropertiesView(selectedSymbol, null, null);
		}
		/// <summary>
		/// Handles web search command execution.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private void WebSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var selectedCharts = GetSelectedRows();
			var selectedChartObject = selectedCharts.FirstOrDefault();
			var selectedSymbol = selectedChartObject == null ?
				null :
				selectedChartObject.Symbol;

			if (selectedSymbol != null)
			{
				var _url = e.Parameter?.ToString();
				ApplicationServices.Instance.SearchWebForSymbol(selectedSymbol, _url);
			}
		}
		/// <summary>
		/// Handles locate in market tree command execution.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private void LocateInMarketTreeExecute(object sender, ExecutedRoutedEventArgs e)
		{
			Debug.WriteLine("intelliscan Locate()");
			var selectedCharts = GetSelectedRows();
			var selectedChartObject = selectedCharts.FirstOrDefault();

			ApplicationServices.
				Instance.
				MainView?.
				ProcessViewSymbol(selectedChartObject?.Symbol);
		}

		/// <summary>
		/// Handles open all selected charts execute event.
		/// </summary>
		/// <param name="sender">Event's sender.</param>
		/// <param name="e">Event arguments.</param>
		private async void OpenAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// Charts are opened one after another; if one fails the rest are skipped and the
				// views already opened stay.
				await ModelView.Views.Helpers.CollectionHelper.OpenViewsFromIntelliscan(ViewKind.Chart, GetRows(DataPresenter.SelectedItems.Records.ToArray()), null, null, null);
			}
			catch (Exception ex)
			{
				Utility.Logging.Log.Error(ex);
			}

		}


		private void ParentControl_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(List<object>)))
			{
				List<object> data = (List<object>)e.Data.GetData(typeof(List<object>));

				if (data == null) return;

				var treeNodes = data.OfType<ITreeNode>().ToList();

				// Every ITreeNode is scheduled, whatever its kind; items of other types in the
				// list are ignored.
				ScheduleTreeNodeUpdate(treeNodes);

				// A drop led by an indicator node is left unhandled so it can go on to other
				// handlers; other dropped tree nodes are handled here.
				if (!(treeNodes.Count > 0 && treeNodes[0] is TreeViewIndicator))
				{
					e.Handled = true;
				}
			}
		}

		private void RecordFilterChanging(object sender, RecordFilterChangingEventArgs e)
		{
			// Only one column may hold a range filter at a time.
			if (!HasFilterConditions(e.NewRecordFilter)) return;

			var rf = GetActiveRecordFilter();
			if (rf == null) return;

			// A new range condition on the column that already holds one replaces it; only a
			// second column is refused.
			if (rf.FieldName != e.NewRecordFilter.FieldName)
			{
				new ModelView.Services.MessageService().ShowWarning("Only one column can have a range filter at a time.");
				e.Cancel = true;
			}
		}
		private bool HasFilterConditions(RecordFilter recordFilter)
		{
			if (recordFilter == null) return false;
			return recordFilter.Conditions.OfType<ComparisonCondition>().Any(IsComparisonConditionAllowed);
		}
		private bool IsSupportedOperator(ComparisonOperator comparisonOperator)
		{
			return comparisonOperator.In(comparisonOperators);
		}
		private RecordFilter GetActiveRecordFilter()
		{
			return DataPresenter.DefaultFieldLayout.RecordFilters.FirstOrDefault(HasFilterConditions);
		}
		private void RecordFilterChanged(object sender, RecordFilterChangedEventArgs e)
		{
			ViewFieldBuilder.AttachFieldsToConditions(DataPresenter, e.RecordFilter);
			ApplyColumnFilter(e.RecordFilter);
			ModelView.ViewModels.IntelliScanCollectionViewModel.Instance.IsDirty = true;
		}
		private void ApplyColumnFilter(RecordFilter recordFilter)
		{
			GridFilterData gdata = BuildFilterData();
			viewModel.SetGridFilterData(gdata);
			viewModel.UpdateColumnFilter(recordFilter.FieldName, ViewFieldBuilder.SerializeRecordFilter(recordFilter));
		}
		private GridFilterItem BuildGridFilterItem(RecordFilter recordFilter)
		{
			var cnd = recordFilter.Conditions.OfType<ComparisonCondition>().FirstOrDefault();
			// A missing condition or value yields an item with no operator (None), so the column still has an
			// entry with no effect.
			if (cnd == null || cnd.Value == null) return new GridFilterItem(recordFilter.FieldName, GridFilterOperator.None, null);

			cnd = NormalizeCondition(cnd);

			Type targetType;

			if (IsSupportedOperator(cnd.ComparisonOperator))
			{
				// For supported operators an empty string means no value was entered; it becomes
				// an item with no operator rather than failing conversion to int.
				if (cnd.Value as string == "") return new GridFilterItem(recordFilter.FieldName, GridFilterOperator.None, null);
				// Values for supported operators are always converted to int, whatever the field's
				// own data type.
				targetType = typeof(int);
			}
			else
			{
				targetType = recordFilter.Field.DataType;
			}

			try
			{
				GridFilterOperator gridFilterOperator = ConvertComparisonOperator(cnd);
				// Values that are not IConvertible become null; a value that cannot be converted
				// throws and falls back to no operator below.
				object value = cnd.Value is IConvertible ? Convert.ChangeType(cnd.Value, targetType) : null;
				return new GridFilterItem(recordFilter.FieldName, gridFilterOperator, value);
			}
			catch
			{
				return new GridFilterItem(recordFilter.FieldName, GridFilterOperator.None, null);
			}
		}
		private ComparisonCondition NormalizeCondition(ComparisonCondition condition)
		{
			if (condition == null || condition.Value == null) return condition;

			var newCondition = CreateComparisonCondition(condition.Value);

			// If no replacement condition can be made from the value, the original condition is
			// used unchanged.
			return newCondition ?? condition;
		}
	}
}
