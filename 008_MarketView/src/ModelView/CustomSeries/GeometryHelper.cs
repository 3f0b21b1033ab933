using System.Windows;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// Plane geometry for the series that shade between two lines.
    /// </summary>
    internal static class GeometryHelper
    {
        /// <summary>
        /// True when the segments a1-a2 and b1-b2 meet (ends included); intersection then holds the
        /// meeting point. Parallel or collinear segments give false and a null point.
        /// </summary>
        public static bool LineIntersectsLine(Point a1, Point a2, Point b1, Point b2, out Point? intersection)
        {
            intersection = null;
            double dax = a2.X - a1.X, day = a2.Y - a1.Y;
            double dbx = b2.X - b1.X, dby = b2.Y - b1.Y;
            double denominator = dax * dby - day * dbx;
            if (denominator == 0 || double.IsNaN(denominator))
                return false;

            double t = ((b1.X - a1.X) * dby - (b1.Y - a1.Y) * dbx) / denominator;
            double u = ((b1.X - a1.X) * day - (b1.Y - a1.Y) * dax) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
                return false;

            intersection = new Point(a1.X + t * dax, a1.Y + t * day);
            return true;
        }
    }
}
