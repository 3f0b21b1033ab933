/*
 * Defines a chart series with two brush dependency properties, one for bearish and one for bullish
 * marks, and a shadow effect that is fetched from the application's resources on every read.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using MarketView;

namespace ModelView.CustomSeries
{
    public class BullishBearishSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        public static readonly DependencyProperty NegativeBrushProperty;
        public static readonly DependencyProperty PositiveBrushProperty = DependencyProperty.Register("PositiveBrush", typeof(Brush), typeof(BullishBearishSeries), new PropertyMetadata());

        static BullishBearishSeries()
        {
            // Registered in the static constructor, so it runs once per type, after the field
            // initializer that registers PositiveBrush; neither property has a default brush, so
            // both read as null until set.
            NegativeBrushProperty = DependencyProperty.Register
           (
           "NegativeBrush",
           typeof(Brush),
           typeof(BullishBearishSeries),
           new PropertyMetadata());
        }

        public BullishBearishSeries()
        {

        }

        public SolidColorBrush NegativeBrush
        {
            get
            {
                // The value is registered as Brush but cast here to SolidColorBrush, so a value of
                // any other brush type cannot be read through this property.
                return (SolidColorBrush)GetValue(NegativeBrushProperty);
            }
            set
            {
                SetValue(NegativeBrushProperty, value);
            }
        }

        /// <summary>
        /// Brush for bullish marks, the counterpart of NegativeBrush.
        /// </summary>
        public Brush PositiveBrush
        {
            get { return (Brush)GetValue(PositiveBrushProperty); }
            set { SetValue(PositiveBrushProperty, value); }
        }

        /// <summary>
        /// The application's shadow effect, given to completed (not forecast) marks.
        /// </summary>
        protected Effect DefaultDropShadowEffect => ResourceLookup.GetShadowEffect();
    }
}
