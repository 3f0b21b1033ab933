/*
 * Describes one configured column: its name, width, display order and visibility, and whether it
 * is sorted, in which direction and with which SortOrder.
 */
namespace Common.Configuration
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    public sealed class ConfigurationColumn
    {
        public bool IsSorted { get; set; }
        public bool IsVisible { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public ListSortDirection SortDirection { get; set; }
        public int SortOrder { get; set; }
        public double Width { get; set; }
    }
}
