/*
 * Provides sizing and geometry helpers for gauges. A SizeCriteria maps to a factor: Small gives
 * 0.44, Medium gives 0.625 and anything else gives 1. Points are scaled coordinate by coordinate
 * with that factor, and a point list can be turned into an open polyline geometry.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ModelView.Views.Controls
{
	public static class GaugeIndicatorUtils
	{
		private const double SCALE_HEIGHT_CONTROL_1 = 0.88;
		private const double SCALE_HEIGHT_CONTROL_2 = 1.25;

		public const double DEFAULT_WIDTH = 100;
		public const double DEFAULT_HEIGHT = 100;

		public const double DEFAULT_SCORE_FONT_SIZE = 26.0;
		public const double DEFAULT_SCORE_TOP_MARGIN = -44.0;
		public const double DEFAULT_SCORE_BOTTOM_MARGIN = 16.0;

		public static Geometry GetPathDataFromPoints(List<Point> points)
		{
			// Returns null for an empty list, whereas GetScaledPoints returns an empty list.
			if (points == null || points.Count == 0) return null;

			var pathGeometry = new PathGeometry();
			var pathFigure = new PathFigure();

			var startPoint = points.First();
			pathFigure.StartPoint = startPoint;

			// The first point is already the figure's start, so it is skipped here; the stroked
			// segment joins the remaining points, and the figure is not closed.
			var polyLineSegment = new PolyLineSegment(points.Skip(1), true);
			pathFigure.Segments.Add(polyLineSegment);

			pathGeometry.Figures.Add(pathFigure);

			return pathGeometry;
		}

		public static List<Point> GetScaledPoints(List<Point> originalPoints, SizeCriteria sizeCriteria)
		{
			if (originalPoints == null || originalPoints.Count == 0) return new List<Point>();

			return originalPoints.Select(a => GetScaledPoint(a, sizeCriteria)).ToList();
		}
		/// <summary>
		/// With a value of 100, Small gives 44, Medium gives 62.5, and Default or any other value
		/// gives 100.
		/// </summary>
		public static double GetScaledValue(double value, SizeCriteria forSize)
		{
			return forSize switch
			{
				SizeCriteria.Small => SCALE_HEIGHT_CONTROL_1 / 2 * value,
				SizeCriteria.Medium => SCALE_HEIGHT_CONTROL_2 / 2 * value,
				_ => value,
			};
		}

		public static Point GetScaledPoint(Point point, SizeCriteria forSize)
		{
			return new Point(GetScaledValue(point.X, forSize), GetScaledValue(point.Y, forSize));
		}

		/// <summary>
		/// NaN becomes 0; infinities are returned unchanged.
		/// </summary>
		public static double CheckDouble(double value)
		{
			if (double.IsNaN(value)) return 0;
			return value;
		}
	}
}
