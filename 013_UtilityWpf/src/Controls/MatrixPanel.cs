/*
 * Lays out a two-dimensional grid of cells as a scrollable panel that creates only enough
 * ContentControl children for the visible window of rows and columns. Item sizes, counts and
 * templates come from the nearest ancestor MatrixControl, found at initialization. Each effective
 * measure pass refreshes the scroll extent and viewport, turns the offsets into a visible index
 * range, grows the child pool and assigns each visible MatrixCell to a child by row-major slot.
 * Slot 0 of each grid row and column is kept for the headers. Arrange then places the pooled
 * children from the panel's top-left corner, and scroll commands clamp the offset, notify the
 * ScrollViewer and invalidate measure to repeat the cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Utility.Wpf.Helpers;

namespace Utility.Wpf.Controls
{
    /// <summary>
    /// Implements IScrollInfo itself, so a hosting ScrollViewer hands offsets and line or page
    /// commands to this panel instead of scrolling the whole content.
    /// </summary>
    public class MatrixPanel : Panel, IScrollInfo
    {
        /// <summary>
        /// The default is an empty sequence rather than null, and AffectsMeasure makes assigning a
        /// new sequence schedule a measure, which is where cells are mapped to children.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(
                "Items",
                typeof(IEnumerable<MatrixCell>),
                typeof(MatrixPanel),
                new FrameworkPropertyMetadata(
                    Enumerable.Empty<MatrixCell>(),
                    FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// These four fields hold the inclusive range of visible columns and rows. They are
        /// recomputed on each effective measure and read by AppendIfNeeded, UpdateCells and
        /// ArrangeOverride.
        /// </summary>
        private int _startIndexX;
        private int _endIndexX;
        private int _startIndexY;
        private int _endIndexY;
        /// <summary>
        /// Counts measure passes since the last arrange. Only the first pass does work; later ones
        /// return the cached _desired.
        /// </summary>
        private int _measureCall;
        private Size _desired;
        public List<MatrixCell> Data { get; } = new List<MatrixCell>();
        public MatrixPanel()
        {
            // Scrolling starts switched off; these two flags are not read anywhere else in this
            // class.
            this.CanVerticallyScroll = false;
            this.CanHorizontallyScroll = false;
        }



        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Looks up the owning MatrixControl once. Until it is found, ItemWidth, ItemHeight,
            // Columns and Rows all read as 0.
            this._itemsOwner = DependencyObjectHelper.FindParent<MatrixControl>(this);
        }


        public IEnumerable<MatrixCell> Items
        {
            get { return (IEnumerable<MatrixCell>)GetValue(MatrixPanel.ItemsProperty); }
            set { SetValue(MatrixPanel.ItemsProperty, value); }
        }

        private MatrixControl? _itemsOwner;
        /// <summary>
        /// Read from the owner on every access, so a change on the MatrixControl shows up at the
        /// next measure.
        /// </summary>
        public double ItemWidth => _itemsOwner?.ItemWidth ?? 0;

        public double ItemHeight => _itemsOwner?.ItemHeight ?? 0;

        public int Columns => _itemsOwner?.Columns ?? 0;

        public int Rows => _itemsOwner?.Rows ?? 0;






        protected override Size MeasureOverride(Size availableSize)
        {
            // Keeps repeated measure calls before an arrange from redoing the mapping;
            // ArrangeOverride resets the counter.
            if (this._measureCall == 0)
            {
                // The order matters. Extent and viewport must be current before the offsets become
                // an index range, and that range must be known before children are counted and
                // filled.
                this.UpdateScrollInfo(availableSize);
                this.UpdateIndexRange();
                this.AppendIfNeeded();
                this.UpdateCells();

                // This is the full matrix size, so 10 columns of 50 give a width of 500. Each side
                // is widened to the available size when that is finite.
                this._desired = new Size(this.Columns * this.ItemWidth, this.Rows * this.ItemHeight);

                if (!double.IsInfinity(availableSize.Width))
                {
                    this._desired.Width = Math.Max(availableSize.Width, this._desired.Width);
                }
                if (!double.IsInfinity(availableSize.Height))
                {
                    this._desired.Height = Math.Max(availableSize.Height, this._desired.Height);
                }
            }

            this._measureCall++;

            return this._desired;
        }





        protected override Size ArrangeOverride(Size finalSize)
        {
            // Re-arms MeasureOverride so the next measure recomputes.
            this._measureCall = 0;

            if (Rows == 0 || Columns == 0)
            {
                return finalSize;
            }

            int nColumns = this._endIndexX - this._startIndexX + 1;
            int nRows = this._endIndexY - this._startIndexY + 1;
            // When every column is visible, the cells stretch to share the final width evenly, so
            // 4 columns in 400 give 100 each. Otherwise they keep ItemWidth.
            double width = this._startIndexX == 0 && this._endIndexX == this.Columns - 1 ? finalSize.Width / (this._endIndexX - this._startIndexX + 1) : this.ItemWidth;
            double height = this._startIndexY == 0 && this._endIndexY == this.Rows - 1 ? finalSize.Height / (this._endIndexY - this._startIndexY + 1) : this.ItemHeight;

            // Children are never removed. Any left over from a larger earlier window are collapsed
            // to an empty rect before the visible ones are placed.
            for (int i = 0, count = this.Children.Count; i < count; i++)
            {
                this.Children[i].Arrange(new Rect(0, 0, 0, 0));
            }


            // Lays the cells out row-major from the panel origin whatever the scroll offset,
            // matching the slot scheme in UpdateCells. AppendIfNeeded in the preceding measure
            // grew the pool to nRows*nColumns.
            for (int i = 0; i < nRows; i++)
            {
                double y = i * height;
                int rowOffset = i * nColumns;
                for (int j = 0; j < nColumns; j++)
                {
                    double x = j * width;
                    var rect = new Rect(x, y, width, height);
                    var index = rowOffset + j;
                    this.Children[index].Arrange(rect);
                }
            }

            return finalSize;
        }


        private void UpdateIndexRange()
        {
            var left = this.HorizontalOffset;
            // The right edge is clamped to the extent, so a viewport wider than the content still
            // maps to the last column.
            var right = Math.Min(this.ExtentWidth, this.HorizontalOffset + this.ViewportWidth);
            _startIndexX = this.CalculateHorizontalIndexFromOffset(left);
            _endIndexX = this.CalculateHorizontalIndexFromOffset(right);

            var top = this.VerticalOffset;
            var bottom = Math.Min(this.ExtentHeight, this.VerticalOffset + this.ViewportHeight);
            _startIndexY = this.CalculateVerticalIndexFromOffset(top);
            _endIndexY = this.CalculateVerticalIndexFromOffset(bottom);
        }

        private int CalculateHorizontalIndexFromOffset(double offset)
        {
            // An offset within the last item width of the extent snaps to the last column; any
            // other offset is floored. With ItemWidth 50, an offset of 120 gives column 2. With 10
            // columns and an extent of 550, an offset of 520 gives column 9.
            if (offset >= this.ExtentWidth - this.ItemWidth && offset <= this.ExtentWidth)
            {
                return this.Columns - 1;
            }

            return (int)Math.Floor(offset / this.ItemWidth);
        }

        private int CalculateVerticalIndexFromOffset(double offset)
        {
            // Applies the same rule as the horizontal case to rows and ExtentHeight.
            if (offset >= this.ExtentHeight - this.ItemHeight && offset <= this.ExtentHeight)
            {
                return this.Rows - 1;
            }

            return (int)Math.Floor(offset / this.ItemHeight);
        }

        public bool CanVerticallyScroll { get; set; }
        public bool CanHorizontallyScroll { get; set; }
        /// <summary>
        /// Plain auto-properties hold the IScrollInfo state, and UpdateScrollInfo and the
        /// Set*Offset methods are what keep them in step.
        /// </summary>
        public double ExtentWidth { get; set; }
        public double ExtentHeight { get; set; }
        public double ViewportWidth { get; set; }
        public double ViewportHeight { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public ScrollViewer? ScrollOwner { get; set; }



        /// <summary>
        /// Returns the rectangle unchanged and does not scroll, so bringing a child into view has
        /// no effect.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        /// <summary>
        /// Line steps move by one item and page steps by one viewport, while wheel steps reuse the
        /// line steps. All of them go through the clamped setters.
        /// </summary>
        public void LineUp()
        {
            this.SetVerticalOffset(this.VerticalOffset - this.ItemHeight);
        }

        public void LineDown()
        {
            this.SetVerticalOffset(this.VerticalOffset + this.ItemHeight);
        }

        public void PageUp()
        {
            this.SetVerticalOffset(this.VerticalOffset - this.ViewportHeight);
        }

        public void PageDown()
        {
            this.SetVerticalOffset(this.VerticalOffset + this.ViewportHeight);
        }

        public void MouseWheelUp()
        {
            this.LineUp();
        }

        public void MouseWheelDown()
        {
            this.LineDown();
        }

        public void SetVerticalOffset(double offset)
        {
            // Clamps the offset to between 0 and extent minus viewport, tells the ScrollViewer to
            // refresh its bars, then remeasures so the visible range and the cell mapping follow.
            this.VerticalOffset = this.CalculateOffset(offset, this.ViewportHeight, this.ExtentHeight);

            this.ScrollOwner?.InvalidateScrollInfo();

            this.InvalidateMeasure();
        }

        public void LineLeft()
        {
            this.SetHorizontalOffset(this.HorizontalOffset - this.ItemWidth);
        }

        public void LineRight()
        {
            this.SetHorizontalOffset(this.HorizontalOffset + this.ItemWidth);
        }

        public void PageLeft()
        {
            this.SetHorizontalOffset(this.HorizontalOffset - this.ViewportWidth);
        }

        public void PageRight()
        {
            this.SetHorizontalOffset(this.HorizontalOffset + this.ViewportWidth);
        }

        public void MouseWheelLeft()
        {
            this.LineLeft();
        }

        public void MouseWheelRight()
        {
            this.LineRight();
        }

        public void SetHorizontalOffset(double offset)
        {
            // Horizontal counterpart of SetVerticalOffset, with the same clamp, notify and
            // remeasure sequence.
            this.HorizontalOffset = this.CalculateOffset(offset, this.ViewportWidth, this.ExtentWidth);

            this.ScrollOwner?.InvalidateScrollInfo();

            this.InvalidateMeasure();
        }


        private void UpdateScrollInfo(Size availableSize)
        {
            // Refreshes when the layout size or the item-based size differs from what is stored.
            if (this.ExtentWidth != this.Columns * this.ItemWidth
                || this.ExtentHeight != this.Rows * this.ItemHeight
                || this.ViewportWidth != availableSize.Width
                || this.ViewportHeight != availableSize.Height)
            {
                // The extent is set one item larger than the matrix in each direction, so 10
                // columns of 50 give 550.
                this.ExtentWidth = (this.Columns + 1) * this.ItemWidth;
                this.ExtentHeight = (this.Rows + 1) * this.ItemHeight;
                this.ViewportWidth = availableSize.Width;
                this.ViewportHeight = availableSize.Height;

                // Offsets are re-clamped only when a ScrollViewer is attached, since a smaller
                // extent or a larger viewport could leave them past the end.
                if (this.ScrollOwner is not null)
                {
                    this.HorizontalOffset = this.CalculateOffset(this.HorizontalOffset, this.ViewportWidth, this.ExtentWidth);
                    this.VerticalOffset = this.CalculateOffset(this.VerticalOffset, this.ViewportHeight, this.ExtentHeight);

                    this.ScrollOwner.InvalidateScrollInfo();
                }
            }
        }

        private double CalculateOffset(double offset, double viewPort, double extent)
        {
            // Clamps the offset into the range 0 to extent minus viewport. With an extent of 550
            // and a viewport of 200, an offset of 400 becomes 350, and a viewport at least as
            // large as the extent forces 0.
            if (offset < 0 || viewPort >= extent)
            {
                offset = 0;
            }
            else if (offset + viewPort >= extent)
            {
                offset = extent - viewPort;
            }
            return offset;
        }


        private void AppendIfNeeded()
        {
            // Needs one child per visible slot, so columns 2..5 and rows 1..3 need 4*3 = 12. The
            // pool only grows.
            var needChildren = (this._endIndexX - this._startIndexX + 1) * (this._endIndexY - this._startIndexY + 1);
            var haveChildren = this.Children.Count;
            var appendChildren = needChildren - haveChildren;
            while (appendChildren-- > 0)
            {
                this.Children.Add(new ContentControl());
            }
        }

        private void UpdateCells()
        {
            // Picks the template for the cell's kind from the owner and assigns it only when it
            // differs, then sets the cell as content. An index beyond the child count is ignored.
            void Update(int index, MatrixCell cell)
            {
                if (index < this.Children.Count && this.Children[index] is ContentControl contentControl)
                {
                    DataTemplate template = contentControl.ContentTemplate;
                    switch (cell.Kind)
                    {
                        case MatrixCellKind.Corner:
                            template = this._itemsOwner.CornerTemplate;
                            break;
                        case MatrixCellKind.ColumnHeader:
                            template = this._itemsOwner.ColumnHeaderTemplate;
                            break;
                        case MatrixCellKind.RowHeader:
                            template = this._itemsOwner.RowHeaderTemplate;
                            break;
                        case MatrixCellKind.Data:
                            template = this._itemsOwner.CellTemplate;
                            break;
                        default:
                            break;
                    }
                    if (template != contentControl.ContentTemplate) { contentControl.ContentTemplate = template; }
                    contentControl.Content = cell;
                }
            }

            // A null or empty Items leaves the children showing whatever they held before.
            if (this.Items?.Any() != true)
            {
                return;
            }

            // nColumns includes the header slot: visible data columns startX+1..endX fill slots
            // 1..endX-startX, and slot 0 holds the header.
            var nColumns = this._endIndexX - this._startIndexX + 1;

            foreach (var cell in this.Items)
            {
                // Corner
                if (cell.Row == 0 && cell.Column == 0)
                {
                    // The corner always takes slot 0, so it stays in place whatever the scroll
                    // position.
                    Update(0, cell);
                }
                // Column header
                else if (cell.Row == 0 && this._startIndexX + 1 <= cell.Column && cell.Column < this._endIndexX + 1)
                {
                    // Column headers fill the first grid row and stay there when scrolling
                    // vertically. With startX 2, column 3 lands in slot 1.
                    var index = cell.Column - this._startIndexX;
                    Update(index, cell);
                }
                // Row header
                else if (cell.Column == 0 && this._startIndexY + 1 <= cell.Row && cell.Row < this._endIndexY + 1)
                {
                    // Row headers fill slot 0 of each grid row and stay there when scrolling
                    // horizontally. With startY 1 and nColumns 4, row 3 lands in slot 8.
                    var index = (cell.Row - this._startIndexY) * nColumns;
                    Update(index, cell);
                }
                // Data
                else if (this._startIndexX + 1 <= cell.Column && cell.Column < this._endIndexX + 1 && this._startIndexY + 1 <= cell.Row && cell.Row < this._endIndexY + 1)
                {
                    // Worked case: with startX 2, startY 1 and nColumns 4, the cell at row 3,
                    // column 4 goes to (3-1)*4 + (4-2) = slot 10.
                    var index = (cell.Row - this._startIndexY) * nColumns + cell.Column - this._startIndexX;
                    Update(index, cell);
                }
            }
        }
    }
}
