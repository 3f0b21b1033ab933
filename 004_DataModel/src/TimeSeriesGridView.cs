/*
 * Keeps the grid settings of a time series view in a private struct that backup and restore swap
 * as a whole: a filter-visibility flag, a font descriptor and columns keyed by ItemKey. Columns
 * come in from XML without new IDs, or through AddColumn, which numbers each one above the current
 * highest ID. Copying to another view goes through CloneColumns, which rebuilds every column from
 * its properties and hands it to the target's AddColumn, so the target gets its own Column objects
 * and assigns their IDs itself. MatchesTemplate compares font and columns with another view of
 * this type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;
using Utility.Logging;


namespace DataModel;

[Serializable]
public class TimeSeriesGridView : TimeSeriesView, IGridView
{
    #region properties

    #region IGridView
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
    #endregion IGridView

    #endregion properties

    #region construction
    public TimeSeriesGridView() : base() 
    {
    }

    #endregion construction

    #region completing
    protected override void DoReadXml(XElement element)
    {
        base.DoReadXml(element);

        element.ForEachItem("Columns", "Column", (columnElement) =>
        {
            Column column = new();
            column.ReadXml(columnElement, this);
            if (column.ItemKey.HasValue())
                if (!current.Columns.ContainsKey(column.ItemKey))
                    current.Columns.Add(column.ItemKey, column);
        });

        // ShowFilter goes through its property and so raises notifications, while FontDescriptor
        // is written straight into the struct.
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
        if (source is TimeSeriesGridView view)
        {
            // The struct copy carries the source's dictionary reference, so Columns is replaced
            // before cloning; otherwise ClearColumns on this view would empty the source too, and
            // CloneColumns would then find no columns to copy.
            current = view.current;
            current.Columns = [];
            view.CloneColumns(this);
        }
    }

    public override void CopyTo(IView view)
    {
        base.CopyTo(view);
        // Any IGridView target takes the font and filter flag through its own setters and the
        // rebuilt columns through its own AddColumn.
        if(view is IGridView gridView)
        {
            gridView.ShowFilter = ShowFilter;
            gridView.FontDescriptor = FontDescriptor;
            CloneColumns(gridView);
        }
    }

    private void CloneColumns(IGridView to)
    {
        // Clearing first leaves the target with only this view's columns rather than a merge with
        // what it already held.
        to.ClearColumns();

        foreach (var column in GetColumns())
        {
            var clone = new Column();
            // Properties are set between BeginConstructing and EndConstructing; ID is not copied,
            // because the target's AddColumn assigns it, and Updated gets the current time rather
            // than the source's value.
            clone.BeginConstructing();
                clone.Filter = column.Filter;
                clone.Flags = column.Flags;
                clone.Formula = column.Formula;
                clone.Heading = column.Heading;
                clone.ItemKey = column.ItemKey;
                clone.Ordinal = column.Ordinal;
                clone.SortOrder = column.SortOrder;
                clone.Style = column.Style;
                clone.Updated = DateTime.Now;
                clone.Width = column.Width;
            clone.EndConstructing();

            to.AddColumn(clone);
        }
    }
    #endregion completing state 

    #region working
    protected override void InitializeData()
    {
        base.InitializeData();
        // ShowFilter is left untouched here, whereas TimePointGridView sets it to true during
        // initialization.
        current.Columns = [];
        current.FontDescriptor = "";
    }

    protected override void DoBackupInstanceData()
    {
        base.DoBackupInstanceData();
        // The struct is copied and given its own dictionary, so later additions or removals don't
        // alter the backup; the Column objects are shared.
        var copy = current;
        copy.Columns = new Dictionary<string, Column>(current.Columns);
        backup = copy;
    }
    protected override void DoClearBackupData()
    {
        base.DoClearBackupData();
        backup = null;
    }
    protected override void DoRestoreInstanceData()
    {
        base.DoRestoreInstanceData();
        // Requires a preceding backup; casting a null backup to MyData throws
        // InvalidOperationException.
        current = (MyData)backup;
        backup = null;
    }
    protected override void Validate()
    {
        base.Validate();
    }

    #region column methods

    #region public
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
        // Clears the current columns, then adds each given one; the first that AddColumn rejects
        // (null or repeated ItemKey) triggers RejectChanges and a false result.
        if (columns != null && columns.Count > 0 && (current.Columns as object) != columns)
        {
            current.Columns.Clear();

            foreach (var column in columns)
                if (!AddColumn(column))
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
        // The ID becomes one more than the highest present, e.g. IDs 3 and 7 give 8; unlike
        // TimePointGridView, no lock is taken here.
        SetId(column);

        current.Columns.Add(column.ItemKey, column);

        return true;
    }
    public bool RemoveColumn(Column? column)
    {
        if (column == null)
            return false;

        // Returns true only when a column with that ItemKey was present and removed.
        if (HasColumn(column))
        {
            current.Columns.Remove(column.ItemKey);
            return true;
        }

        return false;
    }
    public bool HasColumn(Column column)
    {
        return current.Columns.ContainsKey(column.ItemKey);
    }
    public bool ClearColumns()
    {
        if (current.Columns.Count > 0)
            current.Columns.Clear();

        // Returns false even after clearing.
        return false;
    }
    #endregion public

    #region private
    private long GetNextColumnId()
    {
           return current.Columns.Values.MaxOrDefault(c => { return c.ID; }) + 1;
    }

    private void SetId(Column column)
    {
        column.ID = GetNextColumnId();
        column.AcceptChanges();
    }
    #endregion private
    #endregion column methods

    #region remaintain template

    public override bool MatchesTemplate(View view)
    {
        var matches = false;

        if (view is TimeSeriesGridView tsgv)
        {
            matches = base.MatchesTemplate(view)
                && tsgv.current.FontDescriptor == current.FontDescriptor
                && Column.ColumnsMatchTemplate(current.Columns.Values, tsgv.current.Columns.Values);

            // Only the font mismatch is logged; unlike TimePointGridView, a match is not logged.
            if (tsgv.current.FontDescriptor != current.FontDescriptor)
                Log.Diagnostics($"TimeSeriesGridView is NOT the same (FontDescriptor: [{tsgv.current.FontDescriptor}] != [{current.FontDescriptor}])");
        }

        return matches;
    }

    #endregion remaintain template

    #endregion working

    #region data
    private MyData? backup = null;
    private MyData current;

    private struct MyData
    {
        public string FontDescriptor;
        public bool ShowFilter;
        private Dictionary<string, Column> columns;
        public Dictionary<string, Column> Columns
        {
            // The readonly getter promises not to modify the struct, so reading Columns through a
            // readonly instance needs no defensive copy.
            readonly get => columns;
            set => columns = value;
        }
    }
    #endregion data
}
