/*
 * Holds one row of prediction data as plain properties with no logic: a month label, a move, its
 * confidence and a year count, then high and low levels, plus a no-data reason. Getters are
 * public, but setters are internal to the assembly.
 */
namespace MarketView
{
    internal sealed class PredictionRow
    {
        public string MonthYear { get; internal set; }
        public string Move { get; internal set; }
        public float Confidence { get; internal set; }
        public int Years { get; internal set; }

        /// <summary>
        /// Each level is a pair of strings, a label and its ...Value; unlike Confidence and Years,
        /// these carry no numeric type.
        /// </summary>
        public string MaximumHigh { get; internal set; }
        public string MaximumHighValue { get; internal set; }
        public string AverageHigh { get; internal set; }
        public string AverageHighValue { get; internal set; }
        public string MidPointHigh { get; internal set; }
        public string MidPointHighValue { get; internal set; }
        public string PredictedHightTest { get; internal set; }

        public string AverageLow { get; internal set; }
        public string AverageLowValue { get; internal set; }
        public string MaximumLow { get; internal set; }
        public string MaximumLowValue { get; internal set; }
        public string MidPointLow { get; internal set; }
        public string MidPointLowValue { get; internal set; }
        public string PredictedLowTest { get; internal set; }
        public string NoDataReason { get; internal set; }
    }
}
