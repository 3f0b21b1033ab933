using System.ComponentModel;

namespace MarketView
{
    /// <summary>
    /// A sorted grid column: its name, direction and priority (0 sorts first).
    /// </summary>
    internal sealed class ColumnDescriptor
    {
        public ColumnDescriptor(ListSortDirection sorting, string name, int sortOrder)
        {
            Sorting = sorting;
            Name = name;
            SortOrder = sortOrder;
        }

        public ListSortDirection Sorting { get; }

        public string Name { get; }

        public int SortOrder { get; }
    }
}
