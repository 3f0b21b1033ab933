/*
 * Models one cell of a grid whose first row and first column serve as headers, deriving the cell's
 * kind from its position and raising PropertyChanged when its selection changes.
 */
using System.Windows;
using System.Windows.Controls;


namespace Utility.Wpf.Controls
{
    public class MatrixCell : System.ComponentModel.INotifyPropertyChanged
    {
        private SelectionKind _selection;

        public MatrixCell(int row, int column)
        {
            if (row < 0 || column < 0)
            {
                new System.ArgumentException("row and column must be non-negative");
            }

            Row = row;
            Column = column;
        }

        public MatrixCellKind Kind
        {
            get
            {
                // Position alone decides the kind: (0,0) is the corner, the rest of row 0 are
                // column headers, the rest of column 0 row headers; for example (2,3) is Data.
                if (Row == 0 && Column == 0)
                {
                    return MatrixCellKind.Corner;
                }
                else if (Row == 0)
                {
                    return MatrixCellKind.ColumnHeader;
                }
                else if (Column == 0)
                {
                    return MatrixCellKind.RowHeader;
                }
                else
                {
                    return MatrixCellKind.Data;
                }
            }
        }
    
        /// <summary>
        /// Row and Column are assigned only in the constructor, so Kind stays fixed for the cell's
        /// lifetime.
        /// </summary>
        public int Row { get; private set; }
    
        public int Column { get; private set; }

        public SelectionKind Selection
        {
            get
            {
                return _selection;
            }

            set
            {
                // Assigning the current value raises no notification.
                if (_selection != value)
                {
                    _selection = value;
                    NotifyUI("Selection");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises one event per name, in order; does nothing without subscribers.
        /// </summary>
        protected virtual void NotifyUI(params string[] names)
        {
            foreach (var name in names)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
