/*
 * Converters and a point holder for the reversal trend dashboard: a threshold test on computed
 * values, a trend-direction shape chooser and a confidence-level brush picker. ArrowShapeConverter
 * reads an IndicatorPointInfo and pulls the trend rows stored on its indicator as custom data.
 * When the chart's dashboard follows the crosshair, it uses the value at the crosshair bar;
 * otherwise it uses the latest value. Shapes and brushes are fetched by resource name through
 * ResourceLookup.
 */
using System;
using System.Globalization; 
using System.Linq; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Data; 
using System.Windows.Media.Animation; 
using System.Windows.Shapes;
using DataModel;
using ModelView.Features.ChartSimple;
using ModelView.Helpers;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility; 
using Utility.Helpers; 
namespace MarketView {
    /// <summary>
    /// Reads the ComputedValue entry named by the ConverterParameter and returns a boxed bool that
    /// is true when its float is at most 1, e.g. 0.8 gives true and 1.2 gives false; a missing key,
    /// a missing entry or a non-float value gives null.
    /// </summary>
    internal sealed class ComputedValueThresholdConverter2: IValueConverter {
        public ComputedValueThresholdConverter2() { } 
        public static readonly ComputedValueThresholdConverter2 Default = new ComputedValueThresholdConverter2();
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) { 
            string text = parameter as string;
            ModelView.Models.ComputedValue computedValue = value as ModelView.Models.ComputedValue;
            if (computedValue == null || string.IsNullOrEmpty(text)) { 
                return null; 
            } 
            ModelView.Models.ComputedValueHolder computedValueHolder = computedValue[text];
            if (computedValueHolder == null) { 
                return null; 
            } 
            // The as float? test matches only a boxed float, so a double stored in the holder
            // yields null instead of a comparison.
            var floatValue = computedValueHolder.Value as float?;
            if (!floatValue.HasValue) { 
                return null; 
            } 
            return floatValue <= 1f; 
        } 
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) { 
            throw new System.NotSupportedException(); 
        } 
    } 
    internal sealed class ArrowShapeConverter: IValueConverter { 
        public ArrowShapeConverter() { } 
        public static readonly ArrowShapeConverter Instance = new ArrowShapeConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            IndicatorPointInfo pointInfo = value as IndicatorPointInfo;
            ModelView.Models.ViewIndicator viewIndicator = pointInfo?.Indicator;
            // A null pointInfo makes both viewIndicator and trendRows null, so the guard below
            // returns before pointInfo.Index is read.
            float[][] trendRows = (float[][]) viewIndicator?.GetCustomData("x-trend-temp-results");
            // Row 2 + Index must exist, so Index 0 needs at least three rows; the first two rows
            // are never read here.
            if (trendRows == null || trendRows.Length <= pointInfo.Index + 2) { 
                return null; 
            } 
            float[] trendValues = trendRows[2 + pointInfo.Index];
            if (trendValues.IsNone()) { 
                return null; 
            } 
            // Without crosshair tracking, the last element of the row is the value shown.
            float trendValue = trendValues.Last();
            ChartViewModel2 chartViewModel = viewIndicator.ViewModel as ChartViewModel2;
            if (chartViewModel != null && 
                chartViewModel.DashboardFollowsCrosshair && 
                chartViewModel.CrosshairDate.HasValue && 
                chartViewModel.CrosshairMode.In(
                    new[] {
                            ModelView.Features.ChartSimple.CrosshairMode.ShowAll,
                            ModelView.Features.ChartSimple.CrosshairMode.VerticalOnly }
             )
            ) {
                DateTime crosshairDate = chartViewModel.CrosshairDate.Value;

                // A crosshair past the data end is clamped so that it can still match the last
                // bar's start time.
                if (crosshairDate > chartViewModel.DataEnd)
                    crosshairDate = chartViewModel.DataEnd;

                // Bars are matched by exact StartTime, and the bar's position is used as the index
                // into trendValues, so the two sequences are taken to line up; no match or an
                // index past the array keeps the last value.
                int barIndex = chartViewModel.AllBars.IndexOf((Shared.IBar i) => 
                    i.StartTime == crosshairDate
                );   
                
                if (barIndex >= 0 && barIndex < trendValues.Length) { 
                    trendValue = trendValues[barIndex]; 
                } 
            } 
            // With ShowArrows set, the UpIndicator and DownIndicator shapes are used, otherwise
            // UpArrowIndicator and DownArrowIndicator; zero and NaN (for which every comparison is
            // false) both pick FlatIndicator.
            return ResourceLookup.FindResource<Shape>(viewIndicator.ShowArrows ? (
                (trendValue > 0f) ? "UpIndicator" : (
                    (trendValue < 0f) ? "DownIndicator" : "FlatIndicator"
                )
            ) : (
                (trendValue > 0f) ? "UpArrowIndicator" : (
                    (trendValue < 0f) ? "DownArrowIndicator" : "FlatIndicator"
                )
            )); 
        } 
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { 
            throw new System.NotSupportedException(); 
        }
    } 
    /// <summary>
    /// Binding source for ArrowShapeConverter that carries the indicator and the row offset into
    /// its trend data; SymbolId is not read by these converters.
    /// </summary>
    internal sealed class IndicatorPointInfo { 
        private ModelView.Models.ViewIndicator viewIndicator;
        private int index;
        private long symbolId;
        public IndicatorPointInfo() { } 
        public ModelView.Models.ViewIndicator Indicator { 
            get {
                return viewIndicator; 
            } 
            set {
                viewIndicator = value; 
            } 
        } 
        public int Index { 
            get {
                return index; 
            } 
            set {
                index = value; 
            } 
        } 
        public long SymbolId { 
            get {
                return symbolId; 
            } 
            set {
                symbolId = value; 
            } 
        } 
    } 
    /// <summary>
    /// Parses values[0] as a ConfidenceLevel name and maps it to a theme brush; the other array
    /// entries are ignored.
    /// </summary>
    internal sealed class ConfidenceLevelBrushConverter: IMultiValueConverter { 
        public ConfidenceLevelBrushConverter() { } 
        public static readonly ConfidenceLevelBrushConverter Default = new ConfidenceLevelBrushConverter();
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            ModelView.Models.ConfidenceLevel? confidenceLevel = (values[0] as string).TryParseEnum<ModelView.Models.ConfidenceLevel>(); 
            if (confidenceLevel.HasValue) { 
                var confidenceLevelNullable = confidenceLevel;
                switch (confidenceLevelNullable.Value) { 
                    case ModelView.Models.ConfidenceLevel.Low: 
                        return ResourceLookup.GetGridBrush(); 
                    case ModelView.Models.ConfidenceLevel.Neutral: 
                        return ResourceLookup.GetBackdropBrush(); 
                    // High and Excellent share the overlay brush.
                    case ModelView.Models.ConfidenceLevel.High: 
                        return ResourceLookup.GetOverlayBrush(); 
                    case ModelView.Models.ConfidenceLevel.Excellent: 
                        return ResourceLookup.GetOverlayBrush(); 
                    case ModelView.Models.ConfidenceLevel.Unknown: 
                        return ResourceLookup.GetBorderBrush();
                } 
            } 
            // An unparsable string or a level not handled above leaves the target property
            // unchanged through Binding.DoNothing.
            return System.Windows.Data.Binding.DoNothing; 
        } 
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) { 
            throw new System.NotSupportedException(); 
        } 
    } 
} 
