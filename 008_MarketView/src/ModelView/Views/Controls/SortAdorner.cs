using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Adorner to be used for GridViewColumnHeaders to indicate sorting
    /// </summary>
    public class SortAdorner : Adorner
    {
        /// <summary>
        /// Triangle 7 wide and 4 tall pointing up; the descending shape is the same box pointing
        /// down.
        /// </summary>
        private static Geometry _ascGeometry =
            Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");

        private static Geometry _descGeometry =
            Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public bool Inverted { get; set; }
        public ListSortDirection Direction { get; private set; }

        /// <summary>
        /// Creates a SortAdorner for the specified UIElement
        /// </summary>
        /// <param name="element">UIElement to bind to</param>
        /// <param name="dir">Sort direction</param>
        /// <param name="inverted">Whether the arrow direction is inverted</param>
        public SortAdorner(UIElement element, ListSortDirection dir,bool inverted)
            : base(element)
        {
            Direction = dir;
            Inverted = inverted;
        }

        /// <summary>
        /// Draws the geometry to indicate the sort order
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Headers narrower than 20 get no arrow, so it never overlaps the header text.
            if (this.AdornedElement.RenderSize.Width < 20)
                return;

            // The arrow starts 10 from the right edge, leaving 3 after its 7 width; for a header
            // 29 high, y is (29-5)/2/3 = 4.
            TranslateTransform transform = new TranslateTransform(this.AdornedElement.RenderSize.Width - 10, (this.AdornedElement.RenderSize.Height - 5) / 2 * 1 / 3);

            drawingContext.PushTransform(transform);

            Geometry geometry;
            // Inverted swaps which shape means ascending, so the descending branch must swap it
            // back the same way.
            geometry = (Inverted) ? _descGeometry : _ascGeometry;

            if (Direction == ListSortDirection.Descending)
            {
                geometry = (Inverted) ? _ascGeometry : _descGeometry;
            }

            drawingContext.DrawGeometry((Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#39A7D9"), null, geometry);

            // Pops the translate pushed above; without it the offset would leak into later
            // drawing.
            drawingContext.Pop();
        }
    }

  
}
