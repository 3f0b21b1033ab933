/*
 * Holds the shared configuration of an indicator-series builder as static readonly values: series
 * names, a value-path format, size and z-order numbers, keyed lookup tables and label pair arrays,
 * alongside two per-instance settings.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        private static readonly string ColumnSeriesName;

        private static readonly string EarningsSeriesName;

        private static readonly string ValuePathFormat;

        /// <summary>
        /// Set once per instance, like EnableLegendDragDrop; every other field is static and so
        /// shared by all builders.
        /// </summary>
        private readonly UserControl hostControl;

        private readonly bool EnableLegendDragDrop;

        private static readonly int BaseZIndex;

        private static readonly int MaxWidth;

        private static readonly int MinHeight;

        private static readonly int MaxHeight;

        private static readonly int PaddingSize;

        private static readonly int MarginSize;

        private static readonly int BorderSize;

        private static readonly int IconSize;

        private static readonly int SeriesZIndex;

        /// <summary>
        /// With the default string comparer these keys are case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, EntryDescriptor> entriesByKey;

        private static readonly Dictionary<string, DashboardSeriesHandler> dashboardHandlers;

        /// <summary>
        /// Being a set, it holds each abbreviation once however often it is added.
        /// </summary>
        private static readonly HashSet<string> bandAbbreviations;

        private static readonly string[] excludedIndicatorItems;

        internal static readonly string BuildStamp;

        public static readonly (string Field, string Label)[] BaseLabels;

        public static readonly (string keySubstring, string nextField)[] ExtendedLabels;

        public static readonly (string keySubstring, string Field)[] MenuPairs;

        public static readonly (string Field, string Label)[] SwingLabels;

        public static readonly (string Field, string Label)[] MessagePairs;
    }
}
