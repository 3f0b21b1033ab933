using System;
using System.Collections.Generic;

namespace ModelView.Controls
{
    /// <summary>
    /// What the risk management properties editor edits: the position's base value and start date,
    /// the limits and value mask taken from the chart's bars, and the risk/reward lock.
    /// </summary>
    public class RiskSettings
    {
        public DataModel.Market Market { get; set; }
        public float BaseValue { get; set; }
        public DateTime StartDate { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public string ValueMask { get; set; }
        public int DecimalPoints { get; set; }
        public DateTime MinDate { get; set; }
        public DateTime HistoryMaxDate { get; set; }
        public List<DateTime> AvailableDates { get; set; } = new List<DateTime>();
        public bool IsRiskRewardLocked { get; set; }

        /// <summary>
        /// Brings the edited base value and start date back inside the current limits.
        /// </summary>
        public void ResetAdHocModel()
        {
            BaseValue = Math.Min(Math.Max(BaseValue, MinValue), MaxValue);
            if (StartDate < MinDate)
                StartDate = MinDate;
            else if (StartDate > HistoryMaxDate)
                StartDate = HistoryMaxDate;
        }
    }
}
