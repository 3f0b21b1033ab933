/*
 * Holds a chart's saved state in one struct, current: name, UI settings and layout text, title
 * flags, a custom-line color, a selected earning date kept as an integer key, and four lists of
 * lines, custom lines, annotations and risk-management tools. DoReadXml and DoWriteXml map that
 * struct to XML, DoBackupInstanceData and DoRestoreInstanceData snapshot it and bring it back
 * during edits, and CopyTo and CopyCustomLinesTo build fresh child objects on another chart.
 * AddLine and AddCustomLine give each added line an ID one past the largest held and stamp it with
 * this chart's ID. MatchesTemplate compares settings and lines to decide whether another chart
 * equals this one as a template.
 */
using Utility.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;
using Shared;

namespace DataModel
{
	[Serializable]
	public class Chart : TimeSeriesView, IChartTemplateView
	{
		#region MyData

		/// <summary>
		/// Every mutable value lives here, so one struct assignment copies, snapshots or restores
		/// it; the four lists are references, so a plain assignment shares them with the copy.
		/// </summary>
		private struct MyData
		{
			public string Name;

			public string UISettings;

			public int TitleFlags;

			public List<CustomLine> CustomLines;

			public List<Line> Lines;

			public List<Annotation> Annotations;

			public string Layout;

			/// <summary>
			/// Custom lines color (saved per chart rather than per line.)
			/// </summary>
			public string CustomLinesColor;

			/// <summary>
			/// Date key of the selected earning date; 0 means no date is selected.
			/// </summary>
			public int SelectedEarningDate;

			public List<RiskManagement> RiskManagementTools;
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// Backup data storage (used with editable objects).
		/// </summary>
		private MyData? backup;

		/// <summary>
		/// All current entity data.
		/// </summary>
		private MyData current;

		#endregion

		public event EventHandler OnBeforeSave;

		public Chart()
		{
		}

		#region IXmlReader

		/// <summary>
		/// Scalar fields are replaced, but the four lists are appended to, so they must already
		/// exist. Each child reads its own element with this chart passed in. A missing
		/// CustomLinesColor or Layout becomes an empty string.
		/// </summary>
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);

			current.Name = XmlHelper.GetStringValue(element, "Name");
			current.UISettings = XmlHelper.GetStringValue(element, "UISettings");
			current.TitleFlags = XmlHelper.GetIntValue(element, "TitleFlags", 0);
			current.CustomLinesColor = XmlHelper.GetStringValue(element, "CustomLinesColor") ?? "";
			current.SelectedEarningDate = XmlHelper.GetIntValue(element, "SelectedEarningDate", 0);

			XmlHelper.ForEachItem(element, "Lines", "Line", lineElement =>
			{
				var line = new Line();
				line.ReadXml(lineElement, this);

				current.Lines.Add(line);
			});

			XmlHelper.ForEachItem(element, "CustomLines", "CustomLine", customLineElement =>
			{
				var customLine = new CustomLine();
				customLine.ReadXml(customLineElement, this);

				current.CustomLines.Add(customLine);
			});

			XmlHelper.ForEachItem(element, "Annotations", "Annotation", customLineElement =>
			{
				var annotation = new Annotation();
				annotation.ReadXml(customLineElement, this);

				current.Annotations.Add(annotation);
			});

			XmlHelper.ForEachItem(element, "RiskManagementTools", "RiskManagement", rmElement =>
			{
			    var rm = new RiskManagement();
			    rm.ReadXml(rmElement, this);

			    current.RiskManagementTools.Add(rm);
			});

			current.Layout = XmlHelper.GetStringValue(element, "Layout") ?? "";
		}

