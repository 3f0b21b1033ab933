/*
 * Holds the values of one risk and reward tool in a TheData struct that the public properties read
 * and write: a date, a day count, base, high and low values, position side, a ratio and two
 * colours. DoReadXml and DoWriteXml map each field to a named XML element after the base part.
 * DoCopy copies the whole struct, and the backup methods snapshot, restore or drop it for undo. A
 * missing element falls back to today's date, one day, a 1/1 ratio or the default colours.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
    [Serializable]
    public class RiskManagement : Entity
    {
        private struct TheData
        {
            public DateTime Date;
            public int? FirstPredictedBarOffset;
            public int Days;

            public float BaseValue;
            public float HighValue;
            public float LowValue;
            public bool IsShortPosition;
            public int Numerator;
            public int Denominator;
            public bool RatioLocked;
            public string RiskColor;
            public string RewardColor;
        }

        /// <summary>
        /// Public static and not readonly, so reassigning either changes the colour given to every
        /// tool read afterwards without its own colour element; both strings are ARGB hex colours.
        /// </summary>
        public static string DefaultRiskColor = "#FFFF0000";
        public static string DefaultRewardColor = "#FF00B700";

        private TheData? _backup;
        private TheData _current;

        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            // A Date element that is missing or not in yyyy-MM-dd form gives today's date at load
            // time instead of failing.
            _current.Date = GetDate(element, "Date", DateTime.Today);
            _current.Days = element.GetIntValue("Days", 1);
            // The null default leaves the offset unset when the element is absent, which matches
            // DoWriteXml omitting the element for a null offset, so a saved null reads back as
            // null.
            _current.FirstPredictedBarOffset = element.GetIntValue("FirstPredictedBarOffset", null);
            _current.BaseValue = element.GetFloatValue("BaseValue", 0);
            _current.HighValue = element.GetFloatValue("HighValue", 0);
            _current.LowValue = element.GetFloatValue("LowValue", 0);
            _current.IsShortPosition = element.GetBoolValue("IsShortPosition", false);
            // Read and written under the element name Nominator while the field is Numerator; both
            // sides must keep that spelling for saved files to load their ratio.
            _current.Numerator = element.GetIntValue("Nominator", 1);
            _current.Denominator = element.GetIntValue("Denominator", 1);
            _current.RatioLocked = element.GetBoolValue("RatioLocked", false);
            // A null from GetStringValue takes the default colour; any non-null string, even an
            // empty one, is kept as read.
            _current.RiskColor = element.GetStringValue("RiskColor") ?? DefaultRiskColor;
            _current.RewardColor = element.GetStringValue("RewardColor") ?? DefaultRewardColor;
        }

        /// <summary>
        /// Parses with the invariant culture and the exact yyyy-MM-dd layout, so the machine's
        /// locale does not change the result. A null string, a time part or any other layout fails
        /// TryParseExact and returns defaultDate.
        /// </summary>
        private DateTime GetDate(XElement element, string key, DateTime defaultDate)
        {
            if (DateTime.TryParseExact(element.GetStringValue(key), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                return date;
            }
            else
            {
                return defaultDate;
            }
        }

        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);

            // Only the date part is written, so a time of day is dropped and reads back as
            // midnight.
            writer.WriteElementString("Date", _current.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            writer.WriteElementInt("Days", _current.Days);
            if (_current.FirstPredictedBarOffset != null)
            {
                writer.WriteElementInt("FirstPredictedBarOffset", _current.FirstPredictedBarOffset.Value);
            }

            writer.WriteElementFloat("BaseValue", _current.BaseValue);
            writer.WriteElementFloat("HighValue", _current.HighValue);
            writer.WriteElementFloat("LowValue", _current.LowValue);
            writer.WriteElementBool("IsShortPosition", _current.IsShortPosition);
            writer.WriteElementInt("Nominator", _current.Numerator);
            writer.WriteElementInt("Denominator", _current.Denominator);
            writer.WriteElementBool("RatioLocked", _current.RatioLocked);
            writer.WriteElementString("RiskColor", _current.RiskColor);
            writer.WriteElementString("RewardColor", _current.RewardColor);
        }

        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);

            var other = source as RiskManagement;
            if (other != null)
            {
                _current = other._current;
            }
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            _backup = _current;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            _backup = null;
        }

        /// <summary>
        /// Needs a prior DoBackupInstanceData; with _backup null, .Value throws
        /// InvalidOperationException.
        /// </summary>
        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            _current = _backup.Value;
            _backup = null;
        }

        protected override void Validate()
        {
            base.Validate();
        }

        public DateTime Date { get { return _current.Date; } set { _current.Date = value; } }
        public int? FirstPredictedBarOffset { get { return _current.FirstPredictedBarOffset; } set { _current.FirstPredictedBarOffset = value; } }
        public int Days { get { return _current.Days; } set { _current.Days = value; } }
        public float BaseValue { get { return _current.BaseValue; } set { _current.BaseValue = value; } }
        public float LowValue { get { return _current.LowValue; } set { _current.LowValue = value; } }
        public float HighValue { get { return _current.HighValue; } set { _current.HighValue = value; } }
        public bool IsShortPosition { get { return _current.IsShortPosition; } set { _current.IsShortPosition = value; } }
        public int Numerator { get { return _current.Numerator; } set { _current.Numerator = value; } }
        public int Denominator { get { return _current.Denominator; } set { _current.Denominator = value; } }
        public bool RatioLocked { get { return _current.RatioLocked; } set { _current.RatioLocked = value; } }
        public string RiskColor { get { return _current.RiskColor; } set { _current.RiskColor = value; } }
        public string RewardColor { get { return _current.RewardColor; } set { _current.RewardColor = value; } }

        /// <summary>
        /// Set by the chart on a tool it creates (not saved): its date stamp, version and whether it
        /// extends past the last bar.
        /// </summary>
        public long DateTimeGuid { get; set; }

        /// <summary>
        /// Version and Extended, like DateTimeGuid, are outside TheData, so DoCopy, backup and
        /// restore leave them as they are.
        /// </summary>
        public int Version { get; set; }

        public bool Extended { get; set; }
    }
}
