using System;
using System.Windows;
using Infragistics.Controls.Charts;

namespace MarketView
{
    /// <summary>
    /// Small helpers that the chart converters call on their values.
    /// </summary>
    internal static class ConverterExtensions
    {
        internal static double Max(this double value, double other) => Math.Max(value, other);

        internal static bool IsNotNullOrEmpty(this string text) => !string.IsNullOrEmpty(text);

        internal static bool TryParse(this string text, out float value) => float.TryParse(text, out value);

        /// <summary>
        /// The value of the named property of the object (public or not); null when it has none.
        /// </summary>
        internal static object PropertyValue(this object source, string name) =>
            source?.GetType().GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.GetValue(source);

        /// <summary>
        /// The chart that shows the series; its DataContext is the chart's view model.
        /// </summary>
        internal static FrameworkElement GetReferenceSceen(this Series series) => series.SeriesViewer;
    }
}
