/*
 * Converters that WPF bindings use to turn chart objects and the app's view models into labels,
 * widths, templates, formatted prices, timestamps, tooltips and visibility. Each converter is
 * one-way, and every ConvertBack throws NotSupportedException. Most expose a shared Default
 * instance, and several choose their output from the converter parameter. Three of them take a tag
 * such as "open", "high" or "low" and return Binding.DoNothing when the inputs or the tag don't
 * match, so the target keeps its current value. The stacked-series converters share a base class
 * that reaches a fragment's parent series through reflection, then go from that series to its
 * viewer's DataContext to find the market used for price formatting.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Reflection;
using System.Linq;
using Infragistics.Controls.Charts;

using DataModel;
using ModelView.Models;
using Shared;
using ModelView.Helpers;
using ModelView.Views.Helpers;

namespace MarketView
{
    #region class ViewIndicatorLabelConverter ________________________________
    /// <summary>
    /// Picks a label style string: any ViewIndicator gives "None", and every other value, null
    /// included, gives "Arrow".
    /// </summary>
    sealed class ViewIndicatorLabelConverter : IValueConverter {

        public static ViewIndicatorLabelConverter Default { get; }
            = new ViewIndicatorLabelConverter();

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is ViewIndicator)
            {
                return "None";
            }
            return "Arrow";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion class ViewIndicatorLabelConverter

    #region class OptionDataTimestampConverter _______________________________
    /// <summary>
    /// Builds a caption for a look-forward bar only under all of these conditions: the first value
    /// is a DataContextSpy whose DataContext is a ChartViewModel2 with a symbol, the second value
    /// is a LookForwardBar, and at least one of the IV percentile or IV rank indicator items is
    /// present; otherwise it returns null.
    /// </summary>
    sealed class OptionDataTimestampConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                object dataContext = values?[0];
                if (!(dataContext is DataContextSpy)) return null;
                var main = ((DataContextSpy) dataContext).DataContext as ChartViewModel2;

                var bar = (values?[1]) as LookForwardBar;
                if(main?.Symbol.Symbol == null || bar == null ) return null;
                if(main.IvPercentileIndicatorItem == null
                    && main.IvRankIndicatorItem == null) return null;

                // When OptionData is null the expiry part is null, and String.Concat treats it as
                // empty, so the caption ends after "OHLC for bar of ".
                return String.Concat("OHLC for bar of ", main.OptionData?.ExpDate);

            } catch (Exception ex) { 
                LogHelper.Error(ex, "Label binding");
                return string.Empty;
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion class OptionDataTimestampConverter

    #region class OffsetDifferenceConverter __________________________________
    /// <summary>
    /// Computes the room left after a width and a padding are taken from a total.
    /// </summary>
    sealed class OffsetDifferenceConverter : IMultiValueConverter {

        public static OffsetDifferenceConverter Default { get; }
            = new OffsetDifferenceConverter();

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // All four conditions must hold; a null array, a different count or a value not boxed
            // as double gives 0.0.
            if(values != null)
            if(values.Length == 2)
            if(values[0] is double)
            if(values[1] is double)
            {
                double width = (double)values[0];
                double padding;
                // The padding comes from the converter parameter, read with the invariant
                // culture; if it is missing or does not parse, it is 0.
                if (!double.TryParse(parameter?.ToString(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out padding))
                    padding = 0;
                // Example: width 40, total 200 and parameter "10" give 200 - 10 - 40 = 150; a
                // total of 30 would give -20, which then goes through Max(0).
                double actualWidth = (double)values[1] - padding - width;
                return actualWidth.Max(0);
            }
            return 0.0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion class OffsetDifferenceConverter

    /// <summary>
    /// Supplies legend content for a chart item.
    /// </summary>
    sealed class ColumnFragmentSeriesConverter : IValueConverter {

        public static ColumnFragmentSeriesConverter Default { get; }
            = new ColumnFragmentSeriesConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ColumnFragment is tested first, so a fragment gets the legend data template from
            // ResourceLookup rather than being handled as a Series.
            if (value is ColumnFragment)
                return ResourceLookup.GetLegendDataTemplate();

            var series = value as Series;
            if (series != null)
                return series.DataContext;

            // Any other value, null included, gives null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Base for converters that need the stacked column series that owns a ColumnFragment.
    /// </summary>
    class StackedSeriesLocatorBase {
        /// <summary>
        /// Looked up once, in the static constructor, with both public and non-public instance
        /// flags, so every instance reuses the same PropertyInfo.
        /// </summary>
        static PropertyInfo _parentSeriesPropertyInfo;

        static StackedSeriesLocatorBase()
        {
            _parentSeriesPropertyInfo = typeof(ColumnFragment).GetProperty(
                "ParentSeries",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Reads ParentSeries through reflection and casts the result; a parent of another type
        /// makes the cast throw InvalidCastException, and a null parent comes back as null.
        /// </summary>
        protected StackedColumnSeries GetParentStackedSeries(
            ColumnFragment fragment)
        {
            return (StackedColumnSeries)_parentSeriesPropertyInfo
                .GetValue(fragment);
        }
    }
    /// <summary>
    /// Maps a fragment and a tag to text taken from the fragment's parent stacked series.
    /// </summary>
    sealed class StackedSeriesLabelConverter : StackedSeriesLocatorBase, IValueConverter {

        public static StackedSeriesLabelConverter Default { get; }
            = new StackedSeriesLabelConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tag = parameter as string;
            var fragment = value as ColumnFragment;
            // Needs both a ColumnFragment value and a string parameter; otherwise, and for any tag
            // other than "open", "high" or "low", Binding.DoNothing leaves the target unchanged.
            if (fragment != null && tag != null) { 
                var series = GetParentStackedSeries(fragment);
                // "open" uses the series Title; "high" and "low" read the names "async" and
                // "Async" from the series ToolTip through PropertyValue, and these names differ
                // only in case.
                if (tag == "open")
                    return series.Title;
                if (tag == "high")
                    return series.ToolTip
                        .PropertyValue("async").ToString();
                if (tag == "low")
                    return series.ToolTip
                        .PropertyValue("Async").ToString();
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Formats a price range for a stacked column fragment using the market of the chart's
    /// indicator.
    /// </summary>
    class IndicatorRangeConverter : StackedSeriesLocatorBase, IMultiValueConverter {
        public static IndicatorRangeConverter Default { get; } 
            = new IndicatorRangeConverter();

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tag = parameter as string;

            // Requires a tag, at least two values, a PriceBar first, a ColumnFragment second, and
            // a ViewIndicator as the DataContext of the viewer that holds the fragment's parent
            // series.
            if (tag != null)
            if (values.Length > 1)
            if (values[0] is PriceBar bar)
            if (values[1] is ColumnFragment fragment)
            if (GetParentStackedSeries(fragment).SeriesViewer.DataContext is ViewIndicator viewIndicator)
            {
                // The market is looked up from the indicator's view-model symbol and supplies the
                // number format.
                Market market = viewIndicator.ViewModel.MarketFromSymbol(viewIndicator.ViewModel.Symbol);
                if (tag == "open")
                    return market.Format(bar.AMin.NumericValue);
                // "high" formats the sum of AMin and AMax, so AMin 10 and AMax 2.5 give the
                // formatted 12.5, while "open" formats 10 alone.
                if (tag == "high") 
                    return market.Format(bar.AMin.NumericValue
                                          + bar.AMax.NumericValue);
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Formats either a timestamp or the numeric value of a ComputedValueHolder, chosen by tag, in
    /// the context of a chart series.
    /// </summary>
    class ComputedValueSeriesConverter : IMultiValueConverter {

        public static readonly ComputedValueSeriesConverter Default
            = new ComputedValueSeriesConverter();

        public object Convert(object[] values, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2)
            if (values[0] is ComputedValueHolder)
            if (values[1] is Series)
            {
                var tag = parameter as string;
                if (tag != null)
                {
                    // "open" reads the "TimeStamp" entry through the holder's indexer and formats
                    // it only when it is a DateTime; "high" formats the holder's TimeStamp
                    // property directly.
                    if (tag == "open")
                    {
                        var timeStamp = ((ComputedValueHolder)values[0])["TimeStamp"];
                        if (timeStamp is DateTime)
                            return FormatTimeStamp((Series)values[1], (DateTime)timeStamp);
                        return Binding.DoNothing;
                    }

                    if (tag == "high")
                        return FormatTimeStamp(
                                (Series)values[1],
                                ((ComputedValueHolder)values[0]).TimeStamp);

                    // "low" needs the series viewer's DataContext to be a ViewIndicatorItem, whose
                    // view indicator's market formats the holder's NumericValue; otherwise
                    // Binding.DoNothing is returned.
                    if (tag == "low")
                    {
                        var viewIndicatorItem = ((Series)values[1])
                            .SeriesViewer.DataContext as ViewIndicatorItem;
                        if (viewIndicatorItem != null)
                        {
                            var viewIndicator = viewIndicatorItem.GetViewIndicator();
                            return viewIndicator
                                .ViewModel.MarketFromSymbol(
                                    viewIndicator.ViewModel.Symbol).Format(((ComputedValueHolder)
                                         values[0]).NumericValue);
                        }
                    }
                }
            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// Uses the DateFormat of the ChartViewModel2 reached through GetReferenceSceen; without
        /// one, DateTime.ToString() falls back to the current culture's default format.
        /// </summary>
        private string FormatTimeStamp(Series series, DateTime dateTime)
        {
            ChartViewModel2 chart = series.GetReferenceSceen().DataContext as ChartViewModel2;
            if (chart != null)
            {
                var dateFormat = chart.DateFormat;
                // The left Shift key is read only when the binding converts, so "(Ticks)" is
                // appended to any format except "Date" if the key is held at that moment.
                if (!dateFormat.Equals("Date") && Keyboard.IsKeyDown(Key.LeftShift))
                    dateFormat = dateFormat + "(Ticks)";
                return dateTime.ToString(dateFormat);
            }
            return dateTime.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Returns the Tooltip of the entry keyed by the string parameter; it gives null when the value
    /// isn't a ComputedValue, the parameter is null or empty, or the entry is null.
    /// </summary>
    sealed class ComputedValueTooltipConverter : IValueConverter {

        public static readonly ComputedValueTooltipConverter Default
            = new ComputedValueTooltipConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var itemHolder = value as ComputedValue;
            if (itemHolder != null)
            {
                var tag = parameter as string;
                if (tag != null) 
                    if(tag.IsNotNullOrEmpty())
                        return itemHolder[tag]?.Tooltip;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows an element only for the item whose float value equals a selected value that arrives as
    /// a string.
    /// </summary>
    sealed class FloatEqualityConverter : IMultiValueConverter {
        public static FloatEqualityConverter Default { get; } 
            = new FloatEqualityConverter();

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            float selected_timeStamp;
            // values[0] must be a string that TryParse turns into a float and values[1] a
            // ComputedValueHolder; anything else collapses.
            if (values[0] is string selected
            &&  selected.TryParse(out selected_timeStamp) 
            &&  values[1] is ComputedValueHolder item) {
                // The comparison is exact and needs Value boxed as float: a string that parses to
                // 1.5 matches a boxed 1.5f, but against a boxed double 1.5 the type test fails and
                // the result is Collapsed.
                return (item.Value is float
                        && selected_timeStamp == (float)item.Value)
                ? Visibility.Visible
                : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns a boxed bool that is true only for a LookForwardBar and false for null or any other
    /// value.
    /// </summary>
    sealed class LookForwardBarTypeConverter : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is LookForwardBar;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
