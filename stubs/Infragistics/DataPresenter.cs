// Stand-in (compile only) for the data grid (data presenter), its events and its Excel export in the
// third-party WPF control library used by 008_MarketView. Plain WPF types that hold values and raise the
// events the project subscribes to; nothing is laid out, filtered, sorted or written to a file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    public enum FixedFieldLocation { Scrollable, FixedToNearEdge }
    public enum AllowFieldFixing { No, Near }
    public enum BindingType { UseAlternateBinding }
    public enum BindingRetentionMode { Retain }
    public enum CustomizationType { All }
    public enum FilterOperandUIType { Combo }
    public enum FilterEvaluationTrigger { OnCellValueChange }
    public enum LabelClickAction { SortByOneFieldOnly }
    public enum RecordSelectorLocation { None, AboveCellArea }
    public enum FieldLengthUnitType { Auto, Pixel }

    public struct FieldLength
    {
        public FieldLength(double value) : this(value, FieldLengthUnitType.Pixel) { }
        public FieldLength(double value, FieldLengthUnitType unitType) { Value = value; UnitType = unitType; }
        public double Value { get; }
        public FieldLengthUnitType UnitType { get; }
    }

    public class FieldPosition { public int Column { get; set; } }

    public class FieldSettings : DependencyObject
    {
        public bool? AllowRecordFiltering { get; set; }
        public bool? AllowResize { get; set; }
        public bool? AllowSummaries { get; set; }
        public AllowFieldFixing AllowFixing { get; set; }
        public ComparisonOperatorFlags? FilterOperatorDropDownItems { get; set; }
        public FilterOperandUIType FilterOperandUIType { get; set; }
        public FilterEvaluationTrigger FilterEvaluationTrigger { get; set; }
        public IFilterEvaluator FilterEvaluator { get; set; }
        public IComparer SortComparer { get; set; }
        public double CellMinWidth { get; set; }
        public Style CellValuePresenterStyle { get; set; }
        public Style LabelPresenterStyle { get; set; }
        public Type EditAsType { get; set; }
        public LabelClickAction LabelClickAction { get; set; }
    }

    public class FieldLayoutSettings : DependencyObject { public RecordSelectorLocation RecordSelectorLocation { get; set; } }

    public class FieldItem : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(FieldItem));
        public Visibility Visibility { get => (Visibility)GetValue(VisibilityProperty); set => SetValue(VisibilityProperty, value); }
        public object Label { get; set; }
        public object Description { get; set; }
        public object Tag { get; set; }
        public FieldLength? Width { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public FieldGroup ParentFieldGroup { get; set; }
        public int CalculatedItemIndex { get; set; }
        public int Column { get; set; }
        public double DefaultLabelWidth { get; set; }
        public FieldPosition ActualPosition { get; set; }
    }

    public class FieldGroup : FieldItem { public ObservableCollection<FieldItem> Children { get; } = new ObservableCollection<FieldItem>(); }

    public class Field : FieldItem
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public Type DataType { get; set; }
        public FieldSettings Settings { get; set; } = new FieldSettings();
        public FieldPosition DefaultPosition { get; set; } = new FieldPosition();
        public FixedFieldLocation FixedLocation { get; set; }
        public BindingBase AlternateBinding { get; set; }
        public BindingRetentionMode AlternateBindingRetentionMode { get; set; }
        public BindingType BindingType { get; set; }
        public FieldPositionInfo Position { get; } = new FieldPositionInfo();
        public FieldLayout Owner { get; set; }
        public void PerformAutoSize() { }
    }

    public class FieldPositionInfo { public FieldPosition CurrentPosition { get; set; } public FieldPosition InitialLayoutPosition { get; set; } = new FieldPosition(); }

    public class FieldItemCollection : ObservableCollection<FieldItem> { public void BeginUpdate() { } public void EndUpdate() { } }

    public class FieldCollection : ObservableCollection<Field>
    {
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public int IndexOf(string name) => this.ToList().FindIndex(f => f.Name == name);
    }

    public class FieldSortDescription { public string FieldName { get; set; } public ListSortDirection Direction { get; set; } }

    public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription>
    {
        public int IndexOf(string fieldName, bool? isGroupBy) => this.ToList().FindIndex(d => d.FieldName == fieldName);
    }

    public class RecordFilterCollection : ObservableCollection<RecordFilter>
    {
        public RecordFilter this[Field field] => this.FirstOrDefault(f => f.Field == field);
    }

    public class FieldLayout : DependencyObject
    {
        public FieldCollection Fields { get; } = new FieldCollection();
        public FieldItemCollection FieldItems { get; } = new FieldItemCollection();
        public FieldSortDescriptionCollection SortedFields { get; } = new FieldSortDescriptionCollection();
        public RecordFilterCollection RecordFilters { get; } = new RecordFilterCollection();
    }

    public class RecordFilter
    {
        public RecordFilter() { }
        public RecordFilter(Field field) { Field = field; }
        public Field Field { get; set; }
        public string FieldName => Field?.Name;
        public ConditionGroup Conditions { get; } = new ConditionGroup();
        public void Clear() => Conditions.Clear();
    }

    public class Record : Infragistics.Windows.Selection.ISelectableItem { public bool IsSpecialRecord { get; set; } public bool IsExpanded { get; set; } public RecordCollectionBase ChildRecords { get; } public int IndexInView { get; set; } public void RefreshSortPosition() { } }
    public class DataRecord : Record { public object DataItem { get; set; } public XamDataPresenter DataPresenter { get; set; } public IEnumerable<Cell> Cells { get; } = new List<Cell>(); }
    public class GroupByRecord : Record { }
    public class ExpandableFieldRecord : Record { }
    public class RecordCollectionBase : ObservableCollection<Record> { public void RefreshSort() { } }
    public class Cell { public object Value { get; set; } public Field Field { get; set; } public DataRecord Record { get; set; } }
    public class FilterCell : Cell { public bool EndEditMode() => true; }
    public class CellValuePresenter : ContentControl { public Field Field { get; set; } }
    public class FilterCellValuePresenter : CellValuePresenter { public bool IsFilteringEnabled { get; set; } }
    public class LabelPresenter : ContentControl { public Field Field { get; set; } public FieldItem FieldItem => Field; }
    public class FieldGroupLabelPresenter : ContentControl { public FieldGroup FieldGroup { get; set; } public FieldItem FieldItem => FieldGroup; }
    public class TabularReportView { public bool ExcludeExpandedState { get; set; } public string Theme { get; set; } }

    public class SelectedRecordsCollection { public ObservableCollection<Record> Records { get; } = new ObservableCollection<Record>(); }

    public class RecordManager
    {
        public IEnumerable<DataRecord> GetFilteredInDataRecords() => Enumerable.Empty<DataRecord>();
        public IEnumerable<DataRecord> GetFilteredOutDataRecords() => Enumerable.Empty<DataRecord>();
    }

    public class FilterDropDownItem
    {
        public FilterDropDownItem(object value, string displayText) { DisplayText = displayText; }
        public string DisplayText { get; }
    }

    public static class DataGridCommands { public static readonly RoutedCommand ShowEditControlDialog = new RoutedCommand(); }

    public class XamDataPresenter : Control
    {
        public ObservableCollection<FieldLayout> FieldLayouts { get; } = new ObservableCollection<FieldLayout>();
        public FieldLayout DefaultFieldLayout => FieldLayouts.FirstOrDefault();
        public FieldSettings FieldSettings { get; set; } = new FieldSettings();
        public FieldLayoutSettings FieldLayoutSettings { get; set; } = new FieldLayoutSettings();
        public RecordCollectionBase Records { get; } = new RecordCollectionBase();
        public IEnumerable<Record> ViewableRecords => Records;
        public SelectedRecordsCollection SelectedItems { get; } = new SelectedRecordsCollection();
        public RecordManager RecordManager { get; } = new RecordManager();
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(XamDataPresenter));
        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public Record ActiveRecord { get; set; }
        public Cell ActiveCell { get; set; }
        public object ActiveDataItem { get; set; }
        public object SelectedDataItem { get; set; }
        public IScrollInfo ScrollInfo { get; set; }
        public TabularReportView ReportView { get; set; }
        public void BringRecordIntoView(Record record) { }
        public void ClearCustomizations(CustomizationType customizations) { }
        public event EventHandler<RecordsInViewChangedEventArgs> RecordsInViewChanged;
        public event EventHandler<RecordFilterChangedEventArgs> RecordFilterChanged;
        public event EventHandler<RecordFilterChangingEventArgs> RecordFilterChanging;
        public event EventHandler<RecordsDeletedEventArgs> RecordsDeleted;
        public event EventHandler<FieldPositionChangedEventArgs> FieldPositionChanged;
        public event EventHandler<RecordFilterDropDownPopulatingEventArgs> RecordFilterDropDownPopulating;
        public event EventHandler<ClipboardCopyingEventArgs> ClipboardCopying;
        public event EventHandler<InitializeRecordEventArgs> InitializeRecord;
        public event EventHandler<RecordsDeletingEventArgs> RecordsDeleting;
    }
}

