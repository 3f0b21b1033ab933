using System.Linq;

namespace MarketView
{
    //here we set the triangle measurments 
    internal sealed class TriangleMeasurements
    {
        float distanceFromSpot = 5;
        float height = 20;
        float width = 5;

        //distance from the spot and heigh of the triangle  
        public float DistanceFromSpot
        {
            get { return distanceFromSpot; }
            set { distanceFromSpot = value; }
        }

        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        public float Width
        {
            get { return width; }
            set { width = value; }
        }

    }
}
