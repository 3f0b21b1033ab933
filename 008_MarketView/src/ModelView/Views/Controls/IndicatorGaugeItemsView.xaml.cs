using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using MarketView;
using ModelView.Features.ChartSimple;
using Utility.Helpers;

namespace ModelView.Views.Controls
{
    public partial class IndicatorGaugeItemsView
    {
        #region Constructors

        public IndicatorGaugeItemsView() => InitializeComponent();

        #endregion

        #region Fields

        /// <summary>
        /// Any new Items value rebuilds the panels from scratch.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items",
                                        typeof(IEnumerable<GaugeItem>),
                                        typeof(IndicatorGaugeItemsView),
                                        new PropertyMetadata(null, (q, _) => ((IndicatorGaugeItemsView) q).UpdateItems()));

        #endregion

        #region Properties

        internal IEnumerable<GaugeItem> Items
        {
            get => (IEnumerable<GaugeItem>) GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        #endregion

        #region Methods

        private void UpdateItems()
        {
            labelPanel.Children.Clear();
            shapePanel.Children.Clear();
            // A null or empty Items leaves both panels cleared and shows nothing.
            var firstItem = Items.EmptyIfNull().FirstOrDefault();

            if(firstItem == null)
                return;

            // The first item alone decides between one combined label and a row of shapes.
            if(firstItem.ShowGridValues)
            {
                // A set CombinedValue on the first item wins; otherwise only whole-number values
                // are summed, so 2, 3.5 and 4 give 6.
                var value = Items.First().CombinedValue ??
                            (int) Items.Where(_ => _.Value == (int) _.Value)
                                       .Sum(_ => _.Value);

                var textBlock = BoxedValue(firstItem, value);
                textBlock.ToolTip = value.ToString();
                labelPanel.Children.Add(textBlock);
            }
            else
                foreach(var item in Items.EmptyIfNull())
                {
                    var shape = BoxedFillColor(item);
                    shape.ToolTip = item.Tooltip;
                    shapePanel.Children.Add(shape);
                }
        }

        private string StringFillColor(GaugeItem item, bool isLabel, int value)
        {
            if(isLabel)
            {
                if(item.IsUnavailable)
                    return "Green";

                // With no gauge range, only the sign decides: positive is orange, zero or negative
                // green.
                if(item.MinGaugeValue == 0 && item.MaxGaugeValue == 0)
                    return value > 0 ? "Orange" :
                           value < 0 ? "Green" : "Green";

                // Integer division, so a range of 0 to 10 gives thirds of 3, and values 3 to 6
                // stay in the middle band.
                var third = (item.MaxGaugeValue - item.MinGaugeValue) / 3;

                if(value < item.MinGaugeValue + third)
                    return item.ItemColorInverted ? "Orange" : "Green";

                if(value > item.MinGaugeValue + 2 * third)
                    return item.ItemColorInverted ? "Green" : "Orange";

                return "Green";
            }

            if(item.IsUnavailable)
                return "Gray";

            // CompareTo can return any sign-bearing int, so results other than -1, 0 or 1 fall to
            // the default resource.
            var comparison = item.Value.CompareTo(item.ItemColorCutoffValue);

            // Inverting flips which side of the cutoff counts as forward.
            if(item.ItemColorInverted)
                comparison = -comparison;

            return comparison switch
            {
                -1 => item.Shape switch
                {
                    GaugeItemShape.Circle => "ArrowBackwardYellow",
                    GaugeItemShape.Arrow => "ArrowBackwardBrown",
                    _ => "ArrowBackwardGreen"
                },
                1 => item.Shape switch
                {
                    GaugeItemShape.Circle => "ArrowForwardGreen",
                    GaugeItemShape.Arrow => "ArrowForwardRed",
                    _ => "ArrowBackwardGreen"
                },
                _ => "ArrowBackwardGreen"
            };
        }

        /// <summary>
        /// The returned name must exist as a resource, or FindResource throws.
        /// </summary>
        private Shape BoxedFillColor(GaugeItem item) => (Shape) FindResource(StringFillColor(item, false, 0));
        private TextBlock BoxedValue(GaugeItem item, int value) => (TextBlock) FindResource(StringFillColor(item, true, value));

        #endregion
    }
}
