using System.Windows;
using System.Windows.Media;

namespace ModelView.CustomSeries
{
    public class BullishBearishSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        public static readonly DependencyProperty NegativeBrushProperty;

        static BullishBearishSeries()
        {
            // Registered with no default value.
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

        /// <summary>
        /// Store only SolidColorBrush values here, including through styles or bindings: the getter
        /// casts, so any other Brush type throws InvalidCastException. The value stays null until
        /// set.
        /// </summary>
        public SolidColorBrush NegativeBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(NegativeBrushProperty);
            }
            set
            {
                SetValue(NegativeBrushProperty, value);
            }
        }
    }
}
