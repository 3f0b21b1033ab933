/*
 * Colours each candle of a financial price series built from PBar items. The constructor turns on
 * per-category styling, which attaches the style handler. The handler reads the item for the
 * category being drawn and picks a painter: look-forward bars get a flat primary-colour brush, and
 * other bars get a gradient split at the open/close body.
 */
using DataModel;
using Infragistics.Controls.Charts;
using MarketView;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ModelView.CustomSeries
{
    public class HeikinashiSeries : FinancialPriceSeries
    {
        public HeikinashiSeries() : base()
        {
            this.SetAssigningCategoryStyleHandling(true);
        }
        /// <summary>
        /// Keeps the event subscription in step with IsCustomCategoryStyleAllowed; returning early
        /// on an unchanged value stops the handler being attached twice or detached when never
        /// attached.
        /// </summary>
        public void SetAssigningCategoryStyleHandling(bool enable)
        {
            if (enable == this.IsCustomCategoryStyleAllowed)
                return;
            this.IsCustomCategoryStyleAllowed = enable;
            if (enable)
            {
                this.AssigningCategoryStyle += this.HeikinashiSeries_AssigningCategoryStyle;
            }
            else
            {
                this.AssigningCategoryStyle -= this.HeikinashiSeries_AssigningCategoryStyle;
            }
        }




        private void HeikinashiSeries_AssigningCategoryStyle(object sender, AssigningCategoryStyleEventArgs args)
        {
            // Only the first item of the category is read; items that are not PBar keep the
            // chart's default style.
            var bar = ((IEnumerable<object>)args.GetItems(args.StartIndex, args.StartIndex)).FirstOrDefault() as PBar;
            if (bar == null) return;
            if (bar.IsLookForward)
                AssigningCategoryStyleLookforwardBar(bar, args);
            else
                AssigningCategoryStyleRegularBar(bar, args);
        }



        private void AssigningCategoryStyleLookforwardBar(PBar bar, AssigningCategoryStyleEventArgs args)
        {
            if (bar == null) return;
            // Fill and stroke share this one brush, so the bar is drawn as a single flat shape.
            var brush = new SolidColorBrush(ResourceLookup.GetPrimaryColor());
            brush.Opacity = this.Opacity;
            args.Fill = brush;
            args.Stroke = brush;
        }




        private void AssigningCategoryStyleRegularBar(PBar bar, AssigningCategoryStyleEventArgs args)
        {

            var bodyTop = Math.Max(bar.Open, bar.Close);
            var bodyBottom = Math.Min(bar.Open, bar.Close);
            // These are the body's top and bottom as fractions of the bar's range. For example,
            // Low 10, High 20, Open 12 and Close 18 give 0.8 and 0.2.
            var bodyTopOffset = (bodyTop - bar.Low) / (bar.High - bar.Low);
            var bodyBottomOffset = (bodyBottom - bar.Low) / (bar.High - bar.Low);

            var highlightColor = (ResourceLookup.GetHighlightBrush() as SolidColorBrush).Color;
            var seriesColor = args.IsNegativeShape ? (this.NegativeBrush as SolidColorBrush).Color : (this.Brush as SolidColorBrush).Color;


            // The colours trade ends on negative shapes, so the highlight sits at offset 0 for
            // positive shapes and at offset 1 for negative ones.
            var upColor = args.IsNegativeShape ? seriesColor : highlightColor;
            var dnColor = args.IsNegativeShape ? highlightColor : seriesColor;
            var stops = new GradientStopCollection();
            // The outer stops repeat the inner colours, so the body offsets mark where upColor
            // gives way to dnColor.
            stops.Add(new GradientStop(upColor, 0));
            stops.Add(new GradientStop(upColor, bodyTopOffset));
            stops.Add(new GradientStop(dnColor, bodyBottomOffset));
            stops.Add(new GradientStop(dnColor, 1));
            var brush = new LinearGradientBrush(stops, new Point(2, 1), new Point(0, 0));
            brush.Opacity = this.Opacity;
            args.Fill = brush;
            // The outline is the plain series brush, without the gradient or opacity given to the
            // fill.
            args.Stroke = args.IsNegativeShape ? this.NegativeBrush : this.Brush;
        
        }


    }
}
