/*
 * Turns Infragistics DataPresenter records into gauge display data for WPF bindings. The abstract
 * base looks up a ComputedValueHolder in the record's CalculatedRow, keyed by the converter's
 * abbreviation. The shape converter picks a Circle or an Arrow from a fair-trend flag. The items
 * converter builds one GaugeItem per label pair and decodes each item's value from bits packed
 * into the holder's integer value. Static Default instances pair a row-value key with a label set,
 * so bindings can share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Utility.Helpers;
using MarketView;
using ModelView.Features.ChartSimple;
using ModelView.Models;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Shared lookup for the gauge converters; the abbreviation chooses which computed column of
    /// the row the converter reads.
    /// </summary>
    public abstract class DataRecordGaugeConverter
    {
        protected readonly string abbreviation;

        public DataRecordGaugeConverter(string abbreviation)
        {
            // A null key is rejected here, so every later lookup by abbreviation has a non-null
            // key.
            this.abbreviation = abbreviation ?? throw new ArgumentNullException(nameof(abbreviation));            
        }

        /// <summary>
        /// Returns null unless the bound object is a DataRecord whose data item is a CalculatedRow
        /// holding a non-null value under the abbreviation; callers treat null as "draw defaults".
        /// </summary>
        internal ComputedValueHolder GetComputedValue(Object a)
        {
            if (a is DataRecord record)
            {
                CalculatedRow rowNullable = record.DataItem() as CalculatedRow;
                if (rowNullable != null)
                {                    
                    ComputedValueHolder valueHolderNullable = rowNullable.Values[abbreviation];
                    if (valueHolderNullable != null)
                        return valueHolderNullable;
                }
            }

            return null;
        }
    }
    /// <summary>
    /// One-way converter that yields a GaugeItemShape for a record.
    /// </summary>
    public class DataRecordToShapeConverter : DataRecordGaugeConverter, IValueConverter
    {
        public DataRecordToShapeConverter(string abbreviation) : base(abbreviation)
        {
        }

        public static readonly DataRecordToShapeConverter DefaultCore = new DataRecordToShapeConverter(Model_Context.ChartOutlookAbbreviation);
        public static readonly DataRecordToShapeConverter DefaultMomentum = new DataRecordToShapeConverter(Model_Context.DetailMomentumVotesAbbreviation);
        public static readonly DataRecordToShapeConverter DefaultCoveredCall = new DataRecordToShapeConverter(Model_Context.DetailCoveredCallScoreAbbreviation);
        public static readonly DataRecordToShapeConverter DefaultSNRBounce = new DataRecordToShapeConverter(Model_Context.BounceAbbreviation);
        public static readonly DataRecordToShapeConverter DefaultBullBear = new DataRecordToShapeConverter(Model_Context.DetailAIBullBearVotesAbbreviation);
        public static readonly DataRecordToShapeConverter DefaultOutlook = new DataRecordToShapeConverter(Model_Context.OutlookAbbreviation);
        public static readonly DataRecordToShapeConverter DefaultMoneyFlow = new DataRecordToShapeConverter(Model_Context.DetailMoneyFlowVotesAbbreviation);

        /// <summary>
        /// The shape starts as Circle and becomes Arrow only when the holder has a fair-trend extra
        /// value that converts to true; a missing holder, a missing extra value or an unconvertible
        /// value all leave it as Circle.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var shape = GaugeItemShape.Circle;

            var valueHolderNullable = GetComputedValue(value);
            if (valueHolderNullable != null)
            {
                string ValueAbberviation = Model_Context.TrendFairTrendAbbreviation;
                if (valueHolderNullable.HasExtraValue(ValueAbberviation))
                {                    
                    bool isFairTrend  = ((valueHolderNullable[ValueAbberviation]).ToObject<bool>()).ToBoolean(false);
                    if (isFairTrend)
                        shape = GaugeItemShape.Arrow;
                }
            }
            return shape;
        }

        /// <summary>
        /// Returns 0 whatever the input, so bindings through this converter are only usable in the
        /// source-to-target direction.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }
    }
    /// <summary>
    /// Builds the list of GaugeItems for a record, one per configured label pair that the indicator
    /// does not exclude.
    /// </summary>
    public class DataRecordToGaugeItemsConverter : DataRecordGaugeConverter, IValueConverter
    {
            /// <summary>
            /// Tooltip and key for each gauge slot; the array position is the item index used for
            /// bit decoding and for the disabled-index list.
            /// </summary>
            private readonly (string ToolTip, string Abbreviation)[] labelAndKeys;
            private readonly int numberOfItems;
            /// <summary>
            /// Passed to GetItemValue as the value for the "upper set, low clear" bit case, and
            /// also copied into each item's options.
            /// </summary>
            private readonly float itemColorCutoffValue;
            private readonly bool itemColorInverted;

        public DataRecordToGaugeItemsConverter(string abbreviation, float itemColorCutoffValue, bool itemColorInverted, params (string ToolTip, string Abbreviation)[] items) : base(abbreviation)
        {
            this.labelAndKeys = items.EmptyIfNull().ToArray();
            // The item count sets the bit width that GetItemValue decodes and the upper bound that
            // isValid accepts.
            this.numberOfItems = items.Length;
            this.itemColorCutoffValue = itemColorCutoffValue;
            this.itemColorInverted = itemColorInverted;
        }

        public static readonly DataRecordToGaugeItemsConverter DefaultCore = new DataRecordToGaugeItemsConverter(Model_Context.ChartOutlookAbbreviation, 0f, false, IndicatorSeriesBuilder.BaseLabels);
        public static readonly DataRecordToGaugeItemsConverter DefaultMomentum = new DataRecordToGaugeItemsConverter(Model_Context.DetailMomentumVotesAbbreviation, 0f, false, IndicatorSeriesBuilder.ExtendedLabels);
        public static readonly DataRecordToGaugeItemsConverter DefaultCoveredCall = new DataRecordToGaugeItemsConverter(Model_Context.DetailCoveredCallScoreAbbreviation, 0.1f, false, IndicatorSeriesBuilder.SwingLabels);
        public static readonly DataRecordToGaugeItemsConverter DefaultSNRBounce = new DataRecordToGaugeItemsConverter(Model_Context.BounceAbbreviation, 0f, false, IndicatorSeriesBuilder.MessagePairs);
        public static readonly DataRecordToGaugeItemsConverter DefaultOutlook = new DataRecordToGaugeItemsConverter(Model_Context.OutlookAbbreviation, 0f, false, IndicatorSeriesBuilder.MessagePairs);
        public static readonly DataRecordToGaugeItemsConverter DefaultMoneyFlow = new DataRecordToGaugeItemsConverter(Model_Context.DetailMoneyFlowVotesAbbreviation, 0f, false, IndicatorSeriesBuilder.MenuPairs);


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<GaugeItem> items = new();

            var valueHolderNullable = GetComputedValue(value);
            if (valueHolderNullable != null)
            {
                // Indexes listed here are left without a decoded Value, so those slots keep
                // whatever GaugeItem starts with.
                List<int> indexsWhiteList = GaugeItemMetadataIndexWhiteList(valueHolderNullable);

                var nullableViewIndicator = (ViewIndicator)valueHolderNullable[Model_Context.DetailAbbreviation];

                if (valueHolderNullable != null)
                {
                    if (valueHolderNullable.Value != null)
                    {
                        int combinedValue = (valueHolderNullable.Value).ToObject<int>().ToInt32();
                        int combinedValueForBackground = combinedValue;

                        // Only these indicator kinds may decode bits from a separate background
                        // value; every other kind, or a missing indicator, decodes from the
                        // combined value itself.
                        if (nullableViewIndicator != null && (nullableViewIndicator.IsAICore() || nullableViewIndicator.IsAIMomentum() || nullableViewIndicator.IsCoveredCall() || nullableViewIndicator.IsSNRBounce()))
                        {
                            if (valueHolderNullable.HasExtraValue(Models.Model_Context.CombinedBackgroundAbbreviation))
                            {
                                // The float extra value is truncated toward zero by the cast, so
                                // 3.9 becomes 3.
                                combinedValueForBackground = (int)valueHolderNullable.GetExtraValue<float>(Models.Model_Context.CombinedBackgroundAbbreviation);
                            }
                        }

                        for (int i = 0; i < numberOfItems; i++)
                        {
                            var labelAndKey = labelAndKeys[i];
                            ModelView.Features.ChartSimple.GaugeItemShape shape = ModelView.Features.ChartSimple.GaugeItemShape.Circle;

                            string ValueAbberviation = Model_Context.TrendFairTrendAbbreviation;
                            if (valueHolderNullable.HasExtraValue(ValueAbberviation))
                            {
                                if (valueHolderNullable[ValueAbberviation].ToObject<bool>().ToBoolean(false))
                                {
                                    shape = ModelView.Features.ChartSimple.GaugeItemShape.Arrow;
                                }
                            }

                            // Items default to included when there is no indicator or no matching
                            // indicator item; SingleOrDefault throws if two indicator items share
                            // the abbreviation.
                            bool include = nullableViewIndicator?.IndicatorItems.SingleOrDefault(y => y.Abbreviation == labelAndKey.Abbreviation)?.Include ?? true;
                            (double minValue, double maxValue, double labelInterval) = IndicatorGauge.GetGaugeRange(nullableViewIndicator, numberOfItems);

                            if (include)
                            {
                                var item = new GaugeItem(new GaugeItemOptions()
                                { ToolTip = labelAndKey.ToolTip, Abbreviation = labelAndKey.Abbreviation, ItemColorCutoffValue = itemColorCutoffValue, ItemColorInverted = itemColorInverted, ShowGridValues = nullableViewIndicator?.ShowGridValues ?? false, MinGaugeValue = minValue, MaxGaugeValue = maxValue, LabelInterval = labelInterval }, shape);

                                if (!indexsWhiteList.Contains(i))
                                {
                                    // Decoding uses the background value, which equals
                                    // combinedValue unless an override was read above.
                                    item.Value = GetItemValue(combinedValueForBackground, i, numberOfItems, (float)itemColorCutoffValue);
                                }

                                // CombinedValue is set only when a separate background value was
                                // used, which lets the item tell the two sources apart.
                                if (combinedValueForBackground != combinedValue)
                                {
                                    item.CombinedValue = combinedValue;
                                }
                                items.Add(item);
                            }
                        }

                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Parses a comma-separated list of item indexes from the holder's disabled-indexes extra
        /// value and keeps only those in range for this gauge.
        /// </summary>
        private List<int> GaugeItemMetadataIndexWhiteList(ComputedValueHolder a)
        {
            List<int> indexs = new();

            string IndexministDisabledIndexsAbbreviation = Models.Model_Context.IndexministDisabledIndexsAbbreviation;
            if (a.HasExtraValue(IndexministDisabledIndexsAbbreviation))
            {
                try
                {
                    string csv = Utility.Helpers.StringHelper.To<string>(a[IndexministDisabledIndexsAbbreviation], null);
                    if (!csv.IsBlank())
                    {
                        // The list is assigned only after the whole parse succeeds, so a failure
                        // leaves the empty list rather than a partial one.
                        indexs = csv.Split(',').Select(x => x.ToType<int>()).Where(x => isValid(x)).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // Any parse failure is logged and swallowed; the gauge then decodes every
                    // item.
                    Log.Write("Exception: {0}", ex);
                }
            }

            return indexs;
        }

        /// <summary>
        /// Decodes one item from a packed int: the low byte and the next byte each carry one bit
        /// per item, with index 0 on the highest bit of the item width. Upper set and low set gives
        /// 1, upper set and low clear gives the cutoff, upper clear and low clear gives -1, and
        /// both clear otherwise gives 0. Example: 4 items, index 0, mask 8, combinedValue 0x0807;
        /// the upper byte 0x08 has bit 8 set and the low byte 0x07 has it clear, so the result is
        /// itemCutoffValue.
        /// </summary>
        public static float GetItemValue(int combinedValue, int index, int numberOfItems, float itemCutoffValue)
        {
            // upperBit tests the item's bit in the byte above the low byte.
            var upperBit = (combinedValue >> 8) & (1 << (numberOfItems - 1 - index));
            // & binds tighter than ^, so this is the low byte inverted. lowBitClear is set when the
            // item's low-byte bit is clear.
            var lowBitClear = ((combinedValue & 0xFF ^ 0xFF)) & (1 << (numberOfItems - 1 - index));

            if (upperBit > 0)
            {
                if (lowBitClear > 0)
                {
                    return itemCutoffValue;
                }

                return 1;
            }
            else
            {
                if (lowBitClear > 0)
                {
                    return -1;
                }

                return 0;
            }

        }

        /// <summary>
        /// Returns 0 whatever the input; only Convert is used in practice.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }

        /// <summary>
        /// Keeps disabled indexes within 0 to numberOfItems - 1, so out-of-range entries in the CSV
        /// are ignored.
        /// </summary>
        private bool isValid(int index)
        {
            return index >= 0 && index < numberOfItems;
        }
    }
}