namespace Infragistics.Windows.Selection
{
    public interface ISelectableItem { }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class RecordFilterChangedEventArgs : EventArgs { public RecordFilter RecordFilter { get; set; } }
    public class RecordFilterChangingEventArgs : CancelEventArgs { public RecordFilter NewRecordFilter { get; set; } }
    public class RecordsDeletedEventArgs : EventArgs { }
    public class RecordsDeletingEventArgs : CancelEventArgs { public IList<DataRecord> Records { get; set; } }
    public class RecordsInViewChangedEventArgs : EventArgs { }
    public class InitializeRecordEventArgs : EventArgs { public Record Record { get; set; } }
    public class FieldPositionChangedEventArgs : EventArgs { }

    public class RecordFilterDropDownPopulatingEventArgs : EventArgs
    {
        public Field Field { get; set; }
        public bool IncludeUniqueValues { get; set; } = true;
        public List<FilterDropDownItem> DropDownItems { get; } = new List<FilterDropDownItem>();
    }

    public class CellValueHolder { public object Value { get; set; } public bool IsDisplayText { get; set; } }

    public class CellValueHolderCollection
    {
        private readonly CellValueHolder[,] values;
        public CellValueHolderCollection(int recordCount, int fieldCount) { values = new CellValueHolder[recordCount, fieldCount]; }
        public int RecordCount => values.GetLength(0);
        public int FieldCount => values.GetLength(1);
        public CellValueHolder this[int recordIndex, int fieldIndex] { get => values[recordIndex, fieldIndex]; set => values[recordIndex, fieldIndex] = value; }
    }

