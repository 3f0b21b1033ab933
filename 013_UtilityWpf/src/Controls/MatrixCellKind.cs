/*
 * Enumerates the four cell roles that MatrixPanel uses to pick a template, and four selection
 * modes covering rows, columns, both or neither.
 */
namespace Utility.Wpf.Controls
{
    public enum MatrixCellKind
    {
        Corner = 0,
        RowHeader = 1,
        ColumnHeader = 2,
        Data = 3,
    }

    public enum SelectionKind
    {
        None = 0,
        Row = 1,
        Column = 2,
        RowColumn = 3,
    }
}
