/*
 * Pairs the current-month and previous-month predictions; either may be null.
 */
namespace BusinessServer
{
    public class PredictedTrueRangeTwoMonthsResult
    {
        public PredictedTrueRangeResult CurrentMonth { get; set; }
        public PredictedTrueRangeResult PreviousMonth { get; set; }
    }
}