    public class ClipboardCopyingEventArgs : CancelEventArgs
    {
        public CellValueHolderCollection Values { get; set; } = new CellValueHolderCollection(0, 0);
        public CellValueHolder[] Labels { get; set; } = new CellValueHolder[0];
        public CellValueHolder GetLabelValueHolder(int fieldIndex) => Labels[fieldIndex];
        public DataRecord GetSourceRecord(int recordIndex) => null;
        public Field GetSourceField(int fieldIndex) => null;
    }
}

namespace Infragistics.Windows.DataPresenter.ExcelExporter
{
    using Infragistics.Documents.Excel;

    public enum RecordExportCancellationReason { Exception }
    public class RecordExportCancellationInfo { public RecordExportCancellationReason Reason { get; set; } public Exception Exception { get; set; } }
    public class ExportEndedEventArgs : EventArgs { public bool Canceled { get; set; } public RecordExportCancellationInfo CancelInfo { get; set; } }

    public class CellExportedEventArgs : EventArgs
    {
        public object Value { get; set; }
        public Worksheet CurrentWorksheet { get; set; }
        public int CurrentRowIndex { get; set; }
        public int CurrentColumnIndex { get; set; }
    }

    public class DataPresenterExcelExporter
    {
        public event EventHandler<ExportEndedEventArgs> ExportEnded;
        public event EventHandler<CellExportedEventArgs> CellExported;
        public void Export(XamDataPresenter dataPresenter, Worksheet worksheet) { }
    }
}

namespace Infragistics.Documents.Excel
{
    public enum WorkbookFormat { Excel97To2003 }
    public class WorksheetCell { public object Value { get; set; } }
    public class WorksheetRow { private readonly Dictionary<int, WorksheetCell> cells = new Dictionary<int, WorksheetCell>(); public WorksheetRowCells Cells => new WorksheetRowCells(cells); }
    public class WorksheetRowCells { private readonly Dictionary<int, WorksheetCell> cells; internal WorksheetRowCells(Dictionary<int, WorksheetCell> c) { cells = c; } public WorksheetCell this[int i] => cells.TryGetValue(i, out var c) ? c : cells[i] = new WorksheetCell(); }
    public class WorksheetRows { private readonly Dictionary<int, WorksheetRow> rows = new Dictionary<int, WorksheetRow>(); public WorksheetRow this[int i] => rows.TryGetValue(i, out var r) ? r : rows[i] = new WorksheetRow(); }
    public class Worksheet { public string Name { get; set; } public WorksheetRows Rows { get; } = new WorksheetRows(); }
    public class WorksheetCollection : Collection<Worksheet> { public Worksheet Add(string name) { var w = new Worksheet { Name = name }; Add(w); return w; } }

    public class Workbook
    {
        public Workbook(WorkbookFormat format) { }
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();
        public void Save(string fileName, object saveOptions) { }
    }
}
