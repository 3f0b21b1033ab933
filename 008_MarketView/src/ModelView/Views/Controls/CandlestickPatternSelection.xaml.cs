using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for CandlestickPatternSelection.xaml
    /// </summary>
    public partial class CandlestickPatternSelection : UserControl
    {
        private GridViewColumnHeader _ColumnHeaderTracker;
        private SortAdorner _ColumnSortAdorner = null;

        public CandlestickPatternSelection()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Raised when header is clicked in grid.
        /// </summary>
        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = sender as GridViewColumnHeader;
            // The header's DataContext string is used as the sort property name. A name containing
            // "Descending" makes descending that column's default direction.
            string sortByBinding = headerClicked.DataContext.ToString();

            //Remove the sort adorner if the column has changed
            if (_ColumnHeaderTracker != null)
            {
                // The previous adorner and sort are always cleared first, so at most one column is
                // sorted at a time.
                AdornerLayer.GetAdornerLayer(_ColumnHeaderTracker).Remove(_ColumnSortAdorner);
                PatternList.Items.SortDescriptions.Clear();

                //If the sort is the same and the column is the same, then we need to remove the
                //sort direction and adorner
                if (_ColumnHeaderTracker == headerClicked)
                {
                    // Third click on the same header: the reversed direction is showing, so the
                    // list stays unsorted and tracking resets, letting the next click start from
                    // the default again.
                    if (_ColumnSortAdorner.Direction ==
                        (sortByBinding.Contains("Descending") ? ListSortDirection.Ascending : ListSortDirection.Descending))
                    {
                        _ColumnHeaderTracker = null;
                        return;
                    }
                }
            }

            ListSortDirection sortDirection = (sortByBinding.Contains("Descending")
                ? ListSortDirection.Descending : ListSortDirection.Ascending);
           
            if (_ColumnHeaderTracker == headerClicked)
            {
                // Second click on the same header: the default direction is showing, so it flips
                // to the reversed one.
                if (_ColumnSortAdorner.Direction == sortDirection)
                {
                    sortDirection = (sortByBinding.Contains("Descending")
                                        ? ListSortDirection.Ascending : ListSortDirection.Descending);
                }
            }

            _ColumnHeaderTracker = headerClicked;
            _ColumnSortAdorner = new SortAdorner(_ColumnHeaderTracker, sortDirection,
                sortByBinding.Contains("Descending"));

            // Add a new adorner indicating current sort direction
            AdornerLayer.GetAdornerLayer(_ColumnHeaderTracker).Add(_ColumnSortAdorner);

            //Sort the data by the specified column
            PatternList.Items.SortDescriptions.Add(new SortDescription(sortByBinding, sortDirection));
        }
    }
}
