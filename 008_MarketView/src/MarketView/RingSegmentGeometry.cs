using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;

namespace MarketView
{
    /// <summary>
    /// Builds path markup for segments of a ring whose outer radius is half of Width and whose
    /// inner radius is ArrowPointLength smaller.
    /// </summary>
    internal sealed class RingSegmentGeometry
    {
        readonly double Width;
        readonly double ArrowPointLength;

        public RingSegmentGeometry(double totalWidth, double arrowHeadHeight)
        {
            Width = totalWidth;
            ArrowPointLength = arrowHeadHeight;
        }

        public string BuildRingSegmentPath(double fromAngle, double toAngle, double offset)
        {
            // Think of the origin as being in the center of the control.
            // Outer radius is Width/2, inner radius is that radius - ArrowPointLength.
            double squareWidth = Width / 2;
            // Inner radius; with a width of 100 and an arrow head of 15 this gives 50 - 15 = 35.
            double edge = squareWidth - ArrowPointLength;

            Point outerFrom = translate(fromAngle, true, offset);
            // The end points get the negative offset so that both sides of the segment are pulled
            // in, leaving a gap between neighbouring segments.
            Point outerTo = translate(toAngle, true, -offset);
            Point innerTo = translate(toAngle, false, -offset);
            Point innerFrom = translate(fromAngle, false, offset);

            // Large-arc flag for both arcs: a span of 180 degrees or more needs the long way
            // round, otherwise the arc would cut across the short side.
            int directionToScan = (toAngle - fromAngle) >= 180 ? 1 : 0;

            // The segments are
            // 1. Move to the outer start point
            // 2. Arc along the outer rim to the end angle
            // 3. Line to the inner rim
            // 4. Arc back along the inner rim in reverse direction
            return Regex.Replace(
                        string.Format(CultureInfo.InvariantCulture,
                                    @"M {0},{1} A {2},{3} 0 {4} {5} {6},{7} L {8},{9} A {10},{11} 0 {12} {13} {14},{15} Z",
                                    new object[] { outerFrom.X, outerFrom.Y, squareWidth, squareWidth, directionToScan, 1, outerTo.X, outerTo.Y, innerTo.X, innerTo.Y, edge, edge, directionToScan, 0, innerFrom.X, innerFrom.Y }),
                        "(\\.[0-9]{3})[0-9]+", "$1");
        }

        public Point GetRimPoint(double angle)
        {
            return translate(angle, true);
        }

        public Point GetOuterRimPoint(double angle)
        {
            return translate(angle, true);
        }

        /// <summary>
        /// Unlike the ring segment, the outer and inner arcs can span different angles, both
        /// centred on centerAngle; only the outer span picks the large-arc flag.
        /// </summary>
        public string BuildBandPath(double centerAngle, double outerSpan, double innerSpan)
        {
            double squareWidth = Width / 2;
            double edge = squareWidth - ArrowPointLength;

            Point ptFromOut = translate(centerAngle - outerSpan / 2, true);
            Point ptToOut = translate(centerAngle + outerSpan / 2, true);

            // The inner points are taken in reverse order so the path closes back along the inner
            // rim toward the start.
            Point ptFromIn = translate(centerAngle + innerSpan / 2, false);
            Point ptToIn = translate(centerAngle - innerSpan / 2, false);

            int directionToScan = outerSpan >= 180 ? 1 : 0;

            return Regex.Replace(
                        string.Format(CultureInfo.InvariantCulture,
                                    @"M {0},{1} A {2},{3} 0 {4} {5} {6},{7} L {8},{9} A {10},{11} 0 {12} {13} {14},{15} Z",
                                    new object[] { ptFromOut.X, ptFromOut.Y, squareWidth, squareWidth, directionToScan, 1, ptToOut.X, ptToOut.Y, ptFromIn.X, ptFromIn.Y, edge, edge, directionToScan, 0, ptToIn.X, ptToIn.Y }),
                        "(\\.[0-9]{3})[0-9]+", "$1");
        }

        /// <summary>
        /// Translates an angle on a 0-360 degree compass scheme to an x,y point on the
        /// outer (true) or inner (false) rim of the circle, relative to the control.
        /// 0 degrees is vertically down.
        /// </summary>
        Point translate(double _angleX360, bool IsOuterSegment, double extraRadius = 0)
        {
            double radius = Width / 2;
            if (!IsOuterSegment)
            {
                radius -= ArrowPointLength;
            }

            // Convert angle to Radian.
            double angleRadian = (270 - _angleX360) * Math.PI / 180;

            Point retPoint = new Point(Math.Cos(angleRadian) * radius, -Math.Sin(angleRadian) * radius);

            if (extraRadius != 0)
            {
                // Shifts the point along the tangent rather than outward, so extraRadius moves it
                // along the rim.
                double xAdd = Math.Sin(angleRadian) * extraRadius;
                double yAdd = Math.Cos(angleRadian) * extraRadius;
                retPoint.Offset(xAdd, yAdd);
            }

            // move the point to be in the middle of the control
            retPoint.Offset(Width / 2, Width / 2);

            return retPoint;
        }
    }
}
