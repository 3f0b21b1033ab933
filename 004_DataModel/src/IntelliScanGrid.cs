/*
 * Holds an IntelliScan grid view. On top of the inherited time-point grid, it keeps a name, a form
 * filter and a top-records limit in one private struct, which XML reading and writing, entity
 * copying and the backup/restore cycle all move as a single value. CopyTo pushes the grid's
 * display settings into another grid, along with fresh copies of its columns and of its indicators
 * with their items and parameters. GetRecordFilters turns each column's XML filter text into
 * filter items and maps named special values such as Top10 to ranked operators. MatchesTemplate
 * lets only another IntelliScan grid go on to the inherited comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Shared;
using Utility.Helpers;
using Utility.Logging;
using DataModel;

namespace DataModel
{
	[Serializable]
	public class IntelliScanGrid : TimePointGridView,
		IIntelliScanGridTemplateView
	{
		#region Constructor

		public IntelliScanGrid()
		{
		}

		#endregion

		#region Private variables

		/// <summary>
		/// Snapshot taken by DoBackupInstanceData and used by DoRestoreInstanceData; null means no
		/// backup is pending.
		/// </summary>
		private MyData? backup;
		/// <summary>
		/// All of this class's own saved state lives in this struct, so one assignment copies every
		/// field at once; its members are two strings and an int, so a copy shares nothing
		/// changeable with the original.
		/// </summary>
		private MyData current;

		#endregion

		#region XML Serializable

		protected override void DoReadXml(XElement element)
		{
			// The base class reads its own elements first; the three values below are then read
			// from the same element.
			base.DoReadXml(element);

			current.Name = element.GetStringValue("Name");
			// A missing FormFilter is stored as empty, matching what the FormFilter getter and
			// setter keep; TopRecordsLimit falls back to the 0 passed as its default.
			current.FormFilter = element.GetStringValue("FormFilter") ?? "";
			current.TopRecordsLimit = element.GetIntValue("TopRecordsLimit", 0);
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);

			writer.WriteElementString("Name", current.Name);
			writer.WriteElementString("FormFilter", current.FormFilter);
			writer.WriteElementInt("TopRecordsLimit", current.TopRecordsLimit);
		}

		#endregion

		#region Entity Overrides

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);

			IntelliScanGrid intelliscanGridView = source as IntelliScanGrid;
			if (intelliscanGridView != null)
			{
				// Struct assignment copies Name, FormFilter and TopRecordsLimit together; a source
				// of another type leaves them as they were after the base copy.
				current = intelliscanGridView.current;
			}
		}

		/// <summary>
		/// Copies display settings into another IntelliScan grid and replaces its columns and
		/// indicators with new objects; any other view type is ignored. Name and TopRecordsLimit
		/// are not among the values set here, and the target's Updated gets the current time
		/// instead of this grid's value.
		/// </summary>
		public void CopyTo(IView view)
		{
			IntelliScanGrid target = view as IntelliScanGrid;
			if (target != null)
			{
				target.Duration = this.Duration;
				target.Flags = this.Flags;
				target.Periods = this.Periods;
				target.TemplateUpdated = this.TemplateUpdated;
				target.Updated = DateTime.Now;
				target.ShowFilter = this.ShowFilter;
				target.FormFilter = this.FormFilter;
				target.FontDescriptor = this.FontDescriptor;
				target.BackgroundColor = this.BackgroundColor;
				// Both clone helpers clear the target first, so calling CopyTo again replaces the
				// target's columns and indicators instead of appending to them.
				CloneColumns(view as IntelliScanGrid);
				CloneIndicators(view as IntelliScanGrid);
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			current.Name = string.Empty;
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();

			// Copies the whole struct, so later edits through the setters do not reach the
			// snapshot.
			backup = current;
		}

		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();

			backup = null;
		}

		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();

			// Needs a preceding DoBackupInstanceData; with no snapshot, backup.Value throws
			// InvalidOperationException. Clearing it afterwards means one backup is restored only
			// once.
			current = backup.Value;
			backup = null;
		}

		protected override void Validate()
		{
			base.Validate();
		}

		#endregion

		#region Public Properties

		public string Name
		{
			get
			{
				// Reading never returns null: a null name, such as one left by XML reading, is
				// replaced with empty on the first read.
				if (current.Name == null)
				{
					current.Name = string.Empty;
				}

				return current.Name;
			}

			set
			{
				// The comparison uses the stored value, so assigning the same string raises no
				// notifications; a null is stored as empty between the two notifications.
				if (value != current.Name)
				{
					NotifyPropertyChanging("Name");
					current.Name = (value != null ? value : string.Empty);
					NotifyPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// The scan's own settings, those CopyTo takes besides the columns, as one value a template
		/// takes from the scan it is saved from.
		/// </summary>
		public (bool ShowFilter, string FormFilter, string FontDescriptor) ScanSettings
		{
			// Reading and writing go through the individual properties, so FormFilter's setter
			// still applies its null-to-empty rule and notifications, and the other two follow
			// their own setters.
			get => (ShowFilter, FormFilter, FontDescriptor);
			set { ShowFilter = value.ShowFilter; FormFilter = value.FormFilter; FontDescriptor = value.FontDescriptor; }
		}

		public string FormFilter
		{
			// Never returns null, whatever was stored.
			get { return current.FormFilter ?? ""; }

			set
			{
				if (current.FormFilter != value)
				{
					NotifyPropertyChanging("FormFilter");
					current.FormFilter = value ?? "";
					NotifyPropertyChanged("FormFilter");
				}
			}
		}

		public int TopRecordsLimit
		{
			get { return current.TopRecordsLimit; }
			set
			{
				// No range check is made, so zero and negative values are stored as given; only a
				// real change raises notifications.
				if (current.TopRecordsLimit != value)
				{
					NotifyPropertyChanging("TopRecordsLimit");
					current.TopRecordsLimit = value;
					NotifyPropertyChanged("TopRecordsLimit");
				}
			}
		}

		#endregion

		#region IntelliScanGrid specific

		/// <summary>
		/// Rebuilds the target's column list from this grid's columns. Each copy is filled between
		/// BeginConstructing and EndConstructing and is added to the target only after
		/// EndConstructing.
		/// </summary>
		private void CloneColumns(IGridView to)
		{
			{
				to.ClearColumns();
				foreach (Column column in this.GetColumns())
				{
					Column newColumn = new Column();
					newColumn.BeginConstructing();
					newColumn.Filter = column.Filter;
					newColumn.Flags = column.Flags;
					newColumn.Formula = column.Formula;
					newColumn.Heading = column.Heading;
					newColumn.ItemKey = column.ItemKey;
					newColumn.Ordinal = column.Ordinal;
					newColumn.SortOrder = column.SortOrder;
					newColumn.Style = column.Style;
					// The new column gets the current time instead of the source column's
					// timestamp, unlike the indicator copies below.
					newColumn.Updated = DateTime.Now;
					newColumn.Width = column.Width;
					newColumn.EndConstructing();
					to.AddColumn(newColumn);
				}
			}
		}

		/// <summary>
		/// Replaces the target's indicators with copies of this grid's. Each copy keeps the source
		/// ID, CopyId and Updated values, so a copy and its source share identifiers.
		/// </summary>
		private void CloneIndicators(IntelliScanGrid view)
		{
			if (this != null)
			{
				view.ClearIndicators();
				foreach (Indicator indicator in this.GetIndicators())
				{
					Indicator newIndicator = new Indicator();
					newIndicator.BeginConstructing();
					newIndicator.ID = indicator.ID;
					newIndicator.Abbreviation = indicator.Abbreviation;
					newIndicator.CopyId = indicator.CopyId;
					newIndicator.Axis = indicator.Axis;
					newIndicator.Description = indicator.Description;
					newIndicator.GroupColumns = indicator.GroupColumns;
					newIndicator.Duration = indicator.Duration;
					newIndicator.Flags = indicator.Flags;
					newIndicator.Formula = indicator.Formula;
					newIndicator.GroupOrdinal = indicator.GroupOrdinal;
					newIndicator.GroupType = indicator.GroupType;
					newIndicator.LookbackPeriods = indicator.LookbackPeriods;
					newIndicator.Name = indicator.Name;
					newIndicator.Region = indicator.Region;
					newIndicator.ShowArrows = indicator.ShowArrows;
					newIndicator.ShowGridValues = indicator.ShowGridValues;
					newIndicator.TrendLength = indicator.TrendLength;
					newIndicator.Sensitivity = indicator.Sensitivity;
					newIndicator.AllowOverlap = indicator.AllowOverlap;
					newIndicator.DetectionThreshold = indicator.DetectionThreshold;
					newIndicator.StartInConfirmation = indicator.StartInConfirmation;
					newIndicator.RSICriteria = indicator.RSICriteria;
					newIndicator.RSILevel = indicator.RSILevel;
					newIndicator.TripleCrossCriteria = indicator.TripleCrossCriteria;
					newIndicator.DaysInTrend = indicator.DaysInTrend;
					newIndicator.WeakConfirmCriteria = indicator.WeakConfirmCriteria;
					newIndicator.CheckTrendDays = indicator.CheckTrendDays;
					newIndicator.BreakDetectionDays = indicator.BreakDetectionDays;
					newIndicator.PositionCriteria = indicator.PositionCriteria;
					newIndicator.PositionX = indicator.PositionX;
					newIndicator.PositionY = indicator.PositionY;
					newIndicator.SizeCriteria = indicator.SizeCriteria;
					newIndicator.InDashboard = indicator.InDashboard;
					newIndicator.ConfirmationLines = indicator.ConfirmationLines;
					newIndicator.MaxScaleLimit = indicator.MaxScaleLimit;
					newIndicator.MinScaleLimit = indicator.MinScaleLimit;
					newIndicator.Label = indicator.Label;
					newIndicator.AllowedPatternFlags = indicator.AllowedPatternFlags;
					newIndicator.ShowHistoricalTrends = indicator.ShowHistoricalTrends;
					newIndicator.ShowStopLevel = indicator.ShowStopLevel;
					newIndicator.Updated = indicator.Updated;
					newIndicator.AllowedItemsFlags = indicator.AllowedItemsFlags;

					// Items and parameters are attached while the new indicator is still under
					// construction, before EndConstructing and before it joins the target.
					CloneIndicatorItems(indicator, newIndicator);
					CloneIndicatorParameters(indicator, newIndicator);

					newIndicator.EndConstructing();
					view.AddIndicator(newIndicator);
				}
			}
		}

		/// <summary>
		/// Clears the destination indicator's items, then adds a field-by-field copy of each source
		/// item, keeping its ID and IndicatorId.
		/// </summary>
		private void CloneIndicatorItems(Indicator from, Indicator to)
		{
			to.ClearIndicatorItems();
			foreach (IndicatorItem indicatorItem in from.GetIndicatorItems())
			{
				IndicatorItem newIndicatorItem = new IndicatorItem();
				newIndicatorItem.BeginConstructing();
				newIndicatorItem.Abbreviation = indicatorItem.Abbreviation;
				newIndicatorItem.ConstantValue = indicatorItem.ConstantValue;
				newIndicatorItem.EditAsType = indicatorItem.EditAsType;
				newIndicatorItem.Flags = indicatorItem.Flags;
				newIndicatorItem.Format = indicatorItem.Format;
				newIndicatorItem.Heading = indicatorItem.Heading;
				newIndicatorItem.ID = indicatorItem.ID;
				newIndicatorItem.IndicatorId = indicatorItem.IndicatorId;
				newIndicatorItem.Label = indicatorItem.Label;
				newIndicatorItem.Name = indicatorItem.Name;
				newIndicatorItem.Ordinal = indicatorItem.Ordinal;
				newIndicatorItem.SeriesIndex = indicatorItem.SeriesIndex;
				newIndicatorItem.Updated = indicatorItem.Updated;
				newIndicatorItem.Include = indicatorItem.Include;
				newIndicatorItem.EndConstructing();

				to.AddIndicatorItem(newIndicatorItem);
			}
		}

		private void CloneIndicatorParameters(Indicator from, Indicator to)
		{
			// Same pattern as the items: clear first, then copy each parameter, including its min
			// and max range.
			to.ClearIndicatorParameters();
			foreach (IndicatorParameter indicatorParameter in from.GetIndicatorParameters())
			{
				IndicatorParameter newIndicatorParameter = new IndicatorParameter();
				newIndicatorParameter.BeginConstructing();
				newIndicatorParameter.ID = indicatorParameter.ID;
				newIndicatorParameter.IndicatorId = indicatorParameter.IndicatorId;
				newIndicatorParameter.Name = indicatorParameter.Name;
				newIndicatorParameter.ParameterValue = indicatorParameter.ParameterValue;
				newIndicatorParameter.Updated = indicatorParameter.Updated;
				newIndicatorParameter.ParameterMin = indicatorParameter.ParameterMin;
				newIndicatorParameter.ParameterMax = indicatorParameter.ParameterMax;
				newIndicatorParameter.EndConstructing();

				to.AddIndicatorParameter(newIndicatorParameter);
			}
		}


		#region IIntellScanGridTemplateView

		/// <summary>
		/// Both lists start empty, so readers can enumerate them without a null check; this class
		/// does not write them to XML.
		/// </summary>
		public List<ComplexMarket> UnlicensedMarkets { get; set; } = new List<ComplexMarket>();

		public List<Symbol> InvalidSymbols { get; set; } = new List<Symbol>();

		#endregion IIntellScanGridTemplateView

		/// <summary>
		/// The name the grid's layout was set up under (the IntelliScan tab's title); not saved.
		/// </summary>
		public string LayoutCreator { get; private set; }

		public void SetCreatorOfCurrentGridlayout(string creator) => LayoutCreator = creator;

		/// <summary>
		/// Whether the grid was set up as an empty IntelliScan (without a scan); not saved.
		/// </summary>
		public bool IsEmptyGrid { get; private set; }

		public void SetIfEmptyGrid(bool isEmpty) => IsEmptyGrid = isEmpty;

		/// <summary>
		/// Not part of the XML written by this class.
		/// </summary>
		public GridFilterData RecordFilter { get; set; }

		/// <summary>Deserializes the record filters from the columns filters.</summary>
		/// <returns>List of filters.</returns>
		public IEnumerable<GridFilterItem> GetRecordFilters()
		{
			// ToList makes the lazy parsing below run now, so malformed filter XML fails during
			// this call and not when the result is enumerated later.
			return GetColumns().SelectMany(x => DeserializeFieldFilter(x.ItemKey, x.Filter)).WhereAssigned().ToList();
		}

		/// <summary>
		/// Turns one column's filter XML into items for that column's ItemKey, looking only at
		/// direct children of the root. A Group whose LogicalOperator is exactly And contributes
		/// its non-Group children, any other Group is skipped whole, and every other child is
		/// parsed on its own. For example, a root holding an Equals element and an Or group yields
		/// only the Equals item.
		/// </summary>
		private static IEnumerable<GridFilterItem> DeserializeFieldFilter(string field, string filter)
		{
			// A filter judged empty yields nothing and is never parsed.
			if (filter.IsEmpty())
			{
				yield break;
			}

			XDocument doc = XDocument.Parse(filter);
			foreach (XElement element in doc.Root.Elements())
			{
				if (element.Name.LocalName.IsSame("Group"))
				{
					if (element.Attribute("LogicalOperator").Value == "And")
					{
						// Groups nested inside an And group are dropped, not walked.
						var elements = element.Elements().Where(x => x.Name.LocalName != "Group");
						foreach (XElement child in elements)
						{
							GridFilterItem item = DeserializeSingleFilter(field, child);
							if (item != null)
							{
								yield return item;
							}
						}
					}

					continue;
				}

				GridFilterItem matchValue = DeserializeSingleFilter(field, element);
				if (matchValue != null)
				{
					yield return matchValue;
				}
			}

			yield break;
		}

		private static GridFilterItem DeserializeSingleFilter(string field, XElement element)
		{
			GridFilterOperator op;
			// The element's local name must be the name of a GridFilterOperator member; an unknown
			// name gives null, which the callers skip.
			if (!Enum.TryParse<GridFilterOperator>(element.Name.LocalName, out op))
			{
				return null;
			}

			object matchValue = element.Value;
			// Special values replace the operator only on an Equals element: an Equals element
			// whose text is Top10 becomes Top with the value 10, while any other operator element
			// keeps its text as the match value.
			var (operation, value) = SpecialValue(element.Value);
			if (op == GridFilterOperator.Equals && operation != GridFilterOperator.None)
			{
				op = operation;
				matchValue = value;
			}

			return new GridFilterItem(field, op, matchValue);
		}

		/// <summary>
		/// Maps four named values to a ranked operator and a count of 10. With no match,
		/// FirstOrDefault returns the default tuple, whose operator is the enum's default value and
		/// whose count is 0.
		/// </summary>
		private static (GridFilterOperator Operator, int Value) SpecialValue(string value)
		{
			return new[]
			{
				("Top10", (GridFilterOperator.Top, 10)),
				("Bottom10", (GridFilterOperator.Bottom, 10)),
				
				("Top10Percentage", (GridFilterOperator.TopPercentile, 10)),
				("Bottom10Percentage", (GridFilterOperator.BottomPercentile, 10))
			}.FirstOrDefault(x => x.Item1.IsSame(value)).Item2;
		}

		/// <summary>
		/// Does this view match the given view when it is compared to the template?
		/// </summary>
		/// <param name="view">The view to match.</param>
		/// <returns>True if they match, false otherwise.</returns>
		public override bool MatchesTemplate(View view)
		{
			bool match = false;

			// Any other view type fails before the base comparison runs.
			if (view is IntelliScanGrid)
			{
				match = base.MatchesTemplate(view);
			}

			return match;
		}

		#endregion IntelliScanGrid specific

		/// <summary>
		/// A struct, so backup, restore and DoCopy are plain value assignments.
		/// </summary>
		private struct MyData
		{
			public string Name { get; set; }
			public string FormFilter { get; set; }
			public int TopRecordsLimit { get; set; }
		}
	}
}
