/*
 * Records one past month's open-to-high and open-to-low percentage reach and its extremes.
 */
namespace BusinessServer
{
    using System;

    public class PredictedTrueRangeMove
    {
        public DateTime StartDate { get; set; }
        public float OpenHigh { get; set; }
        public float OpenLow { get; set; }
        public float Low { get; internal set; }
        public float High { get; internal set; }
    }
}
