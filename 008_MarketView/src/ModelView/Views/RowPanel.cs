/*
 * Measures its children as if laid side by side and split evenly across Rows rows. Arrangement is
 * left to WrapPanel, which wraps the children within the width it is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ModelView.Views
{
    /// <summary>
    /// Panel that sizes itself to fit its children in the number of rows set by the Rows property.
    /// </summary>
    public class RowPanel : WrapPanel
    {
        public RowPanel() { }

        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows",
                typeof(int), typeof(RowPanel), new PropertyMetadata(1));

        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            Size childSize = new Size(0, 0);
            int childrenCount = InternalChildren.Count;
            double maxHeight = 0;
            double totalWidth = 0;
            // Every child is measured with the full available size. Widths are summed and the
            // tallest height is kept.
            for (int i = 0; i < childrenCount; i++)
            {
                UIElement child = InternalChildren[i];
                child.Measure(availableSize);
                maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
                totalWidth += child.DesiredSize.Width;
            }
            // Clamping to 1 only guards the division; the height below multiplies by Rows itself.
            // For example, widths 40, 60 and 50 with a tallest child of 30 and Rows 2 give a size
            // of 75 by 60.
            var count = Math.Max(1, Rows);
            childSize.Height = maxHeight * Rows;
            childSize.Width = totalWidth / count;
            // With a finite width the panel asks for at least all of it, for example 200 instead
            // of 75. An infinite width keeps the computed value.
            if (!double.IsInfinity(availableSize.Width))
            {
                childSize.Width = Math.Max(availableSize.Width, childSize.Width);
            }
            return childSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(finalSize);

        }
    }
}
