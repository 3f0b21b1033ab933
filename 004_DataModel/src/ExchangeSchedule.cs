/*
 * Holds one exchange's pull schedule, keeping times in UTC and exposing local-time strings for
 * display.
 */
using System;

namespace DataModel
{
    public class ExchangeSchedule
    {
        public int ExchangeID { get; set; }
        public string ExchangeName { get; set; }

        public TimeSpan? DataPullTimeUTCField { get; set; }
        /// <summary>
        /// Adds the UTC time of day to today's date and converts it, so 14:30 UTC shows as 16:30 on
        /// a machine two hours ahead; an unset time gives an empty string.
        /// </summary>
        public string DataPullTimeLocalTimezoneString { get { return DataPullTimeUTCField.HasValue ? DateTime.SpecifyKind(DateTime.Today.Add(DataPullTimeUTCField.Value), DateTimeKind.Utc).ToLocalTime().ToShortTimeString() : ""; } }
        public TimeSpan? DataPullTime2UTCField { get; set; }
        public string DataPullTime2LocalTimezoneString { get { return DataPullTime2UTCField.HasValue ? DateTime.SpecifyKind(DateTime.Today.Add(DataPullTime2UTCField.Value), DateTimeKind.Utc).ToLocalTime().ToShortTimeString() : ""; } }

        private DateTime? lastPullDateTimeUTCField;
        /// <summary>
        /// The setter relabels the value as UTC without shifting it, so a local time passed in
        /// keeps its clock numbers unchanged.
        /// </summary>
        public DateTime? LastPullDateTimeUTCField { get { return lastPullDateTimeUTCField; } set { lastPullDateTimeUTCField = value == null ? (DateTime?)null : DateTime.SpecifyKind(value.Value, DateTimeKind.Utc); } }

        public string LastPullDateTimeLocalTimezoneString { get { return lastPullDateTimeUTCField?.ToLocalTime().ToString() ?? ""; } }
    }
}
