/*
 * Carries the GridId of one grid row on top of SingleMarketView, holding it in a private struct so
 * that backup, restore and copy are plain value assignments. It is read and written as a GridId
 * element after the base class's XML, reset to zero on initialization, and flagged by Validate
 * while it is still zero.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using Utility.Helpers;

namespace DataModel;

[Serializable]
public class TimePointGridRowView : SingleMarketView, IGridRowView
{
    #region properties
    public long GridId
    {
        get { return current.GridId; }
        set 
        {
            // Setting the same value returns early, so no changing or changed notifications fire.
            if (value.Equals(GridId))
                return;

            NotifyPropertyChanging(nameof(GridId));
            current.GridId = value;
            NotifyPropertyChanged(nameof(GridId));
        }
    }
    #endregion properties

    #region start construction state
    public TimePointGridRowView() : base() { }

    #endregion start construction state

    #region completing construction state
    protected override void DoReadXml(XElement element)
    {
        base.DoReadXml(element);
        current.GridId = element.GetLongValue("GridId");
    }
    protected override void DoWriteXml(XmlWriter writer)
    {
        base.DoWriteXml(writer);
        writer.WriteElementLong("GridId", GridId);
    }
    protected override void DoCopy(Entity source)
    {
        base.DoCopy(source);
        if (source is TimePointGridRowView view)
            current = view.current;
    }
    protected override void InitializeData()
    {
        base.InitializeData();
        current.GridId = 0;
    }

    #endregion completing construction state

    #region working state
    protected override void DoBackupInstanceData()
    {
        base.DoBackupInstanceData();
        backup = current;
    }
    protected override void DoClearBackupData()
    {
        base.DoClearBackupData();
        backup = null;
    }
    protected override void DoRestoreInstanceData()
    {
        base.DoRestoreInstanceData();
        // Needs a preceding DoBackupInstanceData; casting a null backup to MyData throws
        // InvalidOperationException.
        current = (MyData)backup;
        backup = null;
    }
   
    protected override void Validate()
    {
        base.Validate();
        // Zero is the value InitializeData sets, so a new row reports an error until a real GridId
        // is assigned.
        if(GridId == 0)
            NotifyErrorsChanged(nameof(GridId), $"Cannot be zero!");
    }

    #endregion working state

    #region data 
    private MyData? backup;
    private MyData current;
    private struct MyData
    {
        public long GridId { get; set; }
    }
    #endregion data

  
}
