/*
 * Numeric Y axis whose tick labels are formatted by the market of the current chart's symbol.
 * GetLabel passes each label to FormatValue. FormatValue finds an IChartTab either directly in the
 * DataContext or inside an ObjectDataProvider's Data, then hands it to FormatResults. When a
 * symbol is present, MarketFormatter formats the value for that market, using
 * OverrideDisplayFactor if it is set and the effective factor otherwise; without a symbol, the
 * value's plain ToString is used. AxisType and StringFormat are dependency properties that this
 * class registers but does not read.
 */
using System.Windows;
using System.Windows.Data;
using Infragistics.Controls.Charts;
using ModelView.Views.ChartView;
using Shared;
using MarketView;

namespace ModelView.Views
{
    public class CustomNumericYAxis : NumericYAxis
    {
        public CustomNumericYAxis()
        {
            // Each instance starts with its own CustomTickmarkValues.
            TickmarkValues = new CustomTickmarkValues();
        }

        #region AxisType

        public static readonly DependencyProperty AxisTypeProperty = DependencyProperty.Register(
            "AxisType"
            , typeof(AxisType)
            , typeof(CustomNumericYAxis)
            , new UIPropertyMetadata(AxisType.Left));

        public AxisType AxisType
        {
            get
            {
                return (AxisType)GetValue(AxisTypeProperty);
            }
            set
            {
                SetValue(AxisTypeProperty, value);
            }
        }

        #endregion

        #region StringFormat

        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat",
            typeof(string),
            typeof(CustomNumericYAxis),
            new UIPropertyMetadata(null));

        public string StringFormat
        {
            get
            {
                return (string)GetValue(StringFormatProperty);
            }
            set
            {
                SetValue(StringFormatProperty, value);
            }
        }

        #endregion

        #region OverrideDisplayFactor

        /// <summary>
        /// we can use this to override the display factor on a specific item for this location on another axis
        /// </summary>
        public DisplayFactor? OverrideDisplayFactor { get; set; }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Gives the same text that this axis uses for its labels.
        /// </summary>
        internal string FormatValue(object dataItem)
        {
            return FormatResults(GetObjectDataProvider(), dataItem);
        }

        private IChartTab GetObjectDataProvider()
        {
            // If the DataContext is not an ObjectDataProvider, it is used directly; either path
            // yields null when no IChartTab is found.
            var provider = DataContext as ObjectDataProvider;

            if (provider == null)
                return DataContext as
                    IChartTab;

            return provider.Data as IChartTab;
        }
        #endregion

        #region protected methods
        #region Number Format
        protected override object GetLabel(object dataItem)
        {
            var formated = FormatValue(dataItem);
            return formated;
        }
        #endregion
        #endregion

        #region private methods
        private string FormatResults(IChartTab dataProvider, object dataItem)
        {
            // A null data item produces an empty label.
            if (dataItem == null) return "";
            #region Format data based on market settings
            // A null provider or a null Symbol skips market formatting.
            if (dataProvider?.Symbol != null)
            {
                var mkt = dataProvider.MarketFromSymbol(dataProvider.Symbol);
                // When set, OverrideDisplayFactor takes precedence over DisplayFactor.Effective.
                if (OverrideDisplayFactor != null)
                    return MarketFormatter.ToString(mkt, (DisplayFactor)OverrideDisplayFactor, dataItem);
                return MarketFormatter.ToString(mkt, DisplayFactor.Effective, dataItem);
            }
            #endregion
            // Fallback when no market is known: the item's own string form, unformatted.
            var valueFromResult = dataItem.ToString();
            return valueFromResult;
        }
        #endregion
    }
}
