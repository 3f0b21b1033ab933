/*
 * Holds the sizes, in polygon units measured from the spot, that
 * SpotAnnotationRenderer.BuildArrowPoints reads to draw an arrow: tip gap, head depth and width,
 * shaft width and length.
 */
namespace MarketView
{
    internal sealed class ArrowMeasurements
    {
        /// <summary>
        /// This has no initializer, so the shaft width starts at 0 and the shaft is a flat line
        /// until it is set; with the defaults the tip sits at y 5, the head base at y 20 and the
        /// shaft ends at y 25.
        /// </summary>
        float arrowEdge;
        float distanceFromSpot = 5;
        float arrowHeight = 15;
        float squareWidth = 16;
        float squareHeight = 20;

        public float DistanceFromSpot
        {
            get { return distanceFromSpot; }
            set { distanceFromSpot = value; }
        }

        public float ArrowHeight
        {
            get { return arrowHeight; }
            set { arrowHeight = value; }
        }

        public float ArrowEdge
        {
            get { return arrowEdge; }
            set { arrowEdge = value; }
        }

        public float SquareWidth
        {
            get { return squareWidth; }
            set { squareWidth = value; }
        }

        public float SquareHeight
        {
            get { return squareHeight; }
            set { squareHeight = value; }
        }
    }
}
