using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using System.Windows.Shapes;
using Shared;

namespace MarketView
{
    /// <summary>
    /// Turns BarPointData into WPF shapes positioned in chart pixels. XAxis, YAxis and both scaler
    /// params must be set before any shape is created.
    /// </summary>
    internal sealed class SpotAnnotationRenderer
    {
        //inner parameters the control knows about 
        public CategoryAxisBase XAxis { get; set; }
        public NumericYAxis YAxis { get; set; }

        public ScalerParams ScalerX { get; set; }
        public ScalerParams ScalerY { get; set; }

        public ArrowMeasurements ArrowMeasurements { get; set; } = new ArrowMeasurements();

        public TriangleMeasurements TriangleMeasurements { get; set; } = new TriangleMeasurements();

        public FrameworkElement CreateTriangleShape(BarPointData p)
        {
            PointCollection polyPoints = new PointCollection();

            // The tip sits at the spot's X, DistanceFromSpot below it, and the base lies further
            // down, so the shape points toward the spot.
            polyPoints.Add(new Point(0, TriangleMeasurements.DistanceFromSpot));

            polyPoints.Add(new Point(TriangleMeasurements.Width / 2, TriangleMeasurements.Height + TriangleMeasurements.DistanceFromSpot));

            polyPoints.Add(new Point(-TriangleMeasurements.Width / 2, TriangleMeasurements.Height + TriangleMeasurements.DistanceFromSpot));

            // Repeats the first point to close the outline explicitly.
            polyPoints.Add(new Point(0, TriangleMeasurements.DistanceFromSpot));

            return CreatePolygon(p, polyPoints);
        }

        public FrameworkElement CreateArrowShape(BarPointData p)
        {
            PointCollection points = BuildArrowPoints(ArrowMeasurements);

            return CreatePolygon(p, points);
        }

        public static PointCollection BuildArrowPoints(ArrowMeasurements ArrowMeasurements)
        {
            // Create a PointCollection of values that specify the Polygon.
            PointCollection rtnVal = new PointCollection();

            // The points trace the arrow head and then a shaft of width ArrowEdge down to
            // SquareHeight; with the defaults the head ends 15 below the tip and the shaft 20
            // below it.
            rtnVal.Add(new Point(0, ArrowMeasurements.DistanceFromSpot));

            rtnVal.Add(new Point(0 + (ArrowMeasurements.SquareWidth / 2), ArrowMeasurements.DistanceFromSpot + ArrowMeasurements.ArrowHeight));

            //from here and on, will update the edge x axis

            rtnVal.Add(new Point(0 + ArrowMeasurements.ArrowEdge / 2, ArrowMeasurements.DistanceFromSpot + ArrowMeasurements.ArrowHeight));

            //now we continue to the bottom right of the square 

            rtnVal.Add(new Point(0 + ArrowMeasurements.ArrowEdge / 2, ArrowMeasurements.DistanceFromSpot + ArrowMeasurements.SquareHeight));

            //bottom left

            rtnVal.Add(new Point(0 - ArrowMeasurements.ArrowEdge / 2, ArrowMeasurements.DistanceFromSpot + ArrowMeasurements.SquareHeight));

            //top left edge

            rtnVal.Add(new Point(0 - ArrowMeasurements.ArrowEdge / 2, ArrowMeasurements.DistanceFromSpot + ArrowMeasurements.ArrowHeight));

            //top left square 

            rtnVal.Add(new Point(0 - ArrowMeasurements.SquareWidth / 2, ArrowMeasurements.DistanceFromSpot + ArrowMeasurements.ArrowHeight));

            //back to the start to close the loop

            rtnVal.Add(new Point(0, ArrowMeasurements.DistanceFromSpot));

            return rtnVal;
        }

        /// <summary>
        /// Draws a horizontal line at the price of p from the centre of p's bar to the centre of
        /// bar y2Bar.
        /// </summary>
        public FrameworkElement CreateBarLine(BarPointData p, int y2Bar, DoubleCollection strokeDashArray = null)
        {
            // X1, Y1 define the starting point of the line.
            double x1 = CountTickCloseBack(p.BarIndex);

            // X2, Y2 defines the end point of the line.
            double x2 = CountTickCloseBack(y2Bar);

            // fixed Y value
            double y = YPosFromValue(p.YValue);

            Line line = new Line();

            line.X1 = x1;
            line.X2 = x2;
            line.Y1 = y;
            line.Y2 = y;
            line.Stroke = p.Stroke;
            line.StrokeThickness = p.StrokeThickness;
            line.Opacity = p.Opacity;

            // A dash array is applied only when one is given; otherwise the line is solid.
            if (strokeDashArray != null)
            {
                line.StrokeDashArray = strokeDashArray;
            }

            return line;
        }

        /// <summary>
        /// The shape's local origin is placed on the spot, so the polygon points are offsets from
        /// the price position.
        /// </summary>
        FrameworkElement CreatePolygon(BarPointData p, PointCollection polyPoints)
        {
            double x = CountTickCloseBack(p.BarIndex);
            double y = YPosFromValue(p.YValue);

            Polygon polygon = new Polygon();
            polygon.Stroke = p.Stroke;
            polygon.StrokeThickness = p.StrokeThickness;
            polygon.Fill = p.Fill;
            polygon.Opacity = p.Opacity;
            polygon.Points = polyPoints;
            if (p.Inverted)
            {
                // RotateTransform turns the shape about its local origin, which is the spot, so
                // the inverted marker mirrors to the other side of the price.
                polygon.RenderTransform = new RotateTransform() { Angle = 180 };//instead of creating the triangle def upsidedown
            }
            Canvas.SetLeft(polygon, x);
            Canvas.SetTop(polygon, y);

            return polygon;

        }

        /// <summary>
        /// maps a bar index to the middle of its category on the X axis
        /// </summary>
        double CountTickCloseBack(int tickNum)
        {
            // Adding 0.5 centres the position within the category; bar 3 maps to 3.5, halfway
            // between its edges.
            return XAxis.GetScaledValue(tickNum + 0.5, ScalerX);
        }

        /// <summary>
        /// accounts for the actual price on the Y axis 
        /// </summary>
        double YPosFromValue(float price)
        {
            return YAxis.GetScaledValue(price, ScalerY);
        }
    }
}
