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
        /// Returns early when the flag already matches, so the handler is never attached twice or
        /// detached when it is not attached.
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




        /// <summary>
        /// Only the first item at StartIndex decides the style. Look-ahead bars get one plain
        /// color.
        /// </summary>
        private void HeikinashiSeries_AssigningCategoryStyle(object sender, AssigningCategoryStyleEventArgs args)
        {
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
            var brown = new SolidColorBrush(ResourceLookup.GetPrimaryColor());
            brown.Opacity = this.Opacity;
            args.Fill = brown;
            args.Stroke = brown;
        }




        private void AssigningCategoryStyleRegularBar(PBar bar, AssigningCategoryStyleEventArgs args)
        {

            var maxheight = Math.Max(bar.Open, bar.Close);
            var minheigt = Math.Min(bar.Open, bar.Close);
            // These are the body's top and bottom as fractions of the bar's range. For example,
            // Low 10, High 20, Open 12 and Close 18 give dif1 0.8 and dif2 0.2.
            var dif1 = (maxheight - bar.Low) / (bar.High - bar.Low);
            var dif2 = (minheigt - bar.Low) / (bar.High - bar.Low);

            var htColor = (ResourceLookup.GetHighlightBrush() as SolidColorBrush).Color;
            // Both brushes and the highlight brush must be SolidColorBrush. Negative shapes swap
            // which side gets the highlight.
            var neColor = args.IsNegativeShape ? (this.NegativeBrush as SolidColorBrush).Color : (this.Brush as SolidColorBrush).Color;


            var upColor = args.IsNegativeShape ? neColor : htColor;
            var dnColor = args.IsNegativeShape ? htColor : neColor;
            var stops = new GradientStopCollection();
            stops.Add(new GradientStop(upColor, 0));
            stops.Add(new GradientStop(upColor, dif1));
            stops.Add(new GradientStop(dnColor, dif2));
            stops.Add(new GradientStop(dnColor, 1));
            // The gradient axis runs from (2,1) to (0,0) in the bar's bounding box, so the offsets
            // are spread diagonally rather than purely vertically.
            var b = new LinearGradientBrush(stops, new Point(2, 1), new Point(0, 0));
            b.Opacity = this.Opacity;
            args.Fill = b;
            args.Stroke = args.IsNegativeShape ? this.NegativeBrush : this.Brush;
        
        }


    }
}
