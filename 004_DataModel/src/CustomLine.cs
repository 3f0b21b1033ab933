using Shared;
using System;
using System.Linq;
using System.Xml;
using Utility.Helpers;

namespace DataModel
{
    /// <summary>
    /// Implements a line which is drawn on a chart of prices.
    /// </summary>
    [Serializable]
    public class CustomLine : Entity, ICustomLine
    {
        /// <summary>
        /// Used to detect if two lines are duplicates
        /// </summary>
        public static readonly double MARGIN = 2.0;

        #region Constructor

        //===========================
        /// <summary>
        /// Default constructor.
        /// </summary>
        //---------------------------
        public CustomLine() { }

        #endregion Constructor

        #region Xml I/O

        //===========================
        /// <summary>
        /// Populates the self of the entity from the XML element.
        /// </summary>
        /// <param name="element">The XML element used to populate.</param>
        //---------------------------
        protected override void DoReadXml(System.Xml.Linq.XElement element)
        {
            // The base class reads its own elements first; the line-specific fields below then
            // overwrite only the current struct.
            base.DoReadXml(element);

            // Read each of the following
            current.ChartId = XmlHelper.GetLongValue(element, "ChartId", 0);
            current.DataPointDistanceX1 = XmlHelper.GetDoubleValue(element, "DataPointDistanceX1", 0.0);
            // A missing element yields key 0, which is passed to ConvertKeyToDate like any other
            // key.
            current.DataPointX1 = ConvertKeyToDate(XmlHelper.GetIntValue(element, "DataPointX1", 0));
            current.DataPointDistanceX2 = XmlHelper.GetDoubleValue(element, "DataPointDistanceX2", 0.0);
            current.DataPointX2 = ConvertKeyToDate(XmlHelper.GetIntValue(element, "DataPointX2", 0));
            current.Duration = XmlHelper.GetEnumValue<BarDuration>(element, "Duration");
            current.IsSelected = XmlHelper.GetBoolValue(element, "IsSelected", false);
            current.LinkType = XmlHelper.GetEnumValue<CustomLineLinkType>(element, "LinkType");
            current.Name = XmlHelper.GetStringValue(element, "Name");
            current.NumberOfTradingPeriods = XmlHelper.GetIntValue(element, "NumberOfTradingPeriods", 0);
            current.ShowProfitCalc = XmlHelper.GetBoolValue(element, "ShowProfitCalc", false);
            // A missing element leaves ProfitCalcUnits null, matching the writer, which omits it
            // when it has no value.
            current.ProfitCalcUnits = XmlHelper.GetDecimalValue(element, "ProfitCalcUnits", null);
            current.ProfitCalcUnitsSelection = XmlHelper.GetStringValue(element, "ProfitCalcUnitsSelection");
            current.IsProfitCalcUnitsLastEdit = XmlHelper.GetBoolValue(element, "IsProfitCalcUnitsLastEdit", false);
            current.Style = XmlHelper.GetStringValue(element, "Style");
            current.Y1 = XmlHelper.GetDoubleValue(element, "Y1", 0.0);
            current.Y2 = XmlHelper.GetDoubleValue(element, "Y2", 0.0);
            current.Region = XmlHelper.GetIntValue(element, "Region", 1);

            // Files that predate the Kind element carry only IsVerticalLine, so it is read first
            // as the fallback source.
            bool isVerticalLine = XmlHelper.GetBoolValue(element, "IsVerticalLine", false);
            string kindStr = XmlHelper.GetStringValue(element, "Kind");
            // When Kind is absent, IsVerticalLine decides between Vertical and Free; when present,
            // Kind wins and IsVerticalLine is ignored.
            if (kindStr == null)
                current.Kind = isVerticalLine ? CustomLineKind.Vertical : CustomLineKind.Free;
            else
                current.Kind = EnumUtils.ParseEnum<CustomLineKind>(kindStr);

            // The profit calc box position is clamped to at least MARGIN, so a missing or negative
            // value of 0 or -5 is read back as 2.0.
            current.profitCalcLeft = Math.Max (MARGIN, XmlHelper.GetDoubleValue (element, "ProfitCalcLeft", 0));
            current.profitCalcTop = Math.Max (MARGIN, XmlHelper.GetDoubleValue (element, "ProfitCalcTop", 0));
            current.ShowTargetShooter = XmlHelper.GetBoolValue(element, "ShowTargetShooter", false);
            current.UseDefaultColor = XmlHelper.GetBoolValue(element, "UseDefaultColor", false);
            current.UseDefaultThickness = XmlHelper.GetBoolValue(element, "UseDefaultThickness", false);
            // NaN marks an unset angle; the writer skips the element for NaN, so a missing element
            // restores NaN.
            current.InitialAngle = XmlHelper.GetDoubleValue(element, "InitialAngle", double.NaN);
            // A missing element reads as key 0, whereas the writer omits this element only when
            // the date is DateTime.MinValue.
            current.OriginalStartDate = ConvertKeyToDate(XmlHelper.GetIntValue(element, "OriginalStartDate", 0));
            current.OriginalStartXDelta = XmlHelper.GetDoubleValue(element, "OriginalStartXDelta", double.NaN);
        }

