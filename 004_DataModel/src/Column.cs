/*
 * Holds one grid column's settings as a record that can be saved to and loaded from XML,
 * snapshotted and rolled back, copied from another column, and compared against a template list.
 * The saved and copied values sit in the private MyData struct held in current, so DoCopy,
 * DoBackupInstanceData and DoRestoreInstanceData each move the whole record with one struct
 * assignment. Setters raise NotifyPropertyChanging and NotifyPropertyChanged around a write only
 * when the value differs. ColumnsMatchTemplate sorts two column lists by ItemKey, compares them
 * pair by pair and logs each differing field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace DataModel
{
[Serializable]
public class Column
	:
		Entity
{
	#region Members

	/// <summary>
	/// Holds the snapshot between a backup and its clear or restore; null when none is held.
	/// </summary>
	private Nullable<MyData> backup;
	private MyData current;

	#endregion

	#region Constructors

	public Column()
	{
		SortOrder = -1;
		SeriesIndex = -1;
	}
		
	public Column(Column source)
	{
		Copy(source);
	}

  #endregion

  #region Entity Overrides

  /// <summary>
  /// Missing elements fall back to the defaults given here, which differ from InitializeData for
  /// some fields: a missing Ordinal, SortOrder or Width reads as 0 where a fresh record has -1.
  /// SummaryLines is never read.
  /// </summary>
  protected override void DoReadXml(XElement element)
  {
		base.DoReadXml(element);
		
		current.ItemKey = element.GetStringValue("ItemKey");
		current.Ordinal = element.GetIntValue("Ordinal", 0);
		current.Style = element.GetStringValue("Style");
		current.Filter = element.GetStringValue("Filter");
		current.Heading = element.GetStringValue("Heading");
		current.Formula = element.GetStringValue("Formula");
		current.Flags = element.GetIntValue("Flags", 0);
		current.SortOrder = element.GetIntValue("SortOrder", 0);
		current.Width = element.GetIntValue("Width", 0);
		current.SeriesIndex = element.GetIntValue("SeriesIndex", -1);
		current.OnlyAsSupplimentary = element.GetBoolValue("OnlyAsSupplimentary", false);
	}

	/// <summary>
	/// Writes the element names DoReadXml reads, so the two must change together. Style, Filter and
	/// Formula go through WriteCDataElement and the rest as plain elements. SummaryLines is not
	/// written.
	/// </summary>
	protected override void DoWriteXml(XmlWriter writer)
	{
		base.DoWriteXml(writer);
		
		writer.WriteElementString("ItemKey", current.ItemKey);
		writer.WriteElementInt("Ordinal", current.Ordinal);
		writer.WriteCDataElement("Style", current.Style);
		writer.WriteCDataElement("Filter", current.Filter);
		writer.WriteElementString("Heading", current.Heading);
		writer.WriteCDataElement("Formula", current.Formula);
		writer.WriteElementInt("Flags", current.Flags);
		writer.WriteElementInt("SortOrder", current.SortOrder);
		writer.WriteElementInt("Width", current.Width);
		writer.WriteElementInt("SeriesIndex", current.SeriesIndex);
		writer.WriteElementBool("OnlyAsSupplimentary", current.OnlyAsSupplimentary);
	}

	/// <summary>
	/// One struct assignment copies every MyData field, SummaryLines included. A source of another
	/// Entity type copies only base state. IndicatorCode, ViewId, HistoryGrid and DataKey are
	/// outside current and are not copied.
	/// </summary>
	protected override void DoCopy(Entity source)
  {
		base.DoCopy(source);
		
		var c = source as Column;
		
		if (c != null)
		{
			current = c.current;
		}
	}

	/// <summary>
	/// Equality is by reference, so two columns with identical settings are not equal;
	/// ColumnsMatchTemplate is where settings are compared field by field.
	/// </summary>
	public override bool Equals(object obj)
	{
		return ReferenceEquals(this, obj);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	#endregion

	#region State Data Interactions

	protected override void InitializeData()
	{
		base.InitializeData();
		
		current.ItemKey = string.Empty;
		current.Ordinal = -1;
		current.Style = string.Empty;
		current.Filter = string.Empty;
		current.Heading = string.Empty;
		current.Formula = string.Empty;
		current.Flags = 0;
		current.SortOrder = -1;
		current.Width = -1;
	}
		
	/// <summary>
	/// MyData holds only value types and strings, which cannot change in place, so later edits to
	/// current never reach the snapshot.
	/// </summary>
	protected override void DoBackupInstanceData()
	{
		base.DoBackupInstanceData();
		backup = current;
	}
		
	protected override void DoClearBackupData()
	{
		base.DoClearBackupData();
		backup = null;
	}
		
	/// <summary>
	/// Must follow DoBackupInstanceData: with no snapshot held, backup.Value throws
	/// InvalidOperationException.
	/// </summary>
	protected override void DoRestoreInstanceData()
	{
		base.DoRestoreInstanceData();
		current = backup.Value;
		backup = null;
	}
		
	protected override void Validate()
	{
		base.Validate();
	}

	#endregion

	#region Properties

	/// <summary>
	/// The string properties share one pattern: the getter turns a null field into an empty string
	/// and stores it back into current, and the setter saves null as empty. Notifications fire only
	/// on a real change, so setting "x" twice notifies once.
	/// </summary>
	public string ItemKey
	{
		get { if (current.ItemKey == null) { current.ItemKey = string.Empty; } return current.ItemKey; }

		set
		{
			if (value == null && !ItemKey.Equals(string.Empty))
			{
				NotifyPropertyChanging("ItemKey");
				current.ItemKey = string.Empty;
				NotifyPropertyChanged("ItemKey");
				return;
			}
			
			if (value != null && !value.Equals(ItemKey))
			{
				NotifyPropertyChanging("ItemKey");
				current.ItemKey = value;
				NotifyPropertyChanged("ItemKey");
			}
		}
	}

	public int Ordinal
	{
		get { return current.Ordinal; }
		
		set
		{
			if (!value.Equals(Ordinal))
			{
				NotifyPropertyChanging("Ordinal");
				current.Ordinal = value;
				NotifyPropertyChanged("Ordinal");
			}
		}
	}

	public string Style
	{
		get { if (current.Style == null) { current.Style = string.Empty; } return current.Style; }
		
		set
		{
			if (value == null && !Style.Equals(string.Empty))
			{
				NotifyPropertyChanging("Style");
				current.Style = string.Empty;
				NotifyPropertyChanged("Style");
				return;
			}
			
			if (value != null && !value.Equals(Style))
			{
				NotifyPropertyChanging("Style");
				current.Style = value;
				NotifyPropertyChanged("Style");
			}
		}
	}

	public string Filter
	{
		get { if (current.Filter == null) { current.Filter = string.Empty; } return current.Filter; }
		
		set
		{
			if (value == null && !Filter.Equals(string.Empty))
			{
				NotifyPropertyChanging("Filter");
				current.Filter = string.Empty;
				NotifyPropertyChanged("Filter");
				return;
			}
			
			if (value != null && !value.Equals(Filter))
			{
				NotifyPropertyChanging("Filter");
				current.Filter = value;
				NotifyPropertyChanged("Filter");
			}
		}
	}

	public string Heading
	{
		get { if (current.Heading == null) { current.Heading = string.Empty; } return current.Heading; }
		
		set
		{
			if (value == null && !Heading.Equals(string.Empty))
			{
				NotifyPropertyChanging("Heading");
				current.Heading = string.Empty;
				NotifyPropertyChanged("Heading");
				return;
			}
			
			if (!Heading.Equals(value))
			{
				NotifyPropertyChanging("Heading");
				current.Heading = value;
				NotifyPropertyChanged("Heading");
			}
		}
	}

	public string Formula
	{
		get { if (current.Formula == null) { current.Formula = string.Empty; } return current.Formula; }
		
		set
		{
			if (value == null && !Formula.Equals(string.Empty))
			{
				NotifyPropertyChanging("Formula");
				current.Formula = string.Empty;
				NotifyPropertyChanged("Formula");
				return;
			}
			
			if (value != null && !value.Equals(Formula))
			{
				NotifyPropertyChanging("Formula");
				current.Formula = value;
				NotifyPropertyChanged("Formula");
			}
		}
	}

	public int Flags
	{
		get { return current.Flags; }
		
		set
		{
			if (!value.Equals(Flags))
			{
				NotifyPropertyChanging("Flags");
				current.Flags = value;
				NotifyPropertyChanged("Flags");
			}
		}
	}

	public int SortOrder
	{
		get { return current.SortOrder; }
		
		set
		{
			if (!value.Equals(current.SortOrder))
			{
				NotifyPropertyChanging("SortOrder");
				current.SortOrder = value;
				NotifyPropertyChanged("SortOrder");
			}
		}
	}

	public int Width
	{
		get { return current.Width; }
		set
		{
			if (!value.Equals(Width))
			{
				NotifyPropertyChanging("Width");
				current.Width = value;
				NotifyPropertyChanged("Width");
			}
		}
	}

	#endregion

	/// <summary>
	/// The indicator series the column shows; -1 for the item's own series.
	/// </summary>
	public int SeriesIndex
	{
		get { return current.SeriesIndex; }
		// SetWithNotification takes a ref, which a property cannot supply; this is why
		// SeriesIndex, OnlyAsSupplimentary and SummaryLines are plain fields in MyData, and the
		// ref reaches the struct inside current because current is a field.
		set { SetWithNotification(ref current.SeriesIndex, value); }
	}

	/// <summary>
	/// The column only supplements another column's value and is not offered on its own.
	/// </summary>
	public bool OnlyAsSupplimentary
	{
		get { return current.OnlyAsSupplimentary; }
		set { SetWithNotification(ref current.OnlyAsSupplimentary, value); }
	}

	/// <summary>
	/// The number of summary lines the grid shows under the column (not saved).
	/// </summary>
	public int SummaryLines
	{
		get { return current.SummaryLines; }
		set { SetWithNotification(ref current.SummaryLines, value); }
	}

	/// <summary>
	/// The indicator code and the view a column is tied to while it belongs to a view; blank and -1 once
	/// it is the catalogue's own column.
	/// </summary>
	public string IndicatorCode { get; set; } = string.Empty;

	/// <summary>
	/// Like IndicatorCode, it is outside current, so it is not saved to XML, copied by DoCopy or
	/// rolled back by a restore; the same holds for HistoryGrid and DataKey.
	/// </summary>
	public long ViewId { get; set; } = -1;

	/// <summary>
	/// View state the display settings keep on a column they build (not saved): whether it is a
	/// history-grid column, and its data key.
	/// </summary>
	public bool HistoryGrid { get; set; }

	public string DataKey { get; set; }

	#region Flags related convenience properties

	/// <summary>
	/// The three flag properties each test one bit of Flags: 1 for IsVisible, 2 for IsPinned, 4 for
	/// IsDescending. Setters write through the Flags property, so the notification names Flags, and
	/// only when the bit changes. The result passes through a byte cast, so Flags ends up within 0
	/// to 255.
	/// </summary>
	public bool IsVisible
	{
		get { return Shared.Flags.GetFlag((uint)Flags, 1u); }
		
		set
		{
			if (Shared.Flags.FlagChanged((uint)Flags, 1u, value))
			{
				Flags = (byte)Shared.Flags.SetFlag((uint)Flags, 1u, value);
			}
		}
	}
		
	public bool IsPinned
	{
		get { return Shared.Flags.GetFlag((uint)Flags, 2u); }
		
		set
		{
			if (Shared.Flags.FlagChanged((uint)Flags, 2u, value))
			{
				Flags = (byte)Shared.Flags.SetFlag((uint)Flags, 2u, value);
			}
		}
	}
		
	public bool IsDescending
	{
		get { return Shared.Flags.GetFlag((uint)Flags, 4u); }
		
		set
		{
			if (Shared.Flags.FlagChanged((uint)Flags, 4u, value))
			{
				Flags = (byte)Shared.Flags.SetFlag((uint)Flags, 4u, value);
			}
		}
	}
		
	#endregion

	#region Public Methods

	public override string ToString()
	{
		return string.Format("{0} ({1}, {2})", base.ToString(), ItemKey, Ordinal);
	}
	
	#endregion

	#region Static Functions

	/// <summary>
	/// Both lists empty is a match and different counts fail at once. Otherwise both are sorted by
	/// ItemKey, so input order does not matter, and each pair is compared on ItemKey, Filter with
	/// line breaks ignored, Heading, Formula, Flags, Width, SortOrder and Ordinal; SeriesIndex,
	/// OnlyAsSupplimentary and SummaryLines play no part. OrderBy is stable, so columns sharing an
	/// ItemKey must appear in matching order in both lists.
	/// </summary>
	public static bool ColumnsMatchTemplate(ICollection<Column> columns, ICollection<Column> templateColumns)
	{
		if (templateColumns.Count == 0 && columns.Count == 0)
		{
			return true;
		}
		
		var matched = (templateColumns.Count == columns.Count);
		
		if (!matched)
		{
			Log.Diagnostics($"Column lists has different counts template: [{templateColumns.Count}], view: [{columns.Count}]");
		}
		
		if (matched)
		{
			var viewColumns = columns.OrderBy(x => x.ItemKey).ToList();
			var tempColumns = templateColumns.OrderBy(x => x.ItemKey).ToList();
			
			// SequenceEqual stops at the first pair the comparer rejects, so diagnostics cover
			// only the pairs up to that one.
			matched = viewColumns.SequenceEqual(
				tempColumns, (vc, tc) =>
				{
					var same = (tc.ItemKey == vc.ItemKey &&
									 StripLineBreaks(tc.Filter) == StripLineBreaks(vc.Filter) &&
									 tc.Heading == vc.Heading &&
									 tc.Formula == vc.Formula &&
									 tc.Flags == vc.Flags &&
									 tc.Width == vc.Width &&
									 tc.SortOrder == vc.SortOrder &&
									 tc.Ordinal == vc.Ordinal);

					if (tc.ItemKey != vc.ItemKey) { Log.Diagnostics($"Column is NOT the same ItemKey: [{tc.ItemKey}] != [{vc.ItemKey}]"); }
					if (tc.Filter != vc.Filter) { Log.Diagnostics($"Column is NOT the same Filter: [{tc.Filter}] != [{vc.Filter}]"); }
					if (tc.Heading != vc.Heading) { Log.Diagnostics($"Column is NOT the same Heading: [{tc.Heading}] != [{vc.Heading}]"); }
					if (tc.Formula != vc.Formula) { Log.Diagnostics($"Column is NOT the same Formula: [{tc.Formula}] != [{vc.Formula}]"); }
					if (tc.Flags != vc.Flags) { Log.Diagnostics($"Column is NOT the same Flags: [{tc.Flags}] != [{vc.Flags}]"); }
					if (tc.Width != vc.Width) { Log.Diagnostics($"Column is NOT the same Width: [{tc.Width}] != [{vc.Width}]"); }
					if (tc.SortOrder != vc.SortOrder) { Log.Diagnostics($"Column is NOT the same SortOrder: [{tc.SortOrder}] != [{vc.SortOrder}]"); }
					if (tc.Ordinal != vc.Ordinal) { Log.Diagnostics($"Column is NOT the same Ordinal: [{tc.Ordinal}] != [{vc.Ordinal}]"); }
					
					// Style is checked only once every other field matches, and only when both
					// sides have a value by HasValue: a Style set on one side alone still matches,
					// while "bold" against "italic" does not.
					if (same)
					{
						same = !vc.Style.HasValue() || !tc.Style.HasValue() || (tc.Style == vc.Style);
						if (!same) { Log.Diagnostics($"Column is NOT the same (Style: [{tc.Style}] != [{vc.Style}])"); }
					}
					
					return same;
				});
		}
		
		return matched;
	}
	
	/// <summary>
	/// Drops every carriage return and line feed and keeps all other characters in order; null
	/// counts as empty. Example: a, CR, LF, b becomes "ab", so a filter saved with Windows line
	/// breaks equals the same filter with Unix ones.
	/// </summary>
	internal static string StripLineBreaks(string s)
	{
		var sb = new StringBuilder();
		var input = s ?? "";
		
		for (var i = 0; i < input.Length; i++)
		{
			var ch = input[i];
			
			if (ch == '\n' || ch == '\r')
			{
				continue;
			}
			
			sb.Append(ch);
		}
		
		return sb.ToString();
	}
	#endregion

	#region MyData

	/// <summary>
	/// A field added here takes part in copy and rollback at once, but it is saved only if
	/// DoReadXml and DoWriteXml are extended too.
	/// </summary>
	private struct MyData
	{
		public string ItemKey { get; set; }
		public int Ordinal { get; set; }
		public string Style { get; set; }
		public string Filter { get; set; }
		public string Heading { get; set; }
		public string Formula { get; set; }
		public int Flags { get; set; }
		public int SortOrder { get; set; }
		public int SeriesIndex;
		public bool OnlyAsSupplimentary;
		public int SummaryLines;
		public int Width { get; set; }
	}
	#endregion
}
}
