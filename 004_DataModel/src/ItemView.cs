using System;

namespace DataModel
{
    /// <summary>
    /// Bits of IndicatorItem.Flags: the views an item may be shown in, and its column kind.
    /// Chart, History and Intelliscan follow the view kinds 1, 2 and 4.
    /// </summary>
    [Flags]
    public enum ItemView : uint
    {
        Chart = 1,
        History = 2,
        Intelliscan = 4,
        Predictive = 8,
        FixedColumn = 16
    }
}
