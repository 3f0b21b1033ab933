using System;
using System.ComponentModel;

namespace MarketView
{
    /// <summary>
    /// One sort order of the advanced IntelliScan filter: the indicator item and its direction
    /// (one of Directions: ascending, then descending). Two orders on the same item are equal.
    /// The order row binds them as Field (the item's name), ComboList and Order.
    /// </summary>
    internal sealed class ActiveOrder : ObservableViewModel
    {
        private string direction;

        public ActiveOrder(IndicatorItemView item)
        {
            Item = item;
            direction = Directions[0];
        }

        public IndicatorItemView Item { get; }

        public string[] Directions { get; } = Enum.GetNames(typeof(ListSortDirection));

        public string Direction { get => direction; set => SetProperty(ref direction, value); }

        public string Field => Item.Name;

        public string[] ComboList => Directions;

        public string Order { get => Direction; set => Direction = value; }

        public override bool Equals(object obj) => obj is ActiveOrder other && other.Item.FullAbbreviation == Item.FullAbbreviation;

        public override int GetHashCode() => Item.FullAbbreviation?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// The captions of the advanced filter's conditions: all must hold, then any may hold.
    /// </summary>
    internal static class Captions
    {
        internal static readonly string[] csConditions = Enum.GetNames(typeof(Infragistics.Windows.Controls.LogicalOperator));
    }
}