		/// <summary>
		/// Writes the element names DoReadXml looks up, each list inside its wrapper with one child
		/// element per item; UISettings and Layout go out as CDATA, so markup inside them needs no
		/// escaping.
		/// </summary>
		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);

			writer.WriteElementString("Name", this.current.Name);
			writer.WriteStartElement("UISettings");
			writer.WriteCData(this.current.UISettings);
			writer.WriteEndElement();
			XmlHelper.WriteElementInt(writer, "TitleFlags", current.TitleFlags);
			writer.WriteElementString("CustomLinesColor", current.CustomLinesColor);
			XmlHelper.WriteElementInt(writer, "SelectedEarningDate", this.current.SelectedEarningDate);

			writer.WriteStartElement("Lines");
			foreach (var item in current.Lines)
			{
				writer.WriteStartElement("Line");
				item.WriteXml(writer);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteStartElement("CustomLines");
			foreach (var item in current.CustomLines)
			{
				writer.WriteStartElement("CustomLine");
				item.WriteXml(writer);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();


			writer.WriteStartElement("Annotations");
			foreach (var item in current.Annotations)
			{
				writer.WriteStartElement("Annotation");
				item.WriteXml(writer);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteStartElement("RiskManagementTools");
			foreach (var item in current.RiskManagementTools)
			{
				writer.WriteStartElement("RiskManagement");
				item.WriteXml(writer);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteStartElement("Layout");
			writer.WriteCData(current.Layout);
			writer.WriteEndElement();
		}

		#endregion

		#region Entity Object Overrides

		/// <summary>
		/// The struct assignment copies the scalars, but both charts then hold the same list
		/// instances, so a line added to one shows in the other.
		/// </summary>
		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);

			if (source is Chart theSource)
			{
				current = theSource.current;
			}
		}

		#endregion

		#region ChartView Overrides

		/// <summary>
		/// Copies display settings and lines onto another Chart; a view of any other type gets only
		/// the base copy. Name, custom lines, annotations and risk-management tools stay as they
		/// are on the target. EndConstructing runs in finally, so the target leaves constructing
		/// mode even if a setter throws.
		/// </summary>
		public override void CopyTo(IView view)
		{
			base.CopyTo(view);

			if (!(view is Chart chart))
				return;

			chart.BeginConstructing();
			try
			{
				chart.TitleFlags = TitleFlags;
				chart.UISettings = UISettings;
				chart.Layout = Layout;
				chart.BackgroundColor = BackgroundColor;
				chart.CustomLinesColor = CustomLinesColor;
				chart.SortIndex = SortIndex;
				chart.SelectedEarningDate = SelectedEarningDate;
				CloneLines(chart);
			}
			finally
			{
				chart.EndConstructing();
			}
		}

		/// <summary>
		/// Replaces the target's lines with new Line objects carrying only Flags, ItemKey and
		/// Style, stamped with the current time. AddLine then gives each one a fresh ID and the
		/// target's chart ID, so the two charts hold no Line objects in common.
		/// </summary>
		private void CloneLines(Chart chart)
		{
			chart.ClearLines();
			foreach (var line in GetLines())
			{
				var newLine = new Line();
				newLine.BeginConstructing();
				newLine.Flags = line.Flags;
				newLine.ItemKey = line.ItemKey;
				newLine.Style = line.Style;
				newLine.Updated = DateTime.Now;
				newLine.EndConstructing();
				chart.AddLine(newLine);
			}
		}

		#endregion

		#region IEditableEntity Overrides

		protected override void InitializeData()
		{
			base.InitializeData();

			current.Name = string.Empty;
			current.UISettings = string.Empty;
			current.TitleFlags = 0;
			current.CustomLines = new List<CustomLine>();
			current.Annotations = new List<Annotation>();
			current.Lines = new List<Line>();
			current.Layout = string.Empty;
			current.CustomLinesColor = "";
			current.SelectedEarningDate = 0;
			current.RiskManagementTools = new List<RiskManagement>();
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();

			// The snapshot holds its own lists, so lines added or removed in place are undone on
			// restore, as SetLines relies on.
			var data = current;
			data.CustomLines = new List<CustomLine>(current.CustomLines);
			data.Lines = new List<Line>(current.Lines);
			data.Annotations = new List<Annotation>(current.Annotations);
			data.RiskManagementTools = new List<RiskManagement>(current.RiskManagementTools);
			this.backup = data;
		}

		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();

			this.backup = null;
		}

		/// <summary>
		/// Needs a backup from DoBackupInstanceData first: with backup null, Value throws
		/// InvalidOperationException. The restored struct brings back the snapshot's own lists.
		/// </summary>
		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();

			// ReSharper disable once PossibleInvalidOperationException
			current = backup.Value;
			backup = null;
		}

		protected override void Validate()
		{
			base.Validate();

			this.ValidateCollection("CustomLine", current.CustomLines);
			this.ValidateCollection("Line", current.Lines);
			this.ValidateCollection("Annotation", current.Annotations);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns a new array on each call, so changing it leaves the chart's list untouched.
		/// </summary>
		public Line[] Lines => GetLines();

		public string UISettings
		{
			get
			{
				if (current.UISettings == null)
				{
					current.UISettings = string.Empty;
				}

				return current.UISettings;
			}
			set
			{
				// null clears a non-empty value to empty and notifies; null over an empty value,
				// or a value equal to the current one, changes nothing. For example, "a" followed
				// by null gives "".
				if (value == null && !UISettings.Equals(string.Empty))
				{
					NotifyPropertyChanging("UISettings");
					current.UISettings = string.Empty;
					NotifyPropertyChanged("UISettings");
					return;
				}
				if (value == null || value.Equals(UISettings)) return;

				NotifyPropertyChanging("UISettings");
				current.UISettings = value;
				NotifyPropertyChanged("UISettings");
			}
		}

		public string CustomLinesColor
		{
			get => current.CustomLinesColor ?? "";
			set
			{
				// The raw value is compared before trimming, so setting " Red " over "Red" still
				// raises both notifications, though the stored text stays "Red"; null is stored as
				// "".
				if (current.CustomLinesColor == value) return;

				NotifyPropertyChanging("CustomLinesColor");
				current.CustomLinesColor = value?.Trim() ?? "";
				NotifyPropertyChanged("CustomLinesColor");
			}
		}

		#region Annotations

		/// <summary>
		/// Raises no change notification, and does nothing when the list is null.
		/// </summary>
		public void ClearAnnotations() => current.Annotations?.Clear();

		#endregion

		/// <summary>
		/// Stored as an integer key made by ConvertDateToKey; key 0 stands for no date, so the
		/// getter returns null for it and setting null stores 0. Notifications fire only when the
		/// key changes.
		/// </summary>
		public DateTime? SelectedEarningDate
		{
			get
			{
				if (current.SelectedEarningDate != 0)
				{
					return ConvertKeyToDate(current.SelectedEarningDate);
				}
				return null;
			}
			set
			{
				var dateKey = value == null ? 0 : ConvertDateToKey((DateTime)value);

				if (current.SelectedEarningDate != dateKey)
				{
					NotifyPropertyChanging("SelectedEarningDate");
					current.SelectedEarningDate = dateKey;
					NotifyPropertyChanged("SelectedEarningDate");
				}
			}
		}

		/// <summary>
		/// Replaces the target's custom lines with field-by-field copies. AddCustomLine then gives
		/// each copy a new ID and overwrites the ChartId copied from the source with the target's
		/// ID.
		/// </summary>
		public void CopyCustomLinesTo(Chart newChart)
		{
			newChart.BeginConstructing();
			try
			{
				newChart.ClearCustomLines();
				foreach (var item in GetCustomLines())
				{
					var customLine = new CustomLine();
					customLine.BeginConstructing();
					customLine.DataPointDistanceX1 = item.DataPointDistanceX1;
					customLine.DataPointDistanceX2 = item.DataPointDistanceX2;
					customLine.DataPointX1 = item.DataPointX1;
					customLine.DataPointX2 = item.DataPointX2;
					customLine.Duration = item.Duration;
					customLine.IsSelected = item.IsSelected;
					customLine.LinkType = item.LinkType;
					customLine.Name = item.Name;

					customLine.ShowProfitCalc = item.ShowProfitCalc;
					customLine.ProfitCalcUnits = item.ProfitCalcUnits;
					customLine.ProfitCalcUnitsSelection = item.ProfitCalcUnitsSelection;
					customLine.IsProfitCalcUnitsLastEdit = item.IsProfitCalcUnitsLastEdit;

					customLine.Style = item.Style;
					customLine.Y1 = item.Y1;
					customLine.Y2 = item.Y2;
					customLine.Region = item.Region;
					customLine.Kind = item.Kind;
					customLine.ProfitCalcLeft = item.ProfitCalcLeft;
					customLine.ProfitCalcTop = item.ProfitCalcTop;
					customLine.ShowTargetShooter = item.ShowTargetShooter;

					customLine.UseDefaultColor = item.UseDefaultColor;
					customLine.UseDefaultThickness = item.UseDefaultThickness;
					customLine.ChartId = item.ChartId;
					customLine.EndConstructing();
					customLine.InitialAngle = item.InitialAngle;
					customLine.OriginalStartDate = item.OriginalStartDate;
					customLine.OriginalStartXDelta = item.OriginalStartXDelta;
					newChart.AddCustomLine(customLine);
				}
			}
			finally
			{
				newChart.EndConstructing();
			}
		}

		public string Layout
		{
			get => current.Layout;
			set => this.SetWithNotification(ref current.Layout, StringHelper.EmptyIfNull(value), "Layout");
		}

		#region Risk Management

		public RiskManagement[] GetRiskManagementTools()
		{
			return current.RiskManagementTools.ToArray();
		}

		public bool HasRiskManagementTools()
		{
			return current.RiskManagementTools.IsAny();
		}

		/// <summary>
		/// Takes a copy of the sequence, so later changes to the caller's collection don't reach
		/// the chart; IDs are kept as given, and no notification is raised.
		/// </summary>
		public void SetRiskManagementTools(IEnumerable<RiskManagement> tools)
		{
			current.RiskManagementTools = new List<RiskManagement>(tools);
		}

		/// <summary>
		/// Keeps an edited tool: one the chart holds is already up to date; any other is added.
		/// </summary>
		public void UpdateRiskManagement(RiskManagement tool)
		{
			if (!current.RiskManagementTools.Contains(tool))
				AddRiskManagementTool(tool);
		}

		/// <summary>
		/// The tool's Id becomes one more than the largest Id held, so tools 1, 2 and 5 give it 6.
		/// Any Id it already had is overwritten, and it is appended even if the same object is
		/// already in the list.
		/// </summary>
		public void AddRiskManagementTool(RiskManagement tool)
		{
			var id =
				current.RiskManagementTools
				.MaxOrDefault(x => x.Id);
			tool.Id = id + 1; // auto-increment

			current.RiskManagementTools.Add(tool);
		}

		public void RemoveRiskManagementTool(RiskManagement tool)
		{
			current.RiskManagementTools.Remove(tool);
		}

		#endregion

		public int TitleFlags
		{
			get => current.TitleFlags;
			set
			{
				if (value == current.TitleFlags)
					return;

				NotifyPropertyChanging("TitleFlags");
				current.TitleFlags = value;
				NotifyPropertyChanged("TitleFlags");
			}
		}

		/// <summary>
		/// The chart's own display settings, those CopyTo takes besides the lines, as one value a
		/// template takes from the chart it is saved from.
		/// </summary>
		public (int TitleFlags, string UISettings, string Layout, string CustomLinesColor) ChartSettings
		{
			get => (TitleFlags, UISettings, Layout, CustomLinesColor);
			set { TitleFlags = value.TitleFlags; UISettings = value.UISettings; Layout = value.Layout; CustomLinesColor = value.CustomLinesColor; }
		}

		/// <summary>
		/// Flags the UI sets on a chart it builds: Choice (false for a new chart, carried over when
		/// a chart is rebuilt from another) and IsFactual (false for a chart opened from a grid).
		/// Neither is saved.
		/// </summary>
		public bool Choice { get; set; }

		public bool IsFactual { get; private set; }

		public void SetIsFactual(bool isFactual) => IsFactual = isFactual;

		/// <summary>
		/// Takes the bar description (the display settings of a template's chart) onto this chart.
		/// </summary>
		public void SetBarDescription(Chart description) => description?.CopyTo(this);

		/// <summary>
		/// Tells the chart's listeners that any of its options may have changed.
		/// </summary>
		public void RefreshOptions() => NotifyPropertyChanged(string.Empty);

		public string Name
		{
			get
			{
				if (current.Name == null)
				{
					current.Name = string.Empty;
				}

				return current.Name;
			}
			set
			{
				if (value == null && !Name.Equals(string.Empty))
				{
					NotifyPropertyChanging("Name");
					current.Name = value;
					NotifyPropertyChanged("Name");
					return;
				}
				if (value == null || value.Equals(Name)) return;

				NotifyPropertyChanging("Name");
				current.Name = value;
				NotifyPropertyChanged("Name");
			}
		}

		#endregion

		#region Methods

		#region Lines

		public Line[] GetLines()
		{
			return current.Lines.ToArray();
		}

		/// <summary>
		/// Retrieves a single line with the specified item key.
		/// </summary>
		/// <param name="itemKey"></param>
		/// <returns></returns>
		public Line GetLine(string itemKey)
		{
			// First line whose ItemKey equals the key, or null if none matches; AddLine refuses a
			// second line with the same ItemKey.
			return current.Lines.FirstOrDefault(x => x.ItemKey == itemKey);
		}

		/// <summary>
		/// Sets the list of lines for this view.
		/// </summary>
		/// <param name="lines"></param>
		public bool SetLines(List<Line> lines)
		{
			// The reference check stops a caller passing the chart's own list, which Clear would
			// empty before the loop reads it. Each line goes through AddLine; at the first null or
			// duplicate-key line, RejectChanges is called and false returned without the Changed
			// notification. For keys A, B, A it stops at the second A.
			if (lines != null && !ReferenceEquals(current.Lines, lines))
			{
				NotifyPropertyChanging("Lines");
				current.Lines.Clear();
				foreach (var line in lines)
				{
					if (!AddLine(line))
					{
						this.RejectChanges();
						return false;
					}
				}
				NotifyPropertyChanged("Lines");

				return true;
			}

			return false;
		}

		/// <summary>
		/// SetId runs before Add, so the new line isn't counted in the maximum: lines with IDs 1
		/// and 4 give the new one ID 5. The line's own ID and ChartId are overwritten.
		/// </summary>
		public bool AddLine(Line line)
		{
			if (line == null)
				return false;

			if (!HasLine(line))
			{
				SetId(line);
				current.Lines.Add(line);
				return true;
			}
			return false;
		}

		public bool RemoveLine(Line line)
		{
			if (line == null)
				return false;

			// List Remove drops the first entry equal to the line by Equals, not by ItemKey as
			// HasLine matches.
			return current.Lines.Remove(line);
		}

		public bool HasLine(Line line)
		{
			// Matches by ItemKey rather than by identity; line must not be null.
			return current.Lines.Exists(l => l.ItemKey == line.ItemKey);
		}

		/// <summary>
		/// Returns true only when something was removed; raises no notification.
		/// </summary>
		public bool ClearLines()
		{
			if (current.Lines.Count > 0)
			{
				current.Lines.Clear();
				return true;
			}

			return false;
		}

		#endregion

		#region Custom Lines   

		public CustomLine[] GetCustomLines()
		{
			return current.CustomLines.ToArray();
		}

		#endregion

		#region Annotations 

		public Annotation[] GetAnnotations()
		{
			return current.Annotations.ToArray();
		}

		/// <summary>
		/// Replaces one region's annotations: with A and C in region 0 and B in region 1, passing
		/// [D] for region 0 leaves B, D, renumbered 1 and 2. The Region of the added annotations is
		/// not checked.
		/// </summary>
		public void SetRegionAnnotations(IEnumerable<Annotation> annotations, int region)
		{
			// remove all annotations for this region
			var forThisRegion = current.Annotations.Where(x => x.Region == region).ToList();
			foreach (var old in forThisRegion)
			{
				current.Annotations.Remove(old);
			}
			if (annotations != null)
			{
				current.Annotations.AddRange(annotations);
			}

			ReindexAnnotations();
		}

		/// <summary>
		/// Numbers all annotations from 1 in list order, so an ID is a position and shifts when
		/// earlier annotations are removed.
		/// </summary>
		private void ReindexAnnotations()
		{
			int id = 0;
			foreach (var a in current.Annotations)
			{
				a.Id = ++id;
			}
		}
		#endregion

		public CustomLine GetCustomLine(long id)
		{
			return current.CustomLines.FirstOrDefault(cl => cl.ID == id);
		}

		/// <summary>
		/// Follows SetLines: guard against the chart's own list, clear, then add each line. A line
		/// already added earlier in the input stops it, calls RejectChanges and returns false.
		/// Raises no change notification.
		/// </summary>
		public bool SetCustomLines(List<CustomLine> lines)
		{
			if (lines != null && !ReferenceEquals(current.CustomLines, lines))
			{
				current.CustomLines.Clear();
				foreach (var line in lines)
				{
					if (!AddCustomLine(line))
					{
						base.RejectChanges();
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Duplicates are found with List Contains, which uses Equals, unlike AddLine's ItemKey
		/// test.
		/// </summary>
		public bool AddCustomLine(CustomLine line)
		{
			if (!HasCustomLine(line))
			{
				SetId(line);
				current.CustomLines.Add(line);
				return true;
			}
			return false;
		}

		public bool HasCustomLine(CustomLine line)
		{
			return (line != null) && current.CustomLines.Contains(line);
		}

		public bool ClearCustomLines()
		{
			if (current.CustomLines.IsNone())
				return false;

			current.CustomLines.Clear();
			return true;
		}

		#endregion

		private long GetNextLineId()
		{
			return current.Lines.MaxOrDefault(l => l.ID) + 1;
		}

		/// <summary>
		/// Stamps the line with the next ID and this chart's ID, then calls AcceptChanges on the
		/// line.
		/// </summary>
		private void SetId(Line line)
		{
			line.ID = GetNextLineId();
			line.ChartId = ID;

			line.AcceptChanges();
		}

		/// <summary>
		/// 0L is the fallback when there are no custom lines, so the first one gets ID 1.
		/// </summary>
		private long GetNextCustomLineId()
		{
			return current.CustomLines.MaxOrDefault(cl => cl.ID, 0L) + 1;
		}

		private void SetId(CustomLine customLine)
		{
			customLine.ID = GetNextCustomLineId();
			customLine.ChartId = ID;

			customLine.AcceptChanges();
		}

		/// <summary>
		/// Raises OnBeforeSave with empty arguments; does nothing without subscribers.
		/// </summary>
		internal void BeforeSave()
		{
			OnBeforeSave?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Non-Chart views never match. Both field differences are logged whether or not the base
		/// check passed, and lines are compared through Line.LinesMatchTemplate only once the base
		/// check, color and layout all agree.
		/// </summary>
		public override bool MatchesTemplate(View view)
		{
			var matches = false;

			var chart = view as Chart;

			if (chart != null)
			{
				matches =
					base.MatchesTemplate(view)
					&& chart.current.CustomLinesColor == this.current.CustomLinesColor
					&& chart.current.Layout == this.current.Layout;

				if (chart.current.CustomLinesColor != this.current.CustomLinesColor)
					Log.Diagnostics("Chart is NOT the same (CustomLinesColor: [" + chart.current.CustomLinesColor + "] != [" + this.current.CustomLinesColor + "])");
				if (chart.current.Layout != this.current.Layout)
					Log.Diagnostics("Chart is NOT the same (Layout: [" + chart.current.Layout + "] != [" + this.current.Layout + "])");

				if (matches)
				{
					matches = Line.LinesMatchTemplate(this.current.Lines, chart.current.Lines);
				}
			}

			return matches;
		}
	}
}