        //===========================
        // WriteXml
        //---------------------------
        protected override void DoWriteXml (XmlWriter writer)
        {
            // Base elements are written before the line's own, in the same order DoReadXml reads
            // them.
            base.DoWriteXml (writer);

            XmlHelper.WriteElementLong (writer, "ChartId", current.ChartId);
            XmlHelper.WriteElementDouble (writer, "DataPointDistanceX1", current.DataPointDistanceX1);
            // Value throws if DataPointX1 is null; InitializeData and the property setter always
            // store a value, so only an uninitialized struct can reach here null.
            XmlHelper.WriteElementInt (writer, "DataPointX1", ConvertDateToKey(current.DataPointX1.Value));
            XmlHelper.WriteElementDouble (writer, "DataPointDistanceX2", current.DataPointDistanceX2);
            XmlHelper.WriteElementInt (writer, "DataPointX2", ConvertDateToKey(current.DataPointX2.Value));
            // Enums are written by name, so renaming an enum member breaks reading of existing
            // files.
            writer.WriteElementString ("Duration", current.Duration.ToString ());
            XmlHelper.WriteElementBool (writer, "IsSelected", current.IsSelected);
            writer.WriteElementString ("LinkType", current.LinkType.ToString());
            writer.WriteElementString ("Name", current.Name);
            XmlHelper.WriteElementInt (writer, "NumberOfTradingPeriods", current.NumberOfTradingPeriods);
            XmlHelper.WriteElementBool (writer, "ShowProfitCalc", current.ShowProfitCalc);

            // Written only when set, so a null count stays null after a round trip.
            if (current.ProfitCalcUnits.HasValue)
            {
                XmlHelper.WriteElementDecimal(writer, "ProfitCalcUnits", current.ProfitCalcUnits.Value);
            }

            // Omitted when empty or null; reading then leaves whatever GetStringValue returns for
            // a missing element.
            if (StringHelper.HasValue(current.ProfitCalcUnitsSelection))
            {
                writer.WriteElementString("ProfitCalcUnitsSelection", current.ProfitCalcUnitsSelection);
            }

            XmlHelper.WriteElementBool (writer, "IsProfitCalcUnitsLastEdit", current.IsProfitCalcUnitsLastEdit);
            // Style is written as CDATA so its text is kept verbatim whatever characters it
            // contains.
            XmlHelper.WriteCDataElement (writer, "Style", current.Style);
            XmlHelper.WriteElementDouble (writer, "Y1", current.Y1);
            XmlHelper.WriteElementDouble (writer, "Y2", current.Y2);
            XmlHelper.WriteElementInt (writer, "Region", current.Region);

            // For now, I'm writing both, to ensure backward compatibility
            XmlHelper.WriteElementBool (writer, "IsVerticalLine", current.Kind == CustomLineKind.Vertical);
            writer.WriteElementString ("Kind", current.Kind.ToString ());

            // Written unclamped; the clamp to MARGIN happens only on read.
            XmlHelper.WriteElementDouble (writer, "ProfitCalcLeft", current.profitCalcLeft);
            XmlHelper.WriteElementDouble (writer, "ProfitCalcTop", current.profitCalcTop);
            XmlHelper.WriteElementBool(writer, "ShowTargetShooter", current.ShowTargetShooter);
            XmlHelper.WriteElementBool(writer, "UseDefaultColor", current.UseDefaultColor);
            XmlHelper.WriteElementBool(writer, "UseDefaultThickness", current.UseDefaultThickness);
            if (!double.IsNaN (current.InitialAngle))
                XmlHelper.WriteElementDouble(writer, "InitialAngle", current.InitialAngle);
            if (!double.IsNaN (current.OriginalStartXDelta))
                XmlHelper.WriteElementDouble (writer, "OriginalStartXDelta", current.OriginalStartXDelta);
            // DateTime.MinValue means unset, so the element is left out and the key conversion is
            // skipped.
            if (current.OriginalStartDate != DateTime.MinValue)
                XmlHelper.WriteElementInt (writer, "OriginalStartDate", ConvertDateToKey(current.OriginalStartDate));
        }

