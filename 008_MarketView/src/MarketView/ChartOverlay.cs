using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Charts;

namespace MarketView
{
    /// <summary>
    /// Canvas laid over a chart's plot area that draws the bands of its Collection at the
    /// positions of their categories; XamDataChartBehavior attaches it to the chart it follows.
    /// </summary>
    internal sealed class ChartOverlay : Canvas
    {
        private XamDataChart chart;
        private MarkerCollection collection;

        public MarkerCollection Collection
        {
            get { return collection; }
            set
            {
                collection = value;
                Redraw();
            }
        }

        public void Attach(XamDataChart target)
        {
            chart = target;
            chart.RefreshCompleted += HandleChartChanged;
            chart.SizeChanged += HandleChartChanged;
            Redraw();
        }

        public void Detach(XamDataChart target)
        {
            target.RefreshCompleted -= HandleChartChanged;
            target.SizeChanged -= HandleChartChanged;
            if (ReferenceEquals(chart, target))
                chart = null;
            Redraw();
        }

        private void HandleChartChanged(object sender, EventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Places one content control per band, from the scaled StartX to the scaled EndX, over
        /// the full height of the overlay.
        /// </summary>
        private void Redraw()
        {
            Children.Clear();
            var axis = chart?.Axes.OfType<CategoryXAxis>().FirstOrDefault();
            if (axis == null || collection == null)
                return;

            var scalerParams = new ScalerParams(chart.WindowRect, chart.ViewportRect, axis.IsInverted);
            foreach (var item in collection)
            {
                var start = axis.GetScaledValue(item.StartX, scalerParams);
                var end = axis.GetScaledValue(item.EndX, scalerParams);
                if (double.IsNaN(start) || double.IsNaN(end))
                    continue;

                var band = new ContentControl
                {
                    Content = item,
                    ContentTemplate = string.IsNullOrEmpty(item.TemplateKey) ? null : TryFindResource(item.TemplateKey) as DataTemplate,
                    ToolTip = item.Tooltip,
                    Width = Math.Abs(end - start),
                    Height = ActualHeight
                };
                SetLeft(band, Math.Min(start, end));
                Children.Add(band);
            }
        }
    }
}
