/*
 * Represents one chart indicator as an entity whose whole persisted state lives in a single MyData
 * struct, which the Entity overrides read and write as XML and use to copy, back up and restore.
 * DoReadXml fills the struct from child elements and builds the IndicatorItem and
 * IndicatorParameter children. It then runs Patch to rename squeeze-related text. DoWriteXml
 * writes the same elements back, skipping most nullable settings while they are null. Setters
 * change the struct and raise notifications only when the value differs. A static verifier,
 * installed through SetVerifyFormulaFunction and shared by every instance, filters formulas on
 * copy, read and set, and ReplaceParameters substitutes parameter values into formula, description
 * and name.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility;
using Utility.Helpers;
using Utility.Logging;

#endregion

namespace DataModel
{
	[Serializable]
	public class Indicator : Entity
	{
		/// <summary>
		/// Single-bit masks tested against Flags by IsPredictive, IsCompoundIndicator,
		/// RequiresVolume, RequiresOpenInterest and IsOptional. Flags is an int and is cast to uint
		/// for the test, which keeps the bit pattern of a negative value.
		/// </summary>
		private const uint PredictiveFlag = 1u;
		private const uint CompoundFlag = 32u;
		private const uint RequiresVolumeFlag = 64u;
		private const uint RequiresOpenInterestFlag = 128u;
		private const uint OptionalFlag = 512u;

		/// <summary>
		/// Holds a snapshot of the data struct taken by DoBackupInstanceData. Because MyData is a
		/// struct, scalar fields are copied, and the two List fields get lists of their own, so
		/// item and parameter edits made after a backup are undone by a restore.
		/// </summary>
		private MyData? backup;

		/// <summary>
		/// All persisted state lives in this struct so that restore and copy can each be done as
		/// one assignment, and backup as one besides its own copies of the two lists.
		/// </summary>
		private MyData current;

		#region Store Indicator As Xml

		/// <summary>
		/// Function that takes an instance of this object and a formula string
		/// and returns the verified formula.
		/// </summary>
		private static Func<Indicator, string, string> verifyFormulaFunc;

		/// <summary>
		/// builds a default object.
		/// </summary>
		public Indicator()
		{
		}

		/// <summary>
		/// Copy constructor, used to duplicate an object.
		/// </summary>
		public Indicator(Indicator indicator)
			: base(indicator)

		{
			// Each field is copied through the source's public getters, so their normalising and
			// fallbacks shape the copy. For example, a null ShowArrows comes back as false and is
			// stored as an explicit false. A null DaysInTrend is stored as 5, and a null
			// TripleCrossCriteria is stored as true.
			current.GroupType = indicator.GroupType;
			current.Region = indicator.Region;
			current.Axis = indicator.Axis;
			current.Name = indicator.Name;
			current.Abbreviation = indicator.Abbreviation;
			current.Description = indicator.Description;
			current.GroupColumns = indicator.GroupColumns;
			// The verifier receives this new instance, not the source. At this point only the
			// fields assigned above are filled, so a verifier that inspects the instance does not
			// yet see Duration, Flags, the items or the parameters.
			current.Formula = VerifyFormula(indicator.Formula);
			current.Duration = indicator.Duration;
			current.GroupOrdinal = indicator.GroupOrdinal;
			current.Flags = indicator.Flags;
			current.LookbackPeriods = indicator.LookbackPeriods;
			current.LicenseCode = indicator.LicenseCode;
			current.Signature = indicator.Signature;
			// New item and parameter objects are built through their copy constructors, so the
			// clone's lists hold none of the source's objects. AddRange needs both lists to exist
			// already; InitializeData is where this class creates them.
			current.IndicatorItems.AddRange(indicator.GetIndicatorItems().Select(item => new IndicatorItem(item)));
			current.IndicatorParameters.AddRange(indicator.GetIndicatorParameters().Select(param => new IndicatorParameter(param)));
			current.Label = indicator.Label;
			current.CopyId = indicator.CopyId;
			current.MinScaleLimit = indicator.MinScaleLimit;
			current.MaxScaleLimit = indicator.MaxScaleLimit;
			current.Extra = indicator.Extra;
			current.ShowArrows = indicator.ShowArrows;
			current.ShowGridValues = indicator.ShowGridValues;
			current.PositionCriteria = indicator.PositionCriteria;
			current.PositionX = indicator.PositionX;
			current.PositionY = indicator.PositionY;
			current.SizeCriteria = indicator.SizeCriteria;
			current.ConfirmationLines = indicator.ConfirmationLines;
			current.InDashboard = indicator.InDashboard;
			current.DashboardOrder = indicator.DashboardOrder;
			current.TrendLength = indicator.TrendLength;
			current.Sensitivity = indicator.Sensitivity;
			current.AllowOverlap = indicator.AllowOverlap;
			current.DetectionThreshold = indicator.DetectionThreshold;
			current.StartInConfirmation = indicator.StartInConfirmation;
			current.RSICriteria = indicator.RSICriteria;
			current.RSILevel = indicator.RSILevel;
			current.WeakConfirmCriteria = indicator.WeakConfirmCriteria;
			current.CheckTrendDays = indicator.CheckTrendDays;
			current.AllowedPatternFlags = indicator.AllowedPatternFlags;
			current.BreakDetectionDays = indicator.BreakDetectionDays;
			current.TripleCrossCriteria = indicator.TripleCrossCriteria;
			current.DaysInTrend = indicator.DaysInTrend;
			current.ShowHistoricalTrends = indicator.ShowHistoricalTrends;
			current.ShowStopLevel = indicator.ShowStopLevel;
			current.AllowedItemsFlags = indicator.AllowedItemsFlags;
		}

		/// <summary>
		/// Read the contents of this entity from XML.
		/// </summary>
		/// <param name="element">The XML element containing the data for this entity.</param>
		protected override void DoReadXml(XElement element)
		{
			// The base part is read first. Each field below comes from the child element of the
			// same name, with its own fallback when that element is absent.
			base.DoReadXml(element);

			// One stored group-type name is rewritten to Predictive before ParseEnum, so data
			// holding that name still parses into the enum.
			var sType = XmlHelper.GetStringValue(element, "GroupType");
			if (sType == "TradeShark")
				sType = "Predictive";
			current.GroupType = sType.ParseEnum<IndicatorGroupType>();
			current.Region = XmlHelper.GetEnumValue<Region>(element, "Region");
			current.Axis = XmlHelper.GetEnumValue<AxisType>(element, "Axis");
			current.Name = XmlHelper.GetStringValue(element, "Name");
			current.Abbreviation = XmlHelper.GetStringValue(element, "Abbreviation");
			current.Description = XmlHelper.GetStringValue(element, "Description");
			// GroupColumns and InDashboard fall back to true when absent, the same starting value
			// InitializeData gives them.
			current.GroupColumns = XmlHelper.GetBoolValue(element, "GroupColumns", true);
			current.Formula = VerifyFormula(XmlHelper.GetStringValue(element, "Formula"));
			current.Duration = XmlHelper.GetEnumValue<BarDuration>(element, "Duration");
			current.GroupOrdinal = XmlHelper.GetIntValue(element, "GroupOrdinal", 0);
			// DoWriteXml writes Flags with ToString rather than WriteElementInt; it is read back
			// here as a plain int.
			current.Flags = XmlHelper.GetIntValue(element, "Flags", 0);
			current.LookbackPeriods = XmlHelper.GetIntValue(element, "LookbackPeriods", 0);
			current.LicenseCode = XmlHelper.GetStringValue(element, "LicenseCode");
			current.Signature = XmlHelper.GetStringValue(element, "Signature");
			// An absent scale limit keeps whatever value current already holds instead of taking a
			// fixed fallback.
			current.MinScaleLimit = XmlHelper.GetDoubleValue(element, "MinScaleLimit", current.MinScaleLimit);
			current.MaxScaleLimit = XmlHelper.GetDoubleValue(element, "MaxScaleLimit", current.MaxScaleLimit);
			current.Label = XmlHelper.GetStringValue(element, "Label");
			current.CopyId = XmlHelper.GetStringValue(element, "CopyId");
			current.Extra = XmlHelper.GetStringValue(element, "Extra");
			current.ShowArrows = XmlHelper.GetBoolValue(element, "ShowArrows", false).NullIfDefault();
			current.ShowGridValues = XmlHelper.GetBoolValue(element, "ShowGridValues", false).NullIfDefault();
			// The enum settings are parsed from element text with EnumUtils.ParseEnum. DoWriteXml
			// writes them with ToString, so they round-trip by enum member name.
			current.PositionCriteria = EnumUtils.ParseEnum<PositionCriteria>(XmlHelper.GetStringValue(element, "PositionCriteria")).NullIfDefault();
			// DoWriteXml writes PositionX and PositionY only while PositionCriteria is set.
			// Without criteria they are absent on read and take the 0 fallback here.
			current.PositionX = XmlHelper.GetDoubleValue(element, "PositionX", 0D).NullIfDefault();
			current.PositionY = XmlHelper.GetDoubleValue(element, "PositionY", 0D).NullIfDefault();
			current.SizeCriteria = EnumUtils.ParseEnum<SizeCriteria>(XmlHelper.GetStringValue(element, "SizeCriteria")).NullIfDefault();
			current.ConfirmationLines = EnumUtils.ParseEnum<ConfirmationLines>(XmlHelper.GetStringValue(element, "ConfirmationLines")).NullIfDefault();
			current.InDashboard = XmlHelper.GetBoolValue(element, "InDashboard", true);
			current.DashboardOrder = XmlHelper.GetIntValue(element, "DashboardOrder", 0);
			current.TrendLength = EnumUtils.ParseEnum<TrendLength>(XmlHelper.GetStringValue(element, "TrendLength")).NullIfDefault();
			current.Sensitivity = EnumUtils.ParseEnum<EarlyDetectionSensitivity>(XmlHelper.GetStringValue(element, "Sensitivity")).NullIfDefault();
			// False is stored as null and not written, so an absent element falls back to false,
			// as the getter does (StartInConfirmation and RSICriteria too).
			current.AllowOverlap = XmlHelper.GetBoolValue(element, "AllowOverlap", false).NullIfDefault();
			// Read from the child element that DoWriteXml writes.
			current.DetectionThreshold = XmlHelper.GetIntValue(element, "DetectionThreshold", 15).NullIfDefault();
			current.StartInConfirmation = XmlHelper.GetBoolValue(element, "StartInConfirmation", false).NullIfDefault();
			current.RSICriteria = XmlHelper.GetBoolValue(element, "RSICriteria", false).NullIfDefault();
			// An absent RSILevel reads as 16, the same value InitializeData starts with.
			current.RSILevel = XmlHelper.GetIntValue(element, "RSILevel", 16).NullIfDefault();
			current.WeakConfirmCriteria = XmlHelper.GetBoolValue(element, "WeakConfirmCriteria", false).NullIfDefault();
			current.CheckTrendDays = XmlHelper.GetIntValue(element, "CheckTrendDays", 2).NullIfDefault();
			// Pattern flags are stored complemented: DoWriteXml writes ~value, and this read
			// applies ~ again. For example, 5 in memory is written as -6 and read back as ~(-6) =
			// 5. An absent element reads as 0, and ~0 is -1 with every bit set, so such data
			// yields a full mask rather than null.
			current.AllowedPatternFlags = ~XmlHelper.GetLongValue(element, "AllowedPatternFlags", 0);
			current.BreakDetectionDays = XmlHelper.GetIntValue(element, "BreakDetectionDays", 2).NullIfDefault();
			current.TripleCrossCriteria = XmlHelper.GetBoolValue(element, "TripleCrossCriteria", true);
			current.DaysInTrend = XmlHelper.GetIntValue(element, "DaysInTrend", 11).NullIfDefault();
			current.ShowHistoricalTrends = XmlHelper.GetBoolValue(element, "ShowHistoricalTrends", false);
			current.ShowStopLevel = XmlHelper.GetBoolValue(element, "ShowStopLevel", true);
			// Uses the same complemented storage as AllowedPatternFlags, but relies on
			// GetLongValue's own fallback when the element is absent.
			current.AllowedItemsFlags = ~XmlHelper.GetLongValue(element, "AllowedItemsFlags");

			// Load the IndicatorItems
			XmlHelper.ForEachItem(element,
								  "IndicatorItems",
								  "IndicatorItem",
								  itemElement =>
								  {
									  // Each item is read with this indicator passed as its owner
									  // and is then tagged with CopyId. CopyId was read earlier in
									  // this method, so this loop must stay after that line for
									  // items to receive the right copy id.
									  var item = new IndicatorItem();
									  item.ReadXml(itemElement, this); // add entity link
									  item.IndicatorCopyId = current.CopyId;
									  current.IndicatorItems.Add(item);
								  });

			// Load the IndicatorParameters
			XmlHelper.ForEachItem(element,
								  "IndicatorParameters",
								  "IndicatorParameter",
								  itemElement =>
								  {
									  // Parameters get the same owner link and CopyId tag as the
									  // items.
									  var input = new IndicatorParameter();
									  input.ReadXml(itemElement, this);
									  input.IndicatorCopyId = current.CopyId;
									  current.IndicatorParameters.Add(input);
								  });

			// Patch runs last so that its renames also reach the items just loaded. Moving it
			// above the ForEachItem calls would leave item names untouched.
			Patch();
		}

		/// <summary>
		/// Applies adjustments to data just read from XML; DoReadXml is its caller here, and its
		/// one step is ReplaceTTMSqueeze.
		/// </summary>
		private void Patch()
		{
			ReplaceTTMSqueeze();
		}

		/// <summary>
		/// Acts only when Abbreviation matches TTMSqueeze under IsSame. It rewrites the phrase in
		/// Name, Description, Label and each item's Name and Label through RenameSqueeze, which
		/// keeps null strings null. Formula and parameters are left as they are, and writing the
		/// fields directly raises no change notification.
		/// </summary>
		private void ReplaceTTMSqueeze()
		{
			if (current.Abbreviation.IsSame("TTMSqueeze"))
			{
				current.Name = RenameSqueeze(current.Name);
				current.Description = RenameSqueeze(current.Description);
				current.Label = RenameSqueeze(current.Label);
				current.IndicatorItems.ForEach(ii =>
											   {
												   ii.Name = RenameSqueeze(ii.Name);
												   ii.Label = RenameSqueeze(ii.Label);
											   });
			}
		}


		/// <summary>
		/// Write the contents of this entity to XML using an open XmlWriter.
		/// </summary>
		/// <param name="writer">An opened XmlWriter, positioned within the element data is stored in.</param>
		protected override void DoWriteXml(XmlWriter writer)
		{
			// Mirrors DoReadXml element by element. An element name changed here must also change
			// there, or the value silently takes its fallback on read.
			base.DoWriteXml(writer);
			writer.WriteElementString("GroupType", current.GroupType.ToString());
			writer.WriteElementString("Region", current.Region.ToString());
			writer.WriteElementString("Axis", current.Axis.ToString());
			writer.WriteElementString("Name", current.Name);
			writer.WriteElementString("Abbreviation", current.Abbreviation);
			writer.WriteElementString("Description", current.Description);
			writer.WriteElementBool("GroupColumns", current.GroupColumns);
			// Formula goes in a CDATA section, so characters such as < and & inside it need no
			// escaping.
			writer.WriteStartElement("Formula");
			writer.WriteCData(current.Formula);
			writer.WriteEndElement();
			writer.WriteElementString("Duration", current.Duration.ToString());
			writer.WriteElementInt("GroupOrdinal", current.GroupOrdinal);
			writer.WriteElementString("Flags", current.Flags.ToString());
			writer.WriteElementInt("LookbackPeriods", current.LookbackPeriods);
			writer.WriteElementString("LicenseCode", current.LicenseCode);
			writer.WriteElementString("Signature", current.Signature);
			writer.WriteElementDouble("MinScaleLimit", current.MinScaleLimit);
			writer.WriteElementDouble("MaxScaleLimit", current.MaxScaleLimit);
			// Label and CopyId are written only when non-null. When absent, the reader gets
			// GetStringValue's result for a missing element.
			if (current.Label != null)
				writer.WriteElementString("Label", current.Label);
			if (current.CopyId != null)
				writer.WriteElementString("CopyId", current.CopyId);
			// Extra is skipped when empty and is otherwise stored as CDATA, like Formula.
			if (!current.Extra.IsEmpty())
			{
				writer.WriteStartElement("Extra");
				writer.WriteCData(current.Extra);
				writer.WriteEndElement();
			}
			if (current.ShowArrows != null)
				writer.WriteElementBool("ShowArrows", current.ShowArrows.Value);
			if (current.ShowGridValues != null)
				writer.WriteElementBool("ShowGridValues", current.ShowGridValues.Value);
			// PositionX and PositionY are nested under this check, so they are not written without
			// PositionCriteria even when they hold values.
			if (current.PositionCriteria != null)
			{
				writer.WriteElementString("PositionCriteria", current.PositionCriteria.Value.ToString());
				if (current.PositionX != null)
					writer.WriteElementDouble("PositionX", current.PositionX.Value);
				if (current.PositionY != null)
					writer.WriteElementDouble("PositionY", current.PositionY.Value);
			}
			if (current.SizeCriteria != null)
				writer.WriteElementString("SizeCriteria", current.SizeCriteria.Value.ToString());
			if (current.ConfirmationLines != null)
				writer.WriteElementString("ConfirmationLines", current.ConfirmationLines.Value.ToString());
			writer.WriteElementBool("InDashboard", current.InDashboard);
			writer.WriteElementInt("DashboardOrder", current.DashboardOrder);
			if (current.TrendLength != null)
				writer.WriteElementString("TrendLength", current.TrendLength.Value.ToString());
			if (current.Sensitivity != null)
				writer.WriteElementString("Sensitivity", current.Sensitivity.Value.ToString());
			if (current.AllowOverlap != null)
				writer.WriteElementBool("AllowOverlap", current.AllowOverlap.Value);
			if (current.DetectionThreshold != null)
				writer.WriteElementInt("DetectionThreshold", current.DetectionThreshold.Value);
			if (current.StartInConfirmation != null)
				writer.WriteElementBool("StartInConfirmation", current.StartInConfirmation.Value);
			if (current.RSICriteria != null)
				writer.WriteElementBool("RSICriteria", current.RSICriteria.Value);
			if (current.RSILevel != null)
				writer.WriteElementInt("RSILevel", current.RSILevel.Value);
			if (current.WeakConfirmCriteria != null)
				writer.WriteElementBool("WeakConfirmCriteria", current.WeakConfirmCriteria.Value);
			if (current.CheckTrendDays != null)
				writer.WriteElementInt("CheckTrendDays", current.CheckTrendDays.Value);
			// Flag masks are written complemented (~), the inverse of the read in DoReadXml.
			if (current.AllowedPatternFlags != null)
				writer.WriteElementLong("AllowedPatternFlags", ~current.AllowedPatternFlags.Value);
			if (current.BreakDetectionDays != null)
				writer.WriteElementInt("BreakDetectionDays", current.BreakDetectionDays.Value);
			if (current.TripleCrossCriteria != null)
				writer.WriteElementBool("TripleCrossCriteria", current.TripleCrossCriteria.Value);
			if (current.DaysInTrend != null)
				writer.WriteElementInt("DaysInTrend", current.DaysInTrend.Value);
			if (current.ShowHistoricalTrends != null)
				writer.WriteElementBool("ShowHistoricalTrends", current.ShowHistoricalTrends.Value);
			if (current.ShowStopLevel != null)
				writer.WriteElementBool("ShowStopLevel", current.ShowStopLevel.Value);
			if (current.AllowedItemsFlags != null)
				writer.WriteElementLong("AllowedItemsFlags", ~current.AllowedItemsFlags.Value);

			// Store the IndicatorItems
			writer.WriteStartElement("IndicatorItems");
			foreach (var item in current.IndicatorItems)
			{
				writer.WriteStartElement("IndicatorItem");
				item.WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// Store the IndicatorParameters
			writer.WriteStartElement("IndicatorParameters");
			foreach (var input in current.IndicatorParameters)
			{
				writer.WriteStartElement("IndicatorParameter");
				input.WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Copies the data of another entity into this one.
		/// </summary>
		protected override void DoCopy(Entity source)
		{
			// Assigning the struct copies every scalar field, but the two List fields are
			// references. After the copy, this indicator and the source share the same item and
			// parameter lists, so an Add on one shows in the other. A source of another Entity
			// type gets only the base copy.
			base.DoCopy(source);
			var entity = source as Indicator;
			if (entity != null)
				current = entity.current;
		}

		#region Get/Set Properties

		/// <summary>
		/// Initializes the default data for this entity. 
		/// </summary>
		protected override void InitializeData()
		{
			// Starting values for a new indicator. The two lists are created here, and the Add,
			// Remove, Clear and Contains calls below expect them to exist. DoReadXml has its own
			// fallbacks for absent elements, which need not match these values.
			base.InitializeData();
			current.GroupType = IndicatorGroupType.Oscillators;
			current.Region = Region.Primary;
			current.Axis = AxisType.Left;
			current.Name = string.Empty;
			current.GroupColumns = true;
			current.Abbreviation = string.Empty;
			current.Description = string.Empty;
			current.Formula = string.Empty;
			current.Duration = BarDuration.Day;
			current.GroupOrdinal = 0;
			current.Flags = 0;
			current.LookbackPeriods = 0;
			current.LicenseCode = string.Empty;
			current.Signature = string.Empty;
			current.IndicatorItems = new List<IndicatorItem>();
			current.IndicatorParameters = new List<IndicatorParameter>();
			current.Label = null;
			current.CopyId = null;
			current.Extra = string.Empty;
			current.ShowArrows = null;
			current.ShowGridValues = null;
			current.PositionCriteria = null;
			current.PositionX = null;
			current.PositionY = null;
			current.SizeCriteria = null;
			current.ConfirmationLines = null;
			current.InDashboard = true;
			current.DashboardOrder = 0;
			current.TrendLength = null;
			current.AllowOverlap = false;
			current.DetectionThreshold = 20;
			current.StartInConfirmation = false;
			current.RSICriteria = false;
			current.RSILevel = 16;
			current.WeakConfirmCriteria = false;
			current.CheckTrendDays = 0;
			current.BreakDetectionDays = 0;
			current.TripleCrossCriteria = true;
			current.DaysInTrend = 5;
			current.Sensitivity = null;
			current.AllowedPatternFlags = null;
			current.AllowedItemsFlags = null;
		}

		/// <summary>
		/// Backs up the current data.
		/// </summary>
		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
			// Takes a struct copy, then gives it new List instances holding the same elements, so
			// a later Add, Remove or Clear on current's lists does not reach the backup. The
			// element objects are shared, so changes made inside an item are not captured.
			var data = current;
			data.IndicatorItems = new List<IndicatorItem>(current.IndicatorItems);
			data.IndicatorParameters = new List<IndicatorParameter>(current.IndicatorParameters);
			backup = data;
		}

		/// <summary>
		/// Removes the backup data.
		/// </summary>
		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();
			// Drops the snapshot without touching current, which keeps every change made since the
			// backup.
			backup = null;
		}

		/// <summary>
		/// Restores the backup data.
		/// </summary>
		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();
			// backup.Value throws InvalidOperationException when no backup is held, so
			// DoBackupInstanceData must run before each restore. The backup is consumed here, so a
			// second restore without a new backup throws.
			current = backup.Value;
			backup = null;
		}

		/// <summary>
		/// Verify if all data in the instance is valid.
		/// </summary>
		protected override void Validate()
		{
			base.Validate();
			// Each child list is validated under its own element name, after the base checks.
			ValidateCollection("IndicatorItem", current.IndicatorItems);
			ValidateCollection("IndicatorParameter", current.IndicatorParameters);
		}

		/// <summary>
		/// GroupType
		/// </summary>
		public IndicatorGroupType GroupType
		{
			get { return current.GroupType; }
			// GroupType, Abbreviation, SystemLookbackPeriods, LicenseCode, Signature and the scale
			// limits use the base SetWithNotification helper. Most other setters spell out the
			// compare, NotifyPropertyChanging, assign and NotifyPropertyChanged sequence by hand.
			set { SetWithNotification(ref current.GroupType, value, nameof(GroupType)); }
		}

		/// <summary>
		/// Region
		/// </summary>
		public Region Region
		{
			get { return current.Region; }
			set
			{
				// Compares against the getter, so listeners are told only when the region actually
				// changes.
				if (!value.Equals(Region))
				{
					NotifyPropertyChanging(nameof(Region));
					current.Region = value;
					NotifyPropertyChanged(nameof(Region));
				}
			}
		}

		/// <summary>
		/// Axis
		/// </summary>
		public AxisType Axis
		{
			get { return current.Axis; }
			set
			{
				if (!value.Equals(Axis))
				{
					NotifyPropertyChanging(nameof(Axis));
					current.Axis = value;
					NotifyPropertyChanged(nameof(Axis));
				}
			}
		}

		/// <summary>
		/// Name
		/// </summary>
		public string Name
		{
			get
			{
				// A null in the struct is replaced by empty on read, without a notification, so
				// callers of Name get a string rather than null.
				if (current.Name == null)
					current.Name = string.Empty;
				return current.Name;
			}
			set
			{
				// Null is stored as empty. Each branch notifies only when the stored text would
				// change, so setting null while Name is already empty does nothing.
				if (value == null && !Name.Equals(string.Empty))
				{
					NotifyPropertyChanging(nameof(Name));
					current.Name = string.Empty;
					NotifyPropertyChanged(nameof(Name));
				}
				else if (value != null && !value.Equals(Name))
				{
					NotifyPropertyChanging(nameof(Name));
					current.Name = value;
					NotifyPropertyChanged(nameof(Name));
				}
			}
		}

		/// <summary>
		/// Abbreviation
		/// </summary>
		public string Abbreviation
		{
			// Getter and setter both map null to empty, which the GetValidDurations switch and the
			// IsSame checks below rely on.
			get { return current.Abbreviation.EmptyIfNull(); }
			set { SetWithNotification(ref current.Abbreviation, value.EmptyIfNull(), nameof(Abbreviation)); }
		}

		/// <summary>
		/// Description
		/// </summary>
		public string Description
		{
			get
			{
				// Same null-to-empty handling as Name: the getter repairs a stored null, and the
				// setter stores null as empty.
				if (current.Description == null)
					current.Description = string.Empty;
				return current.Description;
			}
			set
			{
				if (value == null && !Description.Equals(string.Empty))
				{
					NotifyPropertyChanging(nameof(Description));
					current.Description = string.Empty;
					NotifyPropertyChanged(nameof(Description));
				}
				else if (value != null && !value.Equals(Description))
				{
					NotifyPropertyChanging(nameof(Description));
					current.Description = value;
					NotifyPropertyChanged(nameof(Description));
				}
			}
		}

		/// <summary>
		/// GroupColumns
		/// </summary>
		public bool GroupColumns
		{
			get { return current.GroupColumns; }
			set
			{
				if (current.GroupColumns != value)
				{
					NotifyPropertyChanging(nameof(GroupColumns));
					current.GroupColumns = value;
					NotifyPropertyChanged(nameof(GroupColumns));
				}
			}
		}

		/// <summary>
		/// ShowArrows
		/// </summary>
		public bool ShowArrows
		{
			// The field is nullable; the setter stores its value through NullIfDefault, and the
			// getter turns null into false. ShowGridValues, AllowOverlap, StartInConfirmation,
			// RSICriteria and WeakConfirmCriteria follow the same pattern.
			get { return current.ShowArrows ?? false; }
			set
			{
				if (current.ShowArrows != value)
				{
					NotifyPropertyChanging(nameof(ShowArrows));
					current.ShowArrows = value.NullIfDefault();
					NotifyPropertyChanged(nameof(ShowArrows));
				}
			}
		}

		/// <summary>
		/// ShowGridValues
		/// </summary>
		public bool ShowGridValues
		{
			get { return current.ShowGridValues ?? false; }
			set
			{
				if (current.ShowGridValues != value)
				{
					NotifyPropertyChanging(nameof(ShowGridValues));
					current.ShowGridValues = value.NullIfDefault();
					NotifyPropertyChanged(nameof(ShowGridValues));
				}
			}
		}

		/// <summary>
		/// TrendLength
		/// </summary>
		public TrendLength TrendLength
		{
			// GetValueOrDefault returns the enum's zero member when nothing is stored.
			// Sensitivity, PositionCriteria, SizeCriteria and ConfirmationLines read the same way.
			get { return current.TrendLength.GetValueOrDefault(); }
			set
			{
				if (current.TrendLength != value)
				{
					NotifyPropertyChanging(nameof(TrendLength));
					current.TrendLength = value.NullIfDefault();
					NotifyPropertyChanged(nameof(TrendLength));
				}
			}
		}

		/// <summary>
		/// Sensitivity
		/// </summary>
		public EarlyDetectionSensitivity Sensitivity
		{
			get { return current.Sensitivity.GetValueOrDefault(); }
			set
			{
				if (current.Sensitivity != value)
				{
					NotifyPropertyChanging(nameof(Sensitivity));
					current.Sensitivity = value.NullIfDefault();
					NotifyPropertyChanged(nameof(Sensitivity));
				}
			}
		}

		/// <summary>
		/// AllowOverlap
		/// </summary>
		public bool AllowOverlap
		{
			get { return current.AllowOverlap ?? false; }
			set
			{
				if (current.AllowOverlap != value)
				{
					NotifyPropertyChanging(nameof(AllowOverlap));
					current.AllowOverlap = value.NullIfDefault();
					NotifyPropertyChanged(nameof(AllowOverlap));
				}
			}
		}

		/// <summary>
		/// StartInConfirmation
		/// </summary>
		public bool StartInConfirmation
		{
			get { return current.StartInConfirmation ?? false; }
			set
			{
				if (current.StartInConfirmation != value)
				{
					NotifyPropertyChanging(nameof(StartInConfirmation));
					current.StartInConfirmation = value.NullIfDefault();
					NotifyPropertyChanged(nameof(StartInConfirmation));
				}
			}
		}

		/// <summary>
		/// RSICriteria
		/// </summary>
		public bool RSICriteria
		{
			get { return current.RSICriteria ?? false; }
			set
			{
				if (current.RSICriteria != value)
				{
					NotifyPropertyChanging(nameof(RSICriteria));
					current.RSICriteria = value.NullIfDefault();
					NotifyPropertyChanged(nameof(RSICriteria));
				}
			}
		}

		/// <summary>
		/// RSILevel
		/// </summary>
		public int RSILevel
		{
			// The getter falls back to 0 when nothing is stored, while DoReadXml and
			// InitializeData both use 16.
			get { return current.RSILevel ?? 0; }
			set
			{
				if (current.RSILevel != value)
				{
					NotifyPropertyChanging(nameof(RSILevel));
					current.RSILevel = value.NullIfDefault();
					NotifyPropertyChanged(nameof(RSILevel));
				}
			}
		}

		/// <summary>
		/// TripleCrossCriteria
		/// </summary>
		public bool TripleCrossCriteria
		{
			// The getter falls back to true, so the setter stores false explicitly instead of
			// nulling it; a null would read back as true.
			get { return current.TripleCrossCriteria ?? true; }
			set
			{
				if (current.TripleCrossCriteria != value)
				{
					NotifyPropertyChanging(nameof(TripleCrossCriteria));
					current.TripleCrossCriteria = value;
					NotifyPropertyChanged(nameof(TripleCrossCriteria));
				}
			}
		}

		/// <summary>
		/// DaysInTrend
		/// </summary>
		public int DaysInTrend
		{
			// The getter falls back to 5 when nothing is stored, the same value InitializeData
			// starts with.
			get { return current.DaysInTrend ?? 5; }
			set
			{
				if (current.DaysInTrend != value)
				{
					NotifyPropertyChanging(nameof(DaysInTrend));
					current.DaysInTrend = value.NullIfDefault();
					NotifyPropertyChanged(nameof(DaysInTrend));
				}
			}
		}

		/// <summary>
		/// WeakConfirmCriteria
		/// </summary>
		public bool WeakConfirmCriteria
		{
			get { return current.WeakConfirmCriteria ?? false; }
			set
			{
				if (current.WeakConfirmCriteria != value)
				{
					NotifyPropertyChanging(nameof(WeakConfirmCriteria));
					current.WeakConfirmCriteria = value.NullIfDefault();
					NotifyPropertyChanged(nameof(WeakConfirmCriteria));
				}
			}
		}

		/// <summary>
		/// CheckTrendDays
		/// </summary>
		public int CheckTrendDays
		{
			get { return current.CheckTrendDays ?? 0; }
			set
			{
				if (current.CheckTrendDays != value)
				{
					NotifyPropertyChanging(nameof(CheckTrendDays));
					current.CheckTrendDays = value.NullIfDefault();
					NotifyPropertyChanged(nameof(CheckTrendDays));
				}
			}
		}

		/// <summary>
		/// BreakDetectionDays
		/// </summary>
		public int BreakDetectionDays
		{
			get { return current.BreakDetectionDays ?? 0; }
			set
			{
				if (current.BreakDetectionDays != value)
				{
					NotifyPropertyChanging(nameof(BreakDetectionDays));
					current.BreakDetectionDays = value.NullIfDefault();
					NotifyPropertyChanged(nameof(BreakDetectionDays));
				}
			}
		}

		/// <summary>
		/// AllowedPatternFlags
		/// </summary>
		public long? AllowedPatternFlags
		{
			// Exposes the raw nullable mask with no fallback. A null stays null, and DoWriteXml
			// then omits the element.
			get { return current.AllowedPatternFlags; }
			set
			{
				if (current.AllowedPatternFlags != value)
				{
					NotifyPropertyChanging(nameof(AllowedPatternFlags));
					current.AllowedPatternFlags = value;
					NotifyPropertyChanged(nameof(AllowedPatternFlags));
				}
			}
		}

		/// <summary>
		/// AllowedItemsFlags
		/// </summary>
		public long? AllowedItemsFlags
		{
			get { return current.AllowedItemsFlags; }
			set
			{
				if (current.AllowedItemsFlags != value)
				{
					NotifyPropertyChanging(nameof(AllowedItemsFlags));
					current.AllowedItemsFlags = value;
					NotifyPropertyChanged(nameof(AllowedItemsFlags));
				}
			}
		}

		/// <summary>
		/// DetectionThreshold
		/// </summary>
		public int DetectionThreshold
		{
			// The getter falls back to 0 when nothing is stored. InitializeData starts at 20, and
			// DoReadXml uses 15 for an absent element.
			get { return current.DetectionThreshold ?? 0; }
			set
			{
				if (current.DetectionThreshold != value)
				{
					NotifyPropertyChanging(nameof(DetectionThreshold));
					current.DetectionThreshold = value.NullIfDefault();
					NotifyPropertyChanged(nameof(DetectionThreshold));
				}
			}
		}

		/// <summary>
		/// PositionCriteria
		/// </summary>
		public PositionCriteria PositionCriteria
		{
			get { return current.PositionCriteria.GetValueOrDefault(); }
			set
			{
				if (current.PositionCriteria != value)
				{
					NotifyPropertyChanging(nameof(PositionCriteria));
					current.PositionCriteria = value.NullIfDefault();
					NotifyPropertyChanged(nameof(PositionCriteria));
				}
			}
		}

		/// <summary>
		/// PositionX
		/// </summary>
		public double PositionX
		{
			// PositionX and PositionY read 0 when unset and are persisted only alongside a
			// PositionCriteria.
			get { return current.PositionX ?? 0D; }
			set
			{
				if (current.PositionX != value)
				{
					NotifyPropertyChanging(nameof(PositionX));
					current.PositionX = value.NullIfDefault();
					NotifyPropertyChanged(nameof(PositionX));
				}
			}
		}

		/// <summary>
		/// PositionY
		/// </summary>
		public double PositionY
		{
			get { return current.PositionY ?? 0D; }
			set
			{
				if (current.PositionY != value)
				{
					NotifyPropertyChanging(nameof(PositionY));
					current.PositionY = value.NullIfDefault();
					NotifyPropertyChanged(nameof(PositionY));
				}
			}
		}

		/// <summary>
		/// A plain bool with no null state, written on every save.
		/// </summary>
		public bool InDashboard
		{
			get { return current.InDashboard; }
			set
			{
				if (current.InDashboard != value)
				{
					NotifyPropertyChanging(nameof(InDashboard));
					current.InDashboard = value;
					NotifyPropertyChanged(nameof(InDashboard));
				}
			}
		}

		public int DashboardOrder
		{
			get { return current.DashboardOrder; }
			set
			{
				if (current.DashboardOrder != value)
				{
					NotifyPropertyChanging(nameof(DashboardOrder));
					current.DashboardOrder = value;
					NotifyPropertyChanged(nameof(DashboardOrder));
				}
			}
		}

		/// <summary>
		/// SizeCriteria
		/// </summary>
		public SizeCriteria SizeCriteria
		{
			get { return current.SizeCriteria.GetValueOrDefault(); }
			set
			{
				if (current.SizeCriteria != value)
				{
					NotifyPropertyChanging(nameof(SizeCriteria));
					current.SizeCriteria = value.NullIfDefault();
					NotifyPropertyChanged(nameof(SizeCriteria));
				}
			}
		}

		/// <summary>
		/// ConfirmationLines
		/// </summary>
		public ConfirmationLines ConfirmationLines
		{
			get { return current.ConfirmationLines.GetValueOrDefault(); }
			set
			{
				if (current.ConfirmationLines != value)
				{
					NotifyPropertyChanging(nameof(ConfirmationLines));
					current.ConfirmationLines = value.NullIfDefault();
					NotifyPropertyChanged(nameof(ConfirmationLines));
				}
			}
		}

		/// <summary>
		/// Label
		/// </summary>
		public string Label
		{
			// Label may be null. TranslatedName uses Label instead of Name whenever it is
			// non-null.
			get { return current.Label; }
			set
			{
				if (value != current.Label)
				{
					NotifyPropertyChanging(nameof(Label));
					current.Label = value;
					NotifyPropertyChanged(nameof(Label));
				}
			}
		}

		/// <summary>
		/// CopyId
		/// </summary>
		public string CopyId
		{
			// CopyId takes part in Equals and GetHashCode, so changing it on an indicator held in
			// a hash-based collection leaves the indicator filed under its old hash.
			get { return current.CopyId; }
			set
			{
				if (value != current.CopyId)
				{
					NotifyPropertyChanging(nameof(CopyId));
					current.CopyId = value;
					NotifyPropertyChanged(nameof(CopyId));
				}
			}
		}

		/// <summary>
		/// Extra
		/// </summary>
		public string Extra
		{
			// Extra may hold any text. DoWriteXml writes it only when it is non-empty.
			get { return current.Extra; }
			set
			{
				if (current.Extra != value)
				{
					NotifyPropertyChanging(nameof(Extra));
					current.Extra = value;
					NotifyPropertyChanged(nameof(Extra));
				}
			}
		}

		public override string ToString()
		{
			// Produces the full runtime type name followed by the abbreviation, for example
			// DataModel.Indicator (RSI).
			return "{0} ({1})".FormatWith(GetType(), Abbreviation);
		}

		/// <summary>
		/// Formula
		/// </summary>
		public string Formula
		{
			get
			{
				// A stored null, for example one left by the setter below, is turned into empty
				// here on read.
				if (current.Formula == null)
					current.Formula = string.Empty;
				return current.Formula;
			}
			set
			{
				// The verifier runs before the change check, so the comparison uses the verified
				// text. A formula that the verifier rewrites to the current value raises no
				// notification. A null result is stored only when the current formula is
				// non-empty.
				value = VerifyFormula(value);
				if (value == null && !Formula.Equals(string.Empty))
				{
					NotifyPropertyChanging(nameof(Formula));
					current.Formula = value;
					NotifyPropertyChanged(nameof(Formula));
				}
				else if (value != null && !value.Equals(Formula))
				{
					NotifyPropertyChanging(nameof(Formula));
					current.Formula = value;
					NotifyPropertyChanged(nameof(Formula));
				}
			}
		}

		/// <summary>
		/// Installs one verifier for every Indicator, because the field is static; passing null
		/// turns verification off. Formulas already stored are not reprocessed.
		/// </summary>
		public static void SetVerifyFormulaFunction(Func<Indicator, string, string> verifyFormulaFunction)
		{
			verifyFormulaFunc = verifyFormulaFunction;
		}

		private string VerifyFormula(string formula)
		{
			// With no verifier installed, the text is returned unchanged; otherwise the verifier
			// gets this instance along with the text.
			return verifyFormulaFunc == null ? formula : verifyFormulaFunc(this, formula);
		}

		/// <summary>
		/// Duration
		/// </summary>
		public BarDuration Duration
		{
			get { return current.Duration; }
			set
			{
				if (!value.Equals(Duration))
				{
					NotifyPropertyChanging(nameof(Duration));
					current.Duration = value;
					NotifyPropertyChanged(nameof(Duration));
				}
			}
		}

		/// <summary>
		/// GroupOrdinal
		/// </summary>
		public int GroupOrdinal
		{
			get { return current.GroupOrdinal; }
			set
			{
				if (!value.Equals(GroupOrdinal))
				{
					NotifyPropertyChanging(nameof(GroupOrdinal));
					current.GroupOrdinal = value;
					NotifyPropertyChanged(nameof(GroupOrdinal));
				}
			}
		}

		/// <summary>
		/// Flags
		/// </summary>
		public int Flags
		{
			get { return current.Flags; }
			set
			{
				if (!value.Equals(Flags))
				{
					NotifyPropertyChanging(nameof(Flags));
					current.Flags = value;
					NotifyPropertyChanged(nameof(Flags));
				}
			}
		}

		public int LookbackPeriods
		{
			get { return current.LookbackPeriods; }
			set
			{
				if (!value.Equals(LookbackPeriods))
				{
					NotifyPropertyChanging(nameof(LookbackPeriods));
					current.LookbackPeriods = value;
					NotifyPropertyChanged(nameof(LookbackPeriods));
				}
			}
		}

		/// <summary>
		/// Shares the LookbackPeriods field, so setting either property changes both. This one
		/// notifies under the name SystemLookbackPeriods, not LookbackPeriods.
		/// </summary>
		public int SystemLookbackPeriods
		{
			get { return current.LookbackPeriods; }
			set { SetWithNotification(ref current.LookbackPeriods, value, nameof(SystemLookbackPeriods)); }
		}

		/// <summary>
		/// LicenseCode
		/// </summary>
		public string LicenseCode
		{
			get { return current.LicenseCode; }
			set { SetWithNotification(ref current.LicenseCode, value, nameof(LicenseCode)); }
		}

		/// <summary>
		/// Signature
		/// </summary>
		public string Signature
		{
			get { return current.Signature; }
			set { SetWithNotification(ref current.Signature, value, nameof(Signature)); }
		}

		/// <summary>
		/// MaxScaleLimit
		/// </summary>
		public double? MaxScaleLimit
		{
			// The scale limits are nullable with no fallback. A null passes straight to
			// WriteElementDouble on save.
			get { return current.MaxScaleLimit; }
			set { SetWithNotification(ref current.MaxScaleLimit, value, nameof(MaxScaleLimit)); }
		}

		/// <summary>
		/// MinScaleLimit
		/// </summary>
		public double? MinScaleLimit
		{
			get { return current.MinScaleLimit; }
			set { SetWithNotification(ref current.MinScaleLimit, value, nameof(MinScaleLimit)); }
		}

		/// <summary>
		/// ShowHistoricalTrends
		/// </summary>
		public bool ShowHistoricalTrends
		{
			// Stored as given rather than nulled. A null reads as false here, and ShowStopLevel
			// below reads a null as true.
			get { return current.ShowHistoricalTrends ?? false; }
			set
			{
				if (current.ShowHistoricalTrends != value)
				{
					NotifyPropertyChanging(nameof(ShowHistoricalTrends));
					current.ShowHistoricalTrends = value;
					NotifyPropertyChanged(nameof(ShowHistoricalTrends));
				}
			}
		}

		/// <summary>
		/// ShowStopLevel
		/// </summary>
		public bool ShowStopLevel
		{
			get { return current.ShowStopLevel ?? true; }
			set
			{
				if (current.ShowStopLevel != value)
				{
					NotifyPropertyChanging(nameof(ShowStopLevel));
					current.ShowStopLevel = value;
					NotifyPropertyChanged(nameof(ShowStopLevel));
				}
			}
		}

		/// <summary>
		/// IndicatorItems
		/// </summary>
		public List<IndicatorItem> GetIndicatorItems()
		{
			// Returns the live list, so changes made through it bypass the notifications and the
			// duplicate check in AddIndicatorItem.
			return current.IndicatorItems;
		}

		/// <summary>
		/// Adopts the caller's list itself, not a copy. Each item whose IndicatorId differs is
		/// moved to this indicator's ID, and AcceptChanges is called when the item then reports
		/// IsChanged. Returns false for null or for the list already held.
		/// </summary>
		public bool SetIndicatorItems(List<IndicatorItem> items)
		{
			if (items != null && current.IndicatorItems != items)
			{
				NotifyPropertyChanging("IndicatorItems");
				foreach (var item in items)
				{
					if (item.IndicatorId != ID)
					{
						item.IndicatorId = ID;
						if (item.IsChanged)
							item.AcceptChanges();
					}
				}
				current.IndicatorItems = items;
				NotifyPropertyChanged("IndicatorItems");
				return true;
			}

			return false;
		}

		/// <summary>
		/// Refuses null and duplicates through List.Contains, which relies on the item's Equals.
		/// Unlike RemoveIndicatorItem and ClearIndicatorItems, a successful add raises no change
		/// notification.
		/// </summary>
		public bool AddIndicatorItem(IndicatorItem item)
		{
			if (item == null || HasIndicatorItem(item))
				return false;
			if (item.IndicatorId != ID)
			{
				item.IndicatorId = ID;
				if (item.IsChanged)
					item.AcceptChanges();
			}
			current.IndicatorItems.Add(item);
			return true;
		}

		public bool RemoveIndicatorItem(IndicatorItem item)
		{
			// Notifies only when the item is present, so removing an absent item returns false
			// without raising events.
			if (item != null && HasIndicatorItem(item))
			{
				NotifyPropertyChanging("IndicatorItems");
				current.IndicatorItems.Remove(item);
				NotifyPropertyChanged("IndicatorItems");
				return true;
			}

			return false;
		}

		public bool HasIndicatorItem(IndicatorItem item)
		{
			return current.IndicatorItems.Contains(item);
		}

		public bool ClearIndicatorItems()
		{
			// An empty list returns false and raises no events.
			if (current.IndicatorItems.Count > 0)
			{
				NotifyPropertyChanging("IndicatorItems");
				current.IndicatorItems.Clear();
				NotifyPropertyChanged("IndicatorItems");
				return true;
			}

			return false;
		}

		/// <summary>
		/// IsPredictive
		/// </summary>
		public bool IsPredictive => Shared.Flags.GetFlag((uint) Flags, PredictiveFlag);

		/// <summary>
		/// IsCompoundIndicator
		/// </summary>
		public bool IsCompoundIndicator => Shared.Flags.GetFlag((uint) Flags, CompoundFlag);

		/// <summary>
		/// RequiresVolume
		/// </summary>
		public bool RequiresVolume => Shared.Flags.GetFlag((uint) Flags, RequiresVolumeFlag);

		/// <summary>
		/// RequiresOpenInterest
		/// </summary>
		public bool RequiresOpenInterest => Shared.Flags.GetFlag((uint) Flags, RequiresOpenInterestFlag);

		/// <summary>
		/// IsOptional
		/// </summary>
		public bool IsOptional => Shared.Flags.GetFlag((uint) Flags, OptionalFlag);

		/// <summary>
		/// A pseudo node only groups items in the indicator tree: it has no formula of its own, so
		/// its items get no columns.
		/// </summary>
		public bool IsPseudoNode() => string.IsNullOrEmpty(Formula);

		/// <summary>
		/// IndicatorParameters
		/// </summary>
		public List<IndicatorParameter> GetIndicatorParameters()
		{
			return current.IndicatorParameters;
		}

		/// <summary>
		/// Takes the first parameter whose name matches under IsSame. When none matches, null goes
		/// to ToBoolean with false as the fallback.
		/// </summary>
		public bool GetBooleanParameterValue(string parameterName)
		{
			var p = current.IndicatorParameters?.FirstOrDefault(param => param.Name.IsSame(parameterName));
			return (p?.ParameterValue).ToBoolean(false);
		}

		/// <summary>
		/// Without a name, the type's name is used. For example,
		/// GetParameterValue&lt;TrendLength&gt;() looks for a parameter named TrendLength and
		/// returns defaultValue when none exists.
		/// </summary>
		public T GetParameterValue<T>(string parameterName = null, T defaultValue = default)
		{
			if (parameterName == null)
				parameterName = typeof(T).Name;
			var p = current.IndicatorParameters?.FirstOrDefault(param => param.Name.IsSame(parameterName));
			if (p == null)
				return defaultValue;
			return p.ParameterValue.To(defaultValue);
		}

		/// <summary>
		/// Returns the raw text of the first matching parameter, or null when none matches.
		/// </summary>
		public string GetParameterStringValue(string parameterName = null)
		{
			var p = current.IndicatorParameters?.FirstOrDefault(param => param.Name.IsSame(parameterName));
			return p?.ParameterValue;
		}

		/// <summary>
		/// Same rules as SetIndicatorItems: the list is adopted by reference, each parameter is
		/// moved to this ID, and AcceptChanges is called when a parameter reports IsChanged.
		/// </summary>
		public bool SetIndicatorParameters(List<IndicatorParameter> parameters)
		{
			if (parameters != null && current.IndicatorParameters != parameters)
			{
				NotifyPropertyChanging("IndicatorParameters");
				foreach (var param in parameters)
				{
					if (!param.IndicatorId.Equals(ID))
					{
						param.IndicatorId = ID;
						if (param.IsChanged)
							param.AcceptChanges();
					}
				}
				current.IndicatorParameters = parameters;
				NotifyPropertyChanged("IndicatorParameters");
				return true;
			}

			return false;
		}

		/// <summary>
		/// Refuses null and duplicates through Contains and, like AddIndicatorItem, raises no
		/// change notification.
		/// </summary>
		public bool AddIndicatorParameter(IndicatorParameter param)
		{
			if (param == null || current.IndicatorParameters.Contains(param))
				return false;
			if (!param.IndicatorId.Equals(ID))
			{
				param.IndicatorId = ID;
				if (param.IsChanged)
					param.AcceptChanges();
			}
			current.IndicatorParameters.Add(param);
			return true;
		}

		/// <summary>
		/// Neither removing nor clearing parameters raises change notifications, unlike the
		/// matching item methods.
		/// </summary>
		public bool RemoveIndicatorParameter(IndicatorParameter param)
		{
			if (param != null && HasIndicatorParameter(param))
			{
				current.IndicatorParameters.Remove(param);
				return true;
			}

			return false;
		}

		public bool HasIndicatorParameter(IndicatorParameter param)
		{
			return current.IndicatorParameters.Contains(param);
		}

		public bool ClearIndicatorParameters()
		{
			if (current.IndicatorParameters.Count > 0)
			{
				current.IndicatorParameters.Clear();
				return true;
			}

			return false;
		}

		#endregion Get/Set Properties

		/// <summary>
		/// Identifies the valid durations.
		/// </summary>
		/// <returns></returns>
		public List<BarDuration> GetValidDurations()
		{
			// The switch matches exact strings. Each call returns a new list, so callers may
			// change it; any abbreviation not listed gets null.
			switch (Abbreviation)
			{
				case "COT":
				case "WilCo":
				case "WilCOTIndex":
					return new List<BarDuration>
						   {
							   BarDuration.Day,
							   BarDuration.Week
						   };
				case "Mariner":
				case "IVTrend":
				case "Nautilus":
				case "Handyman":
				case "Lighthouse":
					return new List<BarDuration>
						   {
							   BarDuration.Day
						   };
				default:
					return null;
			}
		}

		/// <summary>
		/// These pass the raw stored text, not the normalising getters, through ReplaceParameters.
		/// TranslatedName prefers Label over Name.
		/// </summary>
		public string TranslatedFormula => ReplaceParameters(current.Formula);
		public string NodeDescription => ReplaceParameters(current.Description);
		public string TranslatedName => ReplaceParameters(current.Label ?? current.Name);

		public override bool Equals(object obj)
		{
			// Use "as" first then compare to null instead of "is" followed by a
			// cast because "as" return null when the object can't be converted,
			// and it means that we have to perform fewer type comparisons.
			var other = obj as Indicator;
			// Only Id and CopyId decide equality, so separate copies of one indicator (same Id,
			// different CopyId) are distinct whatever their other settings.
			return other != null && other.Id == Id && other.CopyId == CopyId;
		}

		public override int GetHashCode()
		{
			// With h the hash of ID and c the hash of CopyId, the result is (13*7 + h)*7 + c, or
			// 91 + h when CopyId is null. The arithmetic wraps on overflow in the default
			// unchecked context.
			var result = 13; // Initialize to a non zero value

			result = result * 7 + ID.GetHashCode();
			if (CopyId != null)
				result = result * 7 + CopyId.GetHashCode();

			return result;
		}

		/// <summary>
		/// IsAICore
		/// </summary>
		public bool IsAICore()
		{
			return Abbreviation.IsSame("AICoreStrength");
		}

		public bool IsAIMomentum()
		{
			return Abbreviation.IsSame("AIMomentum");
		}

		public bool IsMoneyFlow()
		{
			return Abbreviation.IsSame("MoneyFlow");
		}

		public bool HasGauge()
		{
			// True when any of the nine abbreviation checks matches. AIOutlook also counts as
			// seasonal in IsSeasonal.
			return IsAICore() || IsAIMomentum() || IsCoveredCall() || IsSNRBounce() || IsBullBearGauge() || IsIVRankGauge() || IsAIOutlookGauge() || IsOptionsStrategyFinder() || IsMoneyFlow();
		}

		/// <summary>
		/// IsSeasonal
		/// </summary>
		public bool IsSeasonal()
		{
			// True when Abbreviation matches any of the listed names under IsSame.
			return Abbreviation.IsSame("SeasonalRank")
				   || Abbreviation.IsSame("SeasonalRank")
				   || Abbreviation.IsSame("VerifiedSeasonal")
				   || Abbreviation.IsSame("WilSeasonal")
				   || Abbreviation.IsSame("AIOutlook");
		}

		public bool IsStrikePrice()
		{
			return Abbreviation.IsSame("StrikePrices");
		}

		public bool IsPredictedTrueRange()
		{
			return Abbreviation.IsSame("PredictedTrueRange");
		}

		/// <summary>
		/// The single-entry array keeps the In form, so more abbreviations can be added to it.
		/// </summary>
		public bool IsOnlineOnly => Abbreviation.In(new[] {"Optionable"});

		public bool IsCoveredCall()
		{
			return Abbreviation.IsSame("CoveredCall");
		}

		public bool IsBullBearGauge()
		{
			return Abbreviation.IsSame("BullBearGauge");
		}

		public bool IsSmartMoneyFinder()
		{
			return Abbreviation.IsSame("SMF");
		}

		public bool IsEarlyDetection()
		{
			return Abbreviation.IsSame("AIEarlyDetection");
		}

		public bool IsSNRBounce()
		{
			return Abbreviation.IsSame("SNRBounce");
		}

		public bool IsAISentiment => Abbreviation.IsSame("AISentiment");

		public bool IsIVRankGauge()
		{
			return Abbreviation.IsSame("IVRankGauge");
		}

		public bool IsAIOutlookGauge()
		{
			return Abbreviation.IsSame("AIOutlook");
		}

		public bool IsOptionsStrategyFinder()
		{
			return Abbreviation.IsSame("OptStrategyFinder");
		}

		public bool IsIchimoku()
		{
			return Abbreviation.IsSame("Ichimoku");
		}

		public Indicator Clone()
		{
			// Goes through the copy constructor, so the clone gets new item and parameter objects,
			// and its formula passes the verifier.
			return new Indicator(this);
		}

		/// <summary>
		/// What the view keys of this indicator are qualified with (the part after ':'); null for none.
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// The name with the copy label, as the IntelliScan rows show it; filled at run time, not saved.
		/// </summary>
		public string ExtendedName { get; set; }

		/// <summary>
		/// Takes over the source's settings (parameters, formula, display and detection settings),
		/// keeping this indicator's identity, its licence code and signature, and its own items.
		/// </summary>
		public void CopySettings(Indicator source)
		{
			// Only current is replaced, so base Entity state stays as it was. The source's items
			// are deep-copied by the constructor and then dropped in favour of this indicator's
			// own list. Every other MyData field, Label and CopyId included, comes from the
			// source, except the licence code and signature restored below.
			var items = current.IndicatorItems;
			var (licenseCode, signature) = (current.LicenseCode, current.Signature);
			current = new Indicator(source).current;
			current.IndicatorItems = items;
			(current.LicenseCode, current.Signature) = (licenseCode, signature);
			// An empty property name tells INotifyPropertyChanged listeners that every property
			// may have changed. No NotifyPropertyChanging is raised beforehand.
			NotifyPropertyChanged(string.Empty);
		}

		/// <summary>
		/// Indicators match template.
		/// </summary>
		/// <param name="templateIndicators">Indicator Template</param>
		/// <param name="indicators">Viewing indicators</param>
		/// <returns></returns>
		public static bool IndicatorsMatchTemplate(List<Indicator> templateIndicators, List<Indicator> indicators)
		{
			// Two empty lists match, and a count difference is logged and fails at once. Either
			// list being null throws on Count.
			if (templateIndicators.Count == 0 && indicators.Count == 0)
				return true;
			var result = templateIndicators.Count == indicators.Count;
			if (!result)
			{
				Log.Diagnostics($"Indicator lists has different counts Template: [{templateIndicators.Count}], View: [{indicators.Count}]");
			}
			if (result)
			{
				// Both lists are sorted by Id, then CopyId, so order does not matter. Pairs are
				// compared on Id, CopyId, Region, Axis and Flags. SequenceEqual stops at the first
				// unequal pair, so only that pair's differences get logged, and its return value
				// replaces the result assigned inside the lambda.
				var orderedTin = templateIndicators.OrderBy(x => x.Id).ThenBy(x => x.CopyId);
				result = indicators.OrderBy(x => x.Id).ThenBy(x => x.CopyId).SequenceEqual(
																						   orderedTin,
																						   (vin, tin) =>
																						   {
																							   result = vin.Id == tin.Id
																										&& vin.CopyId == tin.CopyId
																										&& vin.Region == tin.Region
																										&& vin.Axis == tin.Axis
																										&& vin.Flags == tin.Flags;
																							   if (vin.Id != tin.Id)
																							   {
																								   Log.Diagnostics($"Indicator is NOT the same Id: [{tin.Id}] != [{vin.Id}]");
																							   }
																							   if (tin.CopyId != vin.CopyId)
																							   {
																								   Log.Diagnostics("Indicator is NOT the same CopyId: [" + tin.CopyId + "] != [" + vin.CopyId + "]");
																							   }
																							   if (tin.Region != vin.Region)
																							   {
																								   Log.Diagnostics($"Indicator is NOT the same Region: [{tin.Region}] != [{vin.Region}]");
																							   }
																							   if (tin.Axis != vin.Axis)
																							   {
																								   Log.Diagnostics($"Indicator is NOT the same Axis: [{tin.Axis}] != [{vin.Axis}]");
																							   }
																							   if (tin.Flags != vin.Flags)
																							   {
																								   Log.Diagnostics($"Indicator is NOT the same Flags: [{tin.Flags}] != [{vin.Flags}]");
																							   }
																							   return result;
																						   });
			}
			return result;
		}

		public string ReplaceParameters(string source)
		{
			// For each parameter, replaces @Name followed by a space, comma or closing parenthesis
			// and keeps that delimiter. With Period = 14, "SMA(@Period)" becomes "SMA(14)".
			// Requiring the delimiter stops a parameter named Len from matching inside @Length,
			// but @Period at the very end of the text is left as is. Parameters are applied in
			// list order.
			if (current.IndicatorParameters.Count == 0)
				return source;

			var result = source;
			foreach (var param in current.IndicatorParameters)
			{
				var placeholder = $"@{param.Name} ";
				var replacement = $"{param.ParameterValue} ";
				result = result.Replace(placeholder, replacement);

				placeholder = $"@{param.Name},";
				replacement = $"{param.ParameterValue},";
				result = result.Replace(placeholder, replacement);

				placeholder = $"@{param.Name})";
				replacement = $"{param.ParameterValue})";
				result = result.Replace(placeholder, replacement);
			}

			return result;
		}

		internal static string RenameSqueeze(string source)
		{
			// Replaces each occurrence of the phrase and returns null for null input.
			return source?.Replace("TTM Squeeze", "Volatility Squeeze");
		}

		#endregion Store Indicator As Xml

		/// <summary>
		/// Value type on purpose: assigning it copies every scalar field, which backup and restore
		/// depend on. The list fields are references and are shared by a plain copy; the backup
		/// takes lists of its own.
		/// </summary>
		private struct MyData
		{
			public IndicatorGroupType GroupType;
			public Region Region;
			public AxisType Axis;
			public string Name;
			public string Abbreviation;
			public string Description;
			public bool GroupColumns;
			public string Formula;
			public BarDuration Duration;
			public int GroupOrdinal;
			/// <summary>
			/// Bit set tested by the flag properties through the mask constants at the top of the
			/// class.
			/// </summary>
			public int Flags;
			public int LookbackPeriods;
			public string LicenseCode;
			public string Signature;
			/// <summary>
			/// The list fields are references, so a plain struct copy shares them.
			/// DoBackupInstanceData, the copy constructor and CopySettings each handle them
			/// explicitly.
			/// </summary>
			public List<IndicatorItem> IndicatorItems;
			public List<IndicatorParameter> IndicatorParameters;
			public double? MinScaleLimit;
			public double? MaxScaleLimit;
			public string Label;
			public string CopyId;
			public string Extra;
			public bool? ShowArrows;
			public bool? ShowGridValues;
			public PositionCriteria? PositionCriteria;
			public double? PositionX;
			public double? PositionY;
			public SizeCriteria? SizeCriteria;
			public ConfirmationLines? ConfirmationLines;
			public bool InDashboard;
			public int DashboardOrder;
			public TrendLength? TrendLength;
			public bool? AllowOverlap;
			public int? DetectionThreshold;
			public bool? StartInConfirmation;
			public bool? RSICriteria;
			public int? RSILevel;
			public bool? WeakConfirmCriteria;
			public int? CheckTrendDays;
			public int? BreakDetectionDays;
			public bool? TripleCrossCriteria;
			public int? DaysInTrend;
			public EarlyDetectionSensitivity? Sensitivity;
			/// <summary>
			/// Held as the real mask in memory and written complemented in XML. DoReadXml never
			/// leaves it null.
			/// </summary>
			public long? AllowedPatternFlags;
			public bool? ShowHistoricalTrends;
			public bool? ShowStopLevel;
			public long? AllowedItemsFlags;
		}
	}
}
