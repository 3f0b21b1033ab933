using System.ComponentModel;
using MarketView;

namespace ModelView.Models
{
    /// <summary>
    /// A column of the portfolio or open-views list: its position, visibility and saved sort state
    /// (a negative SortOrder means unsorted).
    /// </summary>
    internal sealed class PortfolioColumn : ObservableViewModel
    {
        private int order;
        private bool isVisible = true;
        private bool isSorted;
        private int sortOrder = -1;
        private ListSortDirection sortDirection;

        public int Order { get => order; set => SetProperty(ref order, value); }

        public bool IsVisible { get => isVisible; set => SetProperty(ref isVisible, value); }

        public bool IsSorted { get => isSorted; set => SetProperty(ref isSorted, value); }

        public int SortOrder { get => sortOrder; set => SetProperty(ref sortOrder, value); }

        public ListSortDirection SortDirection { get => sortDirection; set => SetProperty(ref sortDirection, value); }
    }
}
