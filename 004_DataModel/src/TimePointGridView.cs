/*
 * Keeps the grid settings of a multi-market time point view in a private struct that backup and
 * restore swap as a whole: a filter-visibility flag, a font descriptor and columns keyed by their
 * ItemKey. XML reading puts columns straight into the dictionary without assigning IDs, while
 * AddColumn and SetColumns give each new column the next ID above the current highest. Backup and
 * copy each build a fresh dictionary, so later column changes don't reach the saved or source
 * state. MatchesTemplate compares font and columns against another view of the same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace DataModel;

[Serializable]
public class TimePointGridView : MultiMarketView, IGridView
{
    #region properties
    /// <summary>
    /// Columns is a reference inside a value type, so each copy of this struct needs its own
    /// dictionary to stay independent.
    /// </summary>
    private struct MyData
    {
        public string FontDescriptor;
        public bool ShowFilter;
        public Dictionary<string, Column> Columns { get; set; }
    }
    /// <summary>
    /// Guards ID assignment and insertion in AddColumn; GetNextColumnId takes the same lock again,
    /// which works because C# locks are reentrant on the same thread.
    /// </summary>
    private readonly object columnsSync = new();
    public bool ShowFilter
    {
        get { return current.ShowFilter; }
        set { this.SetWithNotification(ref current.ShowFilter, value); }
    }
    public string FontDescriptor
    {
        get => current.FontDescriptor;        
        set => this.SetWithNotification(ref current.FontDescriptor, value ?? "");
    }
    #endregion properties

    #region initializing state
    public TimePointGridView() : base()
    {
    }
    #endregion initializing state

    #region completing state
    protected override void DoReadXml(XElement element)
    {
        base.DoReadXml(element);

        element.ForEachItem("Columns", "Column", (columnElement) =>
        {
            Column column = new();
            column.ReadXml(columnElement, this);
            // Columns with an empty ItemKey are dropped, and for a repeated ItemKey only the first
            // one read is kept.
            if (column.ItemKey.HasValue())
                if(!current.Columns.ContainsKey(column.ItemKey))
                    current.Columns.Add(column.ItemKey, column);
        });

        // A missing ShowFilter element yields true, matching the initial value.
        ShowFilter = element.GetBoolValue("ShowFilter", true);
        current.FontDescriptor = element.GetStringValue("FontDescriptor") ?? "";
    }
    protected override void DoWriteXml(XmlWriter writer)
    {
        base.DoWriteXml(writer);

        writer.WriteStartElement("Columns");
        foreach (var column in current.Columns.Values)
        {
            writer.WriteStartElement("Column");
            column.WriteXml(writer);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();

        writer.WriteElementBool("ShowFilter", ShowFilter);
        writer.WriteElementString("FontDescriptor", current.FontDescriptor ?? "");
    }

    protected override void DoCopy(Entity source)
    {
        base.DoCopy(source);
        if (source is TimePointGridView view)
            current = view.current with { Columns = view.current.Columns.ToDictionary(pair => pair.Key, pair => new Column(pair.Value)) };
    }
    #endregion completing state 

    #region working state
    protected override void InitializeData()
    {
        base.InitializeData();
        current.Columns = [];
        current.FontDescriptor = "";
        current.ShowFilter = true;
    }
    protected override void DoBackupInstanceData()
    {
        base.DoBackupInstanceData();
        // Only the dictionary is copied, so later Add, Remove or Clear on current leave the
        // backup's membership intact; the Column objects themselves are shared with the backup.
        backup = current with { Columns = new Dictionary<string, Column>(current.Columns) };
    }
    protected override void DoClearBackupData()
    {
        base.DoClearBackupData();
        backup = null;
    }
    protected override void DoRestoreInstanceData()
    {
        base.DoRestoreInstanceData();
        current = (MyData)backup;
        backup = null;
    }
    protected override void Validate()
    {
        base.Validate();
    }

    public Column[] GetColumns()
    {
        return [.. current.Columns.Values];
    }
    public Column? GetColumn(string itemKey)
    {
        return current.Columns.ItemWithKeyOrDefault(itemKey);
    }
    public bool SetColumns(List<Column> columns)
    {
        if (columns != null && columns.Count > 0 && (current.Columns as object) != columns)
        {
            // Existing columns are cleared first; if any column then fails AddColumn (null or
            // repeated ItemKey), RejectChanges is called and false returned, otherwise true.
            current.Columns.Clear();

            foreach (var column in columns)
                if(!AddColumn(column))
                {
                    RejectChanges();
                    return false;
                }

            return true;
        }

        return false;
    }
    public bool AddColumn(Column? column)
    {
        if (column == null)
            return false;
        if (HasColumn(column))
            return false;
        lock (columnsSync)
        {
            // The new ID is one more than the highest ID present, e.g. IDs 1, 2 and 5 give 6;
            // AcceptChanges runs on the column after the ID is set.
            SetId(column);
            current.Columns.Add(column.ItemKey, column);
        }

        return true;
    }
    public bool RemoveColumn(Column column)
    {
        if (column == null)
            return false;
        return current.Columns.Remove(column.ItemKey);
    }
    public bool HasColumn(Column column)
    {
        // ContainsKey throws ArgumentNullException when ItemKey is null.
        return current.Columns.ContainsKey(column.ItemKey);
    }
    public bool ClearColumns()
    {
        if(current.Columns.Count > 0)
            current.Columns.Clear();

        // Returns false whether or not anything was cleared.
        return false;
    }

    private long GetNextColumnId()
    {
        lock (columnsSync)
            return current.Columns.Values.MaxOrDefault(c => { return c.ID; }) + 1;
    }

    private void SetId(Column column)
    {
        column.ID = GetNextColumnId();
        column.AcceptChanges();
    }

    #region remaintain template

    public override bool MatchesTemplate(View view)
    {
        var matches = false;

        if (view is TimePointGridView tpgv)
        {
            // Only another TimePointGridView can match; ShowFilter is not compared, and a font
            // mismatch is logged even when the base comparison already failed.
            matches = base.MatchesTemplate(view)
                && tpgv.current.FontDescriptor == current.FontDescriptor
                && Column.ColumnsMatchTemplate(current.Columns.Values, tpgv.current.Columns.Values);

            if (tpgv.current.FontDescriptor != current.FontDescriptor)
                Log.Diagnostics($"TimePointGridView is NOT the same (FontDescriptor: [{tpgv.current.FontDescriptor}] != [{current.FontDescriptor}])");
        }

        if(matches)
            Log.Diagnostics($"TimePointGridViews is  the same");

        return matches;
    }
    #endregion remaintain template
    #endregion working state

    #region data 
    private MyData? backup = null;
    private MyData current;
    #endregion data
}
