/*
 * Holds a crosshair's owning chart ID, visibility, orientation and position as plain settable
 * properties.
 */
using Shared;

namespace DataModel
{
    public class Crosshair
    {
        public long ChartId { get; set; }
        public bool IsVisible { get; set; }
        public CrosshairOrientation Orientation { get; set; }
        public double Position { get; set; }
    }
}
