namespace BusinessServer
{
    using System;
    using System.Collections.Generic;

    public class PredictedTrueRangeResult
    {
        /// <summary>
        /// Moves starts empty so rows can be added without a null check.
        /// </summary>
        public PredictedTrueRangeResult()
        {
            this.Moves = new List<PredictedTrueRangeMove>();
        }
        public DateTime StartDate { get; set; }

        public int Month { get; set; }
        public int Year { get; set; }

        /// <summary>
        /// Selectively calculated a prediction: Up or Down
        /// </summary>
        public PredictedTrueRangeResultType Move { get; set; }

        /// <summary>
        /// The last move of the predictive month.
        /// </summary>
        public PredictedTrueRangeResultType LastMove { get; set; }

        /// <summary>
        /// How many years were analyzed, for this result
        /// </summary>
        public int YearsAnalyzed { get; set; }

        /// <summary>
        /// A confidence value in the result, 0..100%
        /// </summary>
        public float Confidence { get; set; }

        /// <summary>
        /// These four are percentages of the open, not prices.
        /// </summary>
        public float AverageHigh { get; set; }
        public float AverageLow { get; set; }
        public float MaximumHigh { get; set; }
        public float MaximumLow { get; set; }
        /// <summary>
        /// Midpoint between the average and maximum, e.g. average 2 and maximum 6 gives 4.
        /// </summary>
        public float MiddleLow { get { return 0.5f * (this.AverageLow + this.MaximumLow); } }
        public float MiddleHigh { get { return 0.5f * (this.AverageHigh + this.MaximumHigh); } }

        /// <summary>
        /// Prices derived from the anchor bar's open and the matching percentages.
        /// </summary>
        public float AverageHighValue { get; set; }
        public float AverageLowValue { get; set; }
        public float MaximumHighValue { get; set; }
        public float MaximumLowValue { get; set; }
        public float MiddleLowValue { get { return 0.5f * (this.AverageLowValue + this.MaximumLowValue); } }
        public float MiddleHighValue { get { return 0.5f * (this.AverageHighValue + this.MaximumHighValue); } }

        public List<PredictedTrueRangeMove> Moves { get; set; }

    }
}
