/*
 * Attached property that, once a CategorySeries gets an int array of indices, turns on custom
 * category styling and fills each category span holding one of those indices with the series
 * brush.
 */
using Infragistics.Controls.Charts;
using System.Linq;
using System.Windows;
using Utility.Helpers;

namespace ModelView.Views 
{
	public static class HighlightCategorySeriesItem
	{
		public static readonly DependencyProperty IndicesProperty =
			DependencyProperty.RegisterAttached("Indices", typeof(int[]), typeof(CategorySeries), new PropertyMetadata((sender, e) =>
			{
				// A null array turns custom styling off instead of subscribing.
				SetIndices(sender as CategorySeries, e.NewValue as int[]);
			}));

		private static void SetIndices(CategorySeries series, int[] indices)
		{
			if(indices != null)
			{
				series.AssigningCategoryStyle += assigningCategoryStyleHandler;
				series.IsCustomCategoryStyleAllowed = true;
				return;
			}

			series.IsCustomCategoryStyleAllowed = false;
		}

		private static void assigningCategoryStyleHandler(object sender, AssigningCategoryStyleEventArgs args)
		{
			CategorySeries series = sender as CategorySeries;
			int[] indices = (int[]) series.GetValue(IndicesProperty);
			
			// Inclusive span: StartIndex 3 and EndIndex 5 give Range(3, 3), so 3, 4, 5.
			System.Collections.Generic.IEnumerable<int> range = Enumerable.Range(args.StartIndex, args.EndIndex - args.StartIndex + 1);

			if(indices == null) return;
			// A match on any index recolours the span; otherwise the fill stays unchanged.
			if(indices.Intersect(range).IsAny())
			{
				args.Fill = series.Brush;
			}
		}
	}
}
