namespace ModelView.Features.ChartSimple
{
    using System.Windows.Media;


    /// <summary>
    /// A helper to ease access to brush resources inside app
    /// </summary>
    public class BrushHolder
    {
        /// <summary>
        /// The exposed actual outline.
        /// </summary>
        public Brush ActualOutline
        {
            // Fetched on every read and never cached, so each access reflects whatever the shared
            // border brush resource currently is.
            get =>
                MarketView.ResourceLookup.GetBorderBrush();
        }
    }
}
