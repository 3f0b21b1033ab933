using System.Windows;
using System.Windows.Controls;

namespace ModelView.CustomSeries
{
    /// <summary>
    /// The marker drawn under or over a bar for one recognised candlestick pattern: a canvas
    /// holding the marker's shapes, with the pattern item its lines follow bound to LinesVisible.
    /// </summary>
    public class CandlestickMarker : Canvas
    {
        public static readonly DependencyProperty LinesVisibleProperty = DependencyProperty.Register(nameof(LinesVisible), typeof(object), typeof(CandlestickMarker));

        public object LinesVisible
        {
            get { return GetValue(LinesVisibleProperty); }
            set { SetValue(LinesVisibleProperty, value); }
        }
    }
}
