/*
 * Declares grid views. A row view links one Symbol to a grid through GridId. A grid view adds
 * columns found by item key, along with filter visibility, font and selected indicator item
 * settings.
 */
using System.Collections.Generic;

namespace DataModel
{
    public interface IGridRowView : ISingleMarketView
    {
        long GridId { get; set; }
    }

    public interface IGridView : IPredictiveView
    {
        #region Column helpers

        Column[] GetColumns();

        Column GetColumn(string itemKey);

        bool SetColumns(List<Column> columns);

        bool AddColumn(Column column);

        bool RemoveColumn(Column column);

        bool HasColumn(Column column);

        bool ClearColumns();

        #endregion

        bool ShowFilter { get; set; }

        string FontDescriptor { get; set; }

        string SelectedIndicatorItem { get; set; }
    }
}
