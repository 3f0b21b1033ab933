/*
 * Paints each predicted bar with a top-to-bottom gradient whose two ends show the predicted high
 * and low directions read from the ChartViewModel2 data context, with a primary-colour band in the
 * middle and a primary-colour outline.
 */
using DataModel;
using Infragistics.Controls.Charts;
using MarketView;
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ModelView.CustomSeries
{
    public class PredictedBarSeries : FinancialPriceSeries
    {
        public PredictedBarSeries()
        {
            this.IsCustomCategoryStyleAllowed = true;
            this.AssigningCategoryStyle += this.PredictedBarSeries_AssigningCategoryStyle;
        }




        private void PredictedBarSeries_AssigningCategoryStyle(object sender, AssigningCategoryStyleEventArgs args)
        {
            var bar = ((IEnumerable<object>)args.GetItems(args.StartIndex, args.StartIndex)).FirstOrDefault() as PBar;
            var model = this.DataContext as ChartViewModel2;
            // Without a PBar item or a ChartViewModel2 data context, the bar keeps its default
            // style.
            if (bar == null || model == null) return;

            // default style color
            var defColor = ResourceLookup.GetPrimaryColor();
            var phighColor = (this.Brush as SolidColorBrush).Color;
            var plowColor = (this.NegativeBrush as SolidColorBrush).Color;
            // A positive direction takes the Brush colour, a negative one the NegativeBrush
            // colour, and zero the primary colour.
            var upColor = model.PHighDirection > 0 ? phighColor : model.PHighDirection < 0 ? plowColor : defColor;
            var dnColor = model.PLowDirection > 0 ? phighColor : model.PLowDirection < 0 ? plowColor : defColor;
            var stops = new GradientStopCollection();
            // The end stops lie outside 0 to 1, so each edge shows a blend: at the top edge the
            // colour is a third of the way from upColor to the primary colour.
            stops.Add(new GradientStop(upColor, -0.2));
            stops.Add(new GradientStop(defColor, 0.4));
            stops.Add(new GradientStop(defColor, 0.6));
            stops.Add(new GradientStop(dnColor, 1.2));
            args.Fill = new LinearGradientBrush(stops, new Point(0, 0), new Point(0, 1));
            args.Stroke = new SolidColorBrush(defColor);
        }
    }
}
