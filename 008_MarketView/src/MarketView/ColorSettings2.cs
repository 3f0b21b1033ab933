using System.Windows.Media;
using Themes;

namespace MarketView
{
    /// <summary>
    /// A chart's custom line colour: the colour stored in the chart, or the current theme's
    /// custom line colour when the chart stores none.
    /// </summary>
    internal sealed class ColorSettings2
    {
        private readonly DataModel.Chart chart;
        private Color lineColor;

        public ColorSettings2(DataModel.Chart chart)
        {
            this.chart = chart;
            Refresh();
        }

        public Color LineColor => lineColor;

        /// <summary>
        /// Setting it stores the colour in the chart, so it is saved with the chart.
        /// </summary>
        public Color CustomLineColor
        {
            get => lineColor;
            set
            {
                lineColor = value;
                if (chart != null)
                    chart.CustomLinesColor = value.ToString();
            }
        }

        /// <summary>
        /// Reads the colour again, e.g. after the theme changed.
        /// </summary>
        public void Refresh()
        {
            var stored = chart?.CustomLinesColor;
            lineColor = string.IsNullOrEmpty(stored) ? ThemeHelper.GetCustomLineColor() : (Color)ColorConverter.ConvertFromString(stored);
        }
    }
}
