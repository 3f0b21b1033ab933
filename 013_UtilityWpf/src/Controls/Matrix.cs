/*
 * Defines a matrix cell that carries a typed value, and a templated control that presents
 * MatrixCell items and tracks which row and column are selected. MatrixControl exposes its sizing,
 * counts, items and templates as dependency properties, and its default look comes from a style
 * keyed to the type. A left-button press anywhere in the control is hit-tested, and the cell bound
 * to the hit element becomes the selection centre. Every item in Items is then given a selection
 * kind relative to that cell's row and column, so templates can style the matching row, column and
 * crossing cell differently.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Utility.Wpf.Controls
{
    /// <summary>
    /// Adds a typed payload to a MatrixCell; every set of Value calls the base NotifyUI with the
    /// name "Value", even when the new value equals the old one.
    /// </summary>
    public class MatrixCell<T> : MatrixCell
    {
        T _value;

        public MatrixCell(int row, int column, T value) : base(row, column) { _value = value; }
        public T Value
        {
            get { return _value; }
            set { _value = value; NotifyUI("Value"); }
        }
    }

    public class MatrixControl : Control
    {
        /// <summary>
        /// Width and height default to 50, and because of AffectsMeasure and AffectsArrange any
        /// change triggers a new layout pass.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(double), typeof(MatrixControl),
            new FrameworkPropertyMetadata((double)50, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(MatrixControl),
            new FrameworkPropertyMetadata((double)50, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Row and column counts start at 0 and also trigger layout when they change.
        /// </summary>
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(MatrixControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(MatrixControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// With the empty default, the loop in UpdateSelection does nothing until Items is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(IEnumerable<MatrixCell>), typeof(MatrixControl),
            new FrameworkPropertyMetadata(Enumerable.Empty<MatrixCell>()));

        public static readonly DependencyProperty SelectedColumnProperty = DependencyProperty.Register("SelectedColumn", typeof(int), typeof(MatrixControl), new FrameworkPropertyMetadata(-1));
        public static readonly DependencyProperty SelectedRowProperty = DependencyProperty.Register("SelectedRow", typeof(int), typeof(MatrixControl), new FrameworkPropertyMetadata(-1));

        /// <summary>
        /// Templates for column headers, row headers, cells and the corner; changing one re-runs
        /// measure only.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderTemplateProperty = DependencyProperty.Register("ColumnHeaderTemplate", typeof(DataTemplate), typeof(MatrixPanel),
            new FrameworkPropertyMetadata(default(DataTemplate), FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty RowHeaderTemplateProperty = DependencyProperty.Register("RowHeaderTemplate", typeof(DataTemplate), typeof(MatrixPanel),
            new FrameworkPropertyMetadata(default(DataTemplate), FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register("CellTemplate", typeof(DataTemplate), typeof(MatrixPanel),
            new FrameworkPropertyMetadata(default(DataTemplate), FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty CornerTemplateProperty = DependencyProperty.Register("CornerTemplate", typeof(DataTemplate), typeof(MatrixPanel),
            new FrameworkPropertyMetadata(default(DataTemplate), FrameworkPropertyMetadataOptions.AffectsMeasure));


        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the default style, normally in theme
        /// resources, keyed by the MatrixControl type rather than by Control.
        /// </summary>
        static MatrixControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MatrixControl), new FrameworkPropertyMetadata(typeof(MatrixControl)));
        }

        public MatrixControl()
        {
            // A handler on the tunnelling preview event runs before elements inside the template
            // get the bubbling MouseLeftButtonDown event.
            AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleMouseDown));
        }

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        public IEnumerable<MatrixCell> Items
        {
            get { return (IEnumerable<MatrixCell>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
        public int SelectedColumn
        {
            get { return (int)GetValue(SelectedColumnProperty); }
            set { SetValue(SelectedColumnProperty, value); }
        }
        public int SelectedRow
        {
            get { return (int)GetValue(SelectedRowProperty); }
            set { SetValue(SelectedRowProperty, value); }
        }

        public DataTemplate ColumnHeaderTemplate
        {
            get { return (DataTemplate)GetValue(ColumnHeaderTemplateProperty); }
            set { SetValue(ColumnHeaderTemplateProperty, value); }
        }
        public DataTemplate RowHeaderTemplate
        {
            get { return (DataTemplate)GetValue(RowHeaderTemplateProperty); }
            set { SetValue(RowHeaderTemplateProperty, value); }
        }
        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }
        public DataTemplate CornerTemplate
        {
            get { return (DataTemplate)GetValue(CornerTemplateProperty); }
            set { SetValue(CornerTemplateProperty, value); }
        }

        /// <summary>
        /// Hit-tests at the press point and reads a MatrixCell from the DataContext of the topmost
        /// element hit. Elements without a MatrixCell context, and cells in row 0, in column 0 or
        /// at negative indices, leave the selection unchanged. The event is never marked handled,
        /// so the press still reaches other handlers.
        /// </summary>
        void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(this);
            var hitResult = VisualTreeHelper.HitTest(this, position);
            var hitContainer = (hitResult?.VisualHit as FrameworkElement);
            if (hitContainer != null)
            {
                var cell = hitContainer.DataContext as MatrixCell;
                if (cell != null && cell.Column > 0 && cell.Row > 0) UpdateSelection(cell.Column, cell.Row);
            }
        }

        /// <summary>
        /// Recomputes Selection for every item from the chosen position. Example: for column 2 and
        /// row 3, the cell at row 3 column 2 gets RowColumn, row 3 column 5 gets Row, row 1 column
        /// 2 gets Column, and row 1 column 5 gets None.
        /// </summary>
        void UpdateSelection(int column, int row)
        {
            foreach (var item in Items)
            {
                if (item.Row == row && item.Column == column) item.Selection = SelectionKind.RowColumn;
                else if (item.Row == row) item.Selection = SelectionKind.Row;
                else if (item.Column == column) item.Selection = SelectionKind.Column;
                else item.Selection = SelectionKind.None;
            }
        }
    }
}
