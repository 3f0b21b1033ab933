/*
 * Converters used by WPF bindings in the market grid and chart views: a bool-to-chart-gridline
 * mapping, a grid cell formatter, a wrapper around that formatter, and two multi-bindings that
 * produce option volatility text. The cell formatter starts from the editor passed as the binding
 * parameter. It walks up through the Infragistics cell presenter and data record to reach the row
 * item and the grid view model, then picks a format from the column's indicator item. FormatValue
 * and ComputeScaledValue are static numeric helpers, and only FormatValue is called here. Most
 * Convert methods catch every exception, log it and return null or an empty string, so a bad cell
 * shows blank instead of failing the binding.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using ModelView.Views.Helpers;
using Infragistics.Windows.DataPresenter;  
using DataModel;
using Infragistics.Windows.Editors;
using ModelView.Models;
using ModelView.ViewModels; 
using Shared; 
using Utility;
using Utility.Helpers;
using Utility.Logging;

namespace MarketView {
    /// <summary>
    /// Maps true to gridlines drawn behind the series and false to no gridlines; the value is
    /// unboxed as bool, and the conversion is one-way only.
    /// </summary>
    internal sealed class BoolToGridModeConverter: IValueConverter {
        public BoolToGridModeConverter() { }
        public static readonly BoolToGridModeConverter Instance = new BoolToGridModeConverter();
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return (bool)value ? Infragistics.Controls.Charts.GridMode.BehindSeries : Infragistics.Controls.Charts.GridMode.None;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
    /// <summary>
    /// Formats a grid cell from the indicator item of its column; the cell's TextEditorBase must be
    /// passed as the ConverterParameter, because every other object used here is reached from it.
    /// </summary>
    internal sealed class CellValueFormatConverter: IValueConverter {
        public CellValueFormatConverter() { } 
        public static readonly CellValueFormatConverter Default = new CellValueFormatConverter();
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            object result;
            try { 
                // Null, unset and NaN values show no text; the NaN test compares the string form,
                // so it applies to any value whose text is "NaN".
                if (value == null || value == DependencyProperty.UnsetValue || value.ToString() == "NaN") { 
                    result = null; 
                    return result; 
                } 
                // Each step of the chain editor, CellValuePresenter, DataRecord, CalculatedRow is
                // a type test, and any mismatch returns null.
                Infragistics.Windows.Editors.TextEditorBase textEditorBase = parameter as Infragistics.Windows.Editors.TextEditorBase;
                if (textEditorBase == null) { 
                    result = null; 
                    return result; 
                }
                Infragistics.Windows.DataPresenter.CellValuePresenter cellValuePresenter = textEditorBase.TemplatedParent as Infragistics.Windows.DataPresenter.CellValuePresenter;
                if (cellValuePresenter == null) { 
                    result = null; 
                    return result; 
                } 
                Infragistics.Windows.DataPresenter.DataRecord dataRecord = cellValuePresenter.DataContext as Infragistics.Windows.DataPresenter.DataRecord;
                if (dataRecord == null) { 
                    result = null; 
                    return result; 
                }
                // Rows flagged as indicator grid headers get an empty string rather than the null
                // returned for other misses, and they skip the CalculatedRow test.
                if (Info.GetIsIndicatorGridHeader(dataRecord)) { 
                    result = string.Empty; 
                    return result; 
                } 
                ModelView.Models.CalculatedRow calculatedRow = dataRecord.DataItem as ModelView.Models.CalculatedRow;
                if (calculatedRow == null) { 
                    result = null; 
                    return result; 
                } 
                // The presenter's DataContext is either the GridViewModel itself or an
                // ObjectDataProvider whose Data holds it.
                ModelView.ViewModels.GridViewModel gridViewModel = dataRecord.DataPresenter.DataContext as ModelView.ViewModels.GridViewModel;
                if (gridViewModel == null) { 
                    gridViewModel = (dataRecord.DataPresenter.DataContext as System.Windows.Data.ObjectDataProvider).Data as ModelView.ViewModels.GridViewModel; 
                } 
                // A faulted view model blanks every cell it owns.
                if (gridViewModel.Faulted == true) { 
                    result = null; 
                } else { 
                    // The indicator item is looked up by field name first; if none is found, the
                    // field's Label is tried, which may itself be the item.
                    ModelView.Models.ViewIndicatorItem viewIndicatorItem = IndicatorHelpers.GetIndicatorItem(cellValuePresenter.Field.Name); 
                    if (viewIndicatorItem == null) { 
                        viewIndicatorItem = cellValuePresenter.Field.Label as ModelView.Models.ViewIndicatorItem; 
                    } 
                    if (viewIndicatorItem == null) { 
                        result = null; 
                    } else {
                        DataModel.Market market = gridViewModel.MarketFromSymbol(calculatedRow.Symbol); 
                        string text = null; 
                        // The Effective format is market-specific and needs the Market for the
                        // row's symbol, so an unknown symbol yields null; every other format
                        // passes its string form to FormatValue as the numeric format string.
                        if (viewIndicatorItem.Format == Shared.DisplayFactor.Effective) { 
                            if (market == null) { 
                                result = null; 
                                return result; 
                            } 
                            text = MarketFormatter.ToString(market, viewIndicatorItem.Format, value); 
                        } else { 
                            text = FormatValue(viewIndicatorItem.Format.ToString(), value); 
                        } 
                        result = text; 
                    } 
                } 
            } catch (Exception exception) { 
                // A failure anywhere in the lookup chain or in formatting is logged, and the cell
                // shows nothing.
                ErrorLogger.Error(exception, "Problem converting FormatAtIndexConverter", Array.Empty<object>());
                result = null; 
            } 
            return result; 
        } 
        /// <summary>
        /// Edited values pass back unchanged; the formatted text is not parsed.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) { 
            return value; 
        } 
        /// <summary>
        /// Formats a primitive numeric value: strings, decimals and other non-primitive types give
        /// an empty string, and a null or empty format falls back to two decimals. Example: boxed
        /// int 3 with a null format becomes 3f, then "3.00" (the final ToString uses the current
        /// culture).
        /// </summary>
        public static string FormatValue(string format, object value) { 
            if (value == null || value.ToString() == "") { 
                return ""; 
            } 
            if (!value.GetType().IsPrimitive) { 
                return ""; 
            } 
            float number = 0f;
            string numberFormat;
            try { 
                // The value is converted through float, so doubles lose precision before
                // formatting; a bool converts to 1 or 0, while a char throws InvalidCastException
                // and shows "-".
                number = System.Convert.ToSingle(value, CultureInfo.InvariantCulture.NumberFormat);
                if (float.IsNaN(number)) { 
                    return ""; 
                } 
                numberFormat = string.IsNullOrEmpty(format) ? "F2" : format; 
            } catch (System.InvalidCastException) {
                return "-"; 
            }
            return number.ToString(numberFormat); 
        } 
        /// <summary>
        /// Accepts the same primitive values as FormatValue but returns a float rounded to the
        /// decimal count implied by the format; null, empty, non-primitive, NaN or unconvertible
        /// input gives NaN.
        /// </summary>
        public static float ComputeScaledValue(string format, object value) { 
            if (value == null || value.ToString() == "") { 
                return float.NaN; 
            } 
            if (!value.GetType().IsPrimitive) { 
                return float.NaN; 
            } 
            int decimals = 0;
            float number;
            try { 
                number = System.Convert.ToSingle(value, CultureInfo.InvariantCulture.NumberFormat);
                if (float.IsNaN(number)) { 
                    return float.NaN; 
                }
                if (!string.IsNullOrEmpty(format)) { 
                    // The decimal count is the number of characters after the placeholder; e.g. if
                    // it ends at index 3 of a 5-char format, placeholderEnd is 4 and the value rounds to 1
                    // place. Without the placeholder no rounding to decimals happens.
                    int placeholderEnd = format.IndexOf(FormatConstants.fractionPlaceHoldersPercent) + 1; 
                    if (placeholderEnd > 0) { 
                        decimals = format.Length - placeholderEnd; 
                    } 
                } 
            } catch (System.InvalidCastException) {
                return float.NaN; 
            } 
            // Math.Round works on the value widened to double, then narrows it back to float; for
            // example, 2.345f with one decimal gives 2.3.
            return (float)Math.Round(number, decimals); 
        } 
    } 
    /// <summary>
    /// Shows "-" for any boxed float above 100 without formatting it; every other value, doubles
    /// included, goes to the wrapped converter unchanged.
    /// </summary>
    internal sealed class SafeCellValueConverter: IValueConverter { 
        public SafeCellValueConverter() { } 
        public static readonly SafeCellValueConverter Default = new SafeCellValueConverter();
        /// <summary>
        /// This is a separate instance rather than CellValueFormatConverter.Default; that class has
        /// no fields, so both behave the same.
        /// </summary>
        public static readonly CellValueFormatConverter baseConverter = new CellValueFormatConverter();
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try { 
                object result; 
                if (value is float number) {
                    if (number > 100f) { 
                        result = "-"; 
                        return result; 
                    } 
                } 
                result = baseConverter.Convert(value, targetType, parameter, culture);
                return result;
            } catch (Exception exception) { 
                ErrorLogger.Error(exception, "Problem converting UpsideIvFormatAtIndexConverter", Array.Empty<object>());
                return null; 
            } 
        } 
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) { 
            return value; 
        } 
    } 
    /// <summary>
    /// Multi-binding that shows the chart's IV percentile: values[0] must be a DataContextSpy whose
    /// DataContext is a ChartViewModel2, and values[1] must be a LookForwardBar, which only gates
    /// the call and is not otherwise read.
    /// </summary>
    internal sealed class IvPercentileConverter: IMultiValueConverter { 
        public IvPercentileConverter() { } 
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try { 
                ModelView.Views.Helpers.DataContextSpy spy = values == null ? null : (values[0] as ModelView.Views.Helpers.DataContextSpy);
                ChartViewModel2 optionChartViewModel = spy?.DataContext as ChartViewModel2;
                // A missing symbol or a second value that is not a LookForwardBar gives null;
                // otherwise the text comes from the view model's own indicator formatting, and a
                // null OptionData passes null as the value.
                if (optionChartViewModel?.Symbol.Symbol == null || !(values?[1] is LookForwardBar)) { 
                    return null; 
                } 
                return optionChartViewModel.FormatIndicatorValue(optionChartViewModel.IvPercentileIndicatorItem as IndicatorItem, optionChartViewModel.OptionData?.IVPercentile); 
            } catch (Exception exception) { 
                // Failures are logged and return an empty string, which is distinct from the null
                // of the guard above.
                ErrorLogger.Error(exception, "Problem converting IvToIvPercentileWidthConverter", Array.Empty<object>());
                return string.Empty; 
            } 
        } 
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) { 
            throw new System.NotSupportedException(); 
        } 
    } 
    /// <summary>
    /// Same flow as IvPercentileConverter, but formats IVRank with the IV rank indicator item.
    /// </summary>
    internal sealed class IvRankConverter: IMultiValueConverter { 
        public IvRankConverter() { } 
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try { 
                ModelView.Views.Helpers.DataContextSpy spy = values == null ? null : (values[0] as ModelView.Views.Helpers.DataContextSpy);
                ChartViewModel2 optionChartViewModel = spy?.DataContext as ChartViewModel2;
                if (optionChartViewModel?.Symbol.Symbol == null || !(values?[1] is LookForwardBar)) { 
                    return null; 
                } 
                return optionChartViewModel.FormatIndicatorValue(optionChartViewModel.IvRankIndicatorItem as IndicatorItem, optionChartViewModel.OptionData?.IVRank); 
            } catch (Exception exception) { 
                ErrorLogger.Error(exception, "Problem converting IvToIvRankWidthConverter", Array.Empty<object>());
                return string.Empty; 
            } 
        } 
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) { 
            throw new System.NotSupportedException(); 
        } 
    }
}
