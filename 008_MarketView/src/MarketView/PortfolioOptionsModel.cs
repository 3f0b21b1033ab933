using System.Collections.Generic;
using System.Linq;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// How the portfolio list shows its columns: their visibility and sort (by column key), their
    /// order (ColumnOrder[i] is the position of the column now at index i), each column's sort
    /// priority (-1 unsorted), and whether the user switched the list view on himself.
    /// </summary>
    internal class PortfolioOptionsModel
    {
        public static PortfolioOptionsModel Instance { get; } = new PortfolioOptionsModel(3);

        protected PortfolioOptionsModel(int columnCount)
        {
            ColumnOrder = Enumerable.Range(0, columnCount).ToArray();
            SortOrder = Enumerable.Repeat(-1, columnCount).ToArray();
            // The three configurable columns, by the keys the lists look them up with.
            foreach (var key in new[] { ResourceStrings.Lookup(96562), ResourceStrings.Lookup(125899), ResourceStrings.Lookup(117514) })
                Columns[key] = new PortfolioColumn { Order = Columns.Count, IsVisible = true, SortOrder = -1 };
        }

        public bool ViewAsListUserDefined { get; set; }

        public Dictionary<string, PortfolioColumn> Columns { get; } = new Dictionary<string, PortfolioColumn>();

        public int[] ColumnOrder { get; }

        public int[] SortOrder { get; }
    }

    /// <summary>
    /// The same options for the list of open views, which has one fixed column more.
    /// </summary>
    internal sealed class OpenViewsOptionsModel : PortfolioOptionsModel
    {
        public static new OpenViewsOptionsModel Instance { get; } = new OpenViewsOptionsModel();

        private OpenViewsOptionsModel() : base(4)
        {
        }
    }

    /// <summary>
    /// Whether the market lists' item templates may apply saved column settings: set once the
    /// portfolio control has finished initialising.
    /// </summary>
    internal static class DataTemplateProvider
    {
        internal static bool InitializedComplete { get; set; }
    }
}