        #endregion Xml I/O

        #region Public Methods

        //===========================
        /// <summary>
        /// Copies all properties from another line, except the id.
        /// </summary>
        /// <param name="source">The line to copy from</param>
        //---------------------------
        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);

            // A source of another Entity type copies only the base data and leaves this line's
            // fields untouched.
            CustomLine line = source as CustomLine;
            if (line != null)
            {
                // MyData is a struct, so this copies every field; strings are shared but
                // immutable.
                current = line.current;
            }
        }

        /// <summary>
        /// Initializes the object to default values.
        /// </summary>
        //---------------------------
        protected override void InitializeData()
        {
            base.InitializeData();

            current.ChartId = 0;
            current.DataPointDistanceX1 = 0.0;
            // Stored as a non-null MinValue rather than null, so DoWriteXml can call Value without
            // throwing.
            current.DataPointX1 = DateTime.MinValue;
            current.DataPointDistanceX2 = 0.0;
            current.DataPointX2 = DateTime.MinValue;
            current.Duration = BarDuration.Day;
            current.IsSelected = false;
            current.LinkType = CustomLineLinkType.None;
            current.Name = String.Empty;
            current.NumberOfTradingPeriods = 0;
            current.ShowProfitCalc = false;
            current.ProfitCalcUnits = null;
            current.ProfitCalcUnitsSelection = null;
            current.Style = String.Empty;
            current.Y1 = 0.0;
            current.Y2 = 0.0;
            current.Kind = CustomLineKind.Free;
            // Starts at 0 here, but a line read from XML always has at least MARGIN.
            current.profitCalcLeft = 0.0;
            current.profitCalcTop = 0.0;
            current.UseDefaultColor = true;
            current.UseDefaultThickness = true;
            // NaN means no angle; DoWriteXml relies on it to skip the element.
            current.InitialAngle = double.NaN;
            current.OriginalStartDate = DateTime.MinValue;
            current.OriginalStartXDelta = double.NaN;
        }
        /// <summary>
        /// Back up the instance settings
        /// </summary>
        //---------------------------
        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            // Struct copy, so later edits through current do not alter the backup.
            backup = current;
        }

        /// <summary>
        /// Clear the in memory data of the instance settings backup.
        /// </summary>
        //---------------------------
        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            backup = null;
        }

        /// <summary>
        /// Restore the settings from the backup.
        /// </summary>
        //---------------------------
        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            // Throws if no backup was taken or it was already cleared, since the cast unwraps a
            // null MyData?.
            current = (MyData)backup;
            // The backup is consumed, so a second restore without a new backup throws.
            backup = null;
        }

        //===================================
        /// <summary>
        /// Verifies the validity of the entity.
        /// </summary>
        //-----------------------------------
        protected override void Validate()
        {
            base.Validate();
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// The identified of the chart that this line was drawn on.
        /// </summary>
        //-------------------------------
        public long ChartId
        {
            get { return current.ChartId; }
            set
            {
                SetWithNotification(ref current.ChartId, value, "ChartId");
            }
        }

        /// <summary>
        /// The distance, in pixels, that the line's left X is from the closest data point.
        /// </summary>
        //-------------------------------
        public double DataPointDistanceX1
        {
            get { return current.DataPointDistanceX1; }
            set
            {
                SetWithNotification(ref current.DataPointDistanceX1, value, "DataPointDistanceX1");
            }
        }

        /// <summary>
        /// Date of the data point the line's left X is anchored to.
        /// </summary>
        //-------------------------------
        public DateTime DataPointX1
        {
            // A null date reads as DateTime.MinValue, so callers never see null.
            get { return current.DataPointX1 ?? DateTime.MinValue; }
            set
            {
                SetWithNotification(ref current.DataPointX1, value, "DataPointX1");
            }
        }

        /// <summary>
        /// The distance, in pixels, that the line's right X is from the closest data point.
        /// </summary>
        //-------------------------------
        public double DataPointDistanceX2
        {
            get { return current.DataPointDistanceX2; }
            set
            {
                SetWithNotification(ref current.DataPointDistanceX2, value, "DataPointDistanceX2");
            }
        }

        /// <summary>
        /// Date of the data point the line's right X is anchored to.
        /// </summary>
        //-------------------------------
        public DateTime DataPointX2
        {
            get { return current.DataPointX2 ?? DateTime.MinValue; }
            set
            {
                SetWithNotification(ref current.DataPointX2, value, "DataPointX2");
            }
        }

        /// <summary>
        /// The duration of the chart bars that the line was drawn on.
        /// </summary>
        //-------------------------------
        public BarDuration Duration
        {
            get { return current.Duration; }
            set
            {
                SetWithNotification(ref current.Duration, value, "Duration");
            }
        }

        /// <summary>
        /// Indicates whether the line is selected.
        /// </summary>
        //-------------------------------
        public bool IsSelected
        {
            get { return current.IsSelected; }
            set
            {
                SetWithNotification(ref current.IsSelected, value, "IsSelected");
            }
        }

        /// <summary>
        /// The kind of line this object represents
        /// </summary>
        //-------------------------------
        public CustomLineKind Kind
        {
            get { return current.Kind; }
            set
            {
                SetWithNotification(ref current.Kind, value, "Kind");
            }
        }

        //-------------------------------
        public CustomLineLinkType LinkType
        {
            get { return current.LinkType; }
            set
            {
                SetWithNotification(ref current.LinkType, value, "LinkType");
            }
        }

        /// <summary>
        /// Name of the line.
        /// </summary>
        //-------------------------------
        public string Name
        {
            get { return StringHelper.EmptyIfNull(current.Name); }
            set
            {
                // Null is stored as an empty string, so the getter and DoWriteXml see the same
                // value.
                SetWithNotification(ref current.Name, StringHelper.EmptyIfNull(value), "Name");
            }
        }

        /// <summary>
        /// Indicates whether to show profit calculations.
        /// </summary>
        //-------------------------------
        public bool ShowProfitCalc
        {
            get { return current.ShowProfitCalc; }
            set
            {
                SetWithNotification(ref current.ShowProfitCalc, value, "ShowProfitCalc");
            }
        }

        /// <summary>
        /// Indicates the number of units for profit calculations.
        /// </summary>
        //-------------------------------
        public decimal? ProfitCalcUnits
        {
            get { return current.ProfitCalcUnits; }
            set
            {
                SetWithNotification(ref current.ProfitCalcUnits, value, "ProfitCalcUnits");
            }
        }

        /// <summary>
        /// Indicates the last profit calculations that user selected.
        /// </summary>
        //-------------------------------
        public string ProfitCalcUnitsSelection
        {
            // Unlike Name and Style, null is kept here and is not turned into an empty string.
            get { return current.ProfitCalcUnitsSelection; }
            set
            {
                SetWithNotification(ref current.ProfitCalcUnitsSelection, value, "ProfitCalcUnitsSelection");
            }
        }

        /// <summary>
        /// Indicates where last edit is done in profit calculation.
        /// </summary>
        //-------------------------------
        public bool IsProfitCalcUnitsLastEdit
        {
            get { return current.IsProfitCalcUnitsLastEdit; }
            set
            {
                SetWithNotification(ref current.IsProfitCalcUnitsLastEdit, value, "IsProfitCalcUnitsLastEdit");
            }
        }

        /// <summary>
        /// Indices whether to show the target and shooter.
        /// </summary>
        //-------------------------------
        public bool ShowTargetShooter
        {
            get { return current.ShowTargetShooter; }
            set
            {
                SetWithNotification(ref current.ShowTargetShooter, value, "ShowTargetShooter");
            }
        }

        /// <summary>
        /// Indicates whether to use the default color.
        /// </summary>
        //-------------------------------
        public bool UseDefaultColor
        {
            get { return current.UseDefaultColor; }
            set
            {
                SetWithNotification(ref current.UseDefaultColor, value, "UseDefaultColor");
            }
        }

        /// <summary>
        /// Indicates whether to use the default thickness.
        /// </summary>
        //-------------------------------
        public bool UseDefaultThickness
        {
            get { return current.UseDefaultThickness; }
            set
            {
                SetWithNotification(ref current.UseDefaultThickness, value, "UseDefaultThickness");
            }
        }

        /// <summary>
        /// Indicates the X of the top left corner of profit calc box.
        /// </summary>
        //-------------------------------
        public double ProfitCalcLeft
        {
            get { return current.profitCalcLeft; }
            set
            {
                // No clamp to MARGIN on set; only DoReadXml enforces the minimum.
                SetWithNotification(ref current.profitCalcLeft, value, "ProfitCalcLeft");
            }
        }

        /// <summary>
        /// Indicates the Y of the top left corner of profit calc box.
        /// </summary>
        //-------------------------------
        public double ProfitCalcTop
        {
            get { return current.profitCalcTop; }
            set
            {
                SetWithNotification(ref current.profitCalcTop, value, "ProfitCalcTop");
            }
        }

        //-------------------------------
        public string Style
        {
            get { return StringHelper.EmptyIfNull(current.Style); }
            set
            {
                SetWithNotification(ref current.Style, StringHelper.EmptyIfNull(value), "Style");
            }
        }

        /// <summary>
        /// The first Y value, which is typically the higher Y value right now.
        /// </summary>
        //-------------------------------
        public double Y1
        {
            get { return current.Y1; }
            set
            {
                SetWithNotification(ref current.Y1, value, "Y1");
            }
        }

        /// <summary>
        /// The second Y value, which is typically the lower Y value right now.
        /// </summary>
        //-------------------------------
        public double Y2
        {
            get { return current.Y2; }
            set
            {
                SetWithNotification(ref current.Y2, value, "Y2");
            }
        }

        /// <summary>
        /// The region where the line is on a multi-region chart.
        /// 
        /// Regions are numbered from top to bottom, starting at 1.
        /// </summary>
        //-------------------------------
        public int Region
        {
            get { return current.Region; }
            set
            {
                SetWithNotification(ref current.Region, value, "Region");
            }
        }

        /// <summary>
        /// Angle to use at mouse down (to align with existing lines on chart when user wants to).
        /// </summary>
        //-------------------------------
        public double InitialAngle
        {
            // NaN means the angle is unset and is not saved.
            get { return current.InitialAngle; }
            set
            {
                SetWithNotification(ref current.InitialAngle, value, "InitialAngle");
            }
        }

        //-------------------------------
        public DateTime OriginalStartDate
        {
            // DateTime.MinValue means unset; DoWriteXml omits the element then.
            get { return current.OriginalStartDate; }
            set
            {
                SetWithNotification(ref current.OriginalStartDate, value, "OriginalStartDate");
            }
        }

        //-------------------------------
        public double OriginalStartXDelta
        {
            // NaN means unset and is not saved.
            get { return current.OriginalStartXDelta; }
            set
            {
                SetWithNotification(ref current.OriginalStartXDelta, value, "OriginalStartXDelta");
            }
        }

        #region data members

        /// <summary>
        /// Struct holding chart settings
        /// </summary>
        private struct MyData
        {
            public long ChartId;
            public double DataPointDistanceX1;
            public DateTime? DataPointX1;
            public double DataPointDistanceX2;
            public DateTime? DataPointX2;
            public BarDuration Duration;
            public bool IsSelected;
            public CustomLineLinkType LinkType;
            public string Name;
            public int NumberOfTradingPeriods;
            public bool ShowProfitCalc;
            public decimal? ProfitCalcUnits;
            public string ProfitCalcUnitsSelection;
            public bool IsProfitCalcUnitsLastEdit;
            public string Style;
            public double Y1;
            public double Y2;
            public int Region;
            public CustomLineKind Kind;
            public double profitCalcLeft;
            public double profitCalcTop;
            public bool ShowTargetShooter;
            public bool UseDefaultColor;
            public bool UseDefaultThickness;
            public double InitialAngle;
            public DateTime OriginalStartDate;
            public double OriginalStartXDelta;
        }

        #endregion data members

        #region backup members
        /// <summary>
        /// Null when no backup is held; DoRestoreInstanceData requires a value.
        /// </summary>
        private MyData? backup;

        #endregion backup members

        #region data members

        /// <summary>
        /// Holds every line field in one struct so copy, backup and restore are single assignments.
        /// </summary>
        private MyData current;

        #endregion data members
        #endregion Public Properties
    }
}
