/*
 * Holds one chart line: the chart it belongs to, a style string, a flag word whose lowest bit
 * marks visibility, and an item key. These are kept in a private struct that XML reading and
 * writing, copying and backup/restore move as one value. Style and ItemKey never read back as
 * null, though ItemKey starts null so that validation can tell an unset key from an empty one.
 * LinesMatchTemplate compares two line lists by item key, flags and style and logs every
 * difference it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;
using Utility.Logging;

namespace DataModel
{
	[Serializable]
	public class Line : Entity
	{
		#region Constructor

		public Line()
		{
		}
		#endregion

		#region Private variables

		private MyData? backup;
		private MyData current;

		#endregion
		#region XML Serializable

		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);

			current.ChartId = element.GetLongValue("ChartId", 0L);
			current.Style = element.GetStringValue("Style");
			current.Flags = element.GetIntValue("Flags", 0);
			current.ItemKey = element.GetStringValue("ItemKey");
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);
			writer.WriteElementLong("ChartId", current.ChartId);
			writer.WriteCDataElement("Style", current.Style);
			writer.WriteElementInt("Flags", current.Flags);
			writer.WriteElementString("ItemKey", current.ItemKey);
		}

		#endregion

		#region Entity Overrides

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);

			Line line = source as Line;
			if (line != null)
			{
				// Struct assignment copies all four values together.
				current = line.current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();
			current.ChartId = 0L;
			current.Style = string.Empty;
			current.Flags = 0;
			current.ItemKey = null;  // We're going to over-ride the default initialization to allow the currently
			// in-use value to be null, which we want to distinguish from an empty String
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();

			// Copies the struct, so later edits do not touch the snapshot.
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

			// Needs a preceding backup; with none, backup.Value throws InvalidOperationException.
			// The snapshot is cleared once used.
			current = backup.Value;
			backup = null;
		}

		protected override void Validate()
		{
			base.Validate();

			// Checks the stored field, not the property. Reading ItemKey replaces a stored null
			// with empty, so this check reports only while the key is still null from
			// initialization or XML reading and has not been read since.
			if (current.ItemKey == null)
			{
				NotifyErrorsChanged("IndictorItem", "Cannot be null!");
			}
		}

		#endregion

		#region Public Properties

		public long ChartId
		{
			get
			{
				return current.ChartId;
			}

			set
			{
				if (value != current.ChartId)
				{
					NotifyPropertyChanging("ChartId");
					current.ChartId = value;
					NotifyPropertyChanged("ChartId");
				}
			}
		}

		public string Style
		{
			get
			{
				// Turns a stored null into empty on read, so callers never see null.
				if (current.Style == null)
				{
					current.Style = string.Empty;
				}

				return current.Style;
			}

			set
			{
				// Null becomes an empty string. A null value when Style is already empty changes
				// nothing.
				if ((value == null) && (!Style.Equals(string.Empty)))
				{
					NotifyPropertyChanging("Style");
					current.Style = string.Empty;
					NotifyPropertyChanged("Style");
				}
				else if (value != null && !value.Equals(this.Style))
				{
					NotifyPropertyChanging("Style");
					current.Style = value;
					NotifyPropertyChanged("Style");
				}
			}
		}

		public int Flags
		{
			get
			{
				return current.Flags;
			}

			set
			{
				if (value != current.Flags)
				{
					NotifyPropertyChanging("Flags");
					current.Flags = value;
					NotifyPropertyChanged("Flags");
				}
			}
		}

		public string ItemKey
		{
			get
			{
				if (current.ItemKey == null)
				{
					current.ItemKey = string.Empty;
				}

				return current.ItemKey;
			}

			set
			{
				// Same null rule as Style: null with an already empty key changes nothing.
				if ((value == null) && (!ItemKey.Equals(string.Empty)))
				{
					NotifyPropertyChanging("ItemKey");
					current.ItemKey = string.Empty;
					NotifyPropertyChanged("ItemKey");
				}
				else if (value != null && !value.Equals(ItemKey))
				{
					NotifyPropertyChanging("ItemKey");
					current.ItemKey = value;
					NotifyPropertyChanged("ItemKey");
				}
			}
		}

		public bool IsVisible
		{
			get
			{
				// Visibility is the bit tested with the mask 1 in Flags.
				return Shared.Flags.GetFlag((uint)Flags, 1u);
			}

			set
			{
				// Flags is written only when that bit actually changes, so the Flags setter's
				// notifications fire at most once. The new word passes through a byte cast, so
				// only the low eight bits of Flags remain after visibility changes.
				if (Shared.Flags.FlagChanged((uint)Flags, 1u, value))
				{
					Flags = (byte)Shared.Flags.SetFlag((uint)Flags, 1u, value);
				}
			}
		}

		/// <summary>
		/// View state the chart's display settings keep on a line they build (not saved): a new
		/// line starts highlighted; its active colour and data key.
		/// </summary>
		public bool IsHighlighted { get; set; }

		public string ActiveColor { get; set; }

		public string DataKey { get; set; }
		#endregion
		#region Update from SICS
		public static bool LinesMatchTemplate(List<Line> lines, List<Line> templateLines)
		{
			// Lines are the same if they contain the same lines, compared in ItemKey order.
			if ((lines.Count == 0) && (templateLines.Count == 0))
			{
				return true;
			}

			// Lists of different lengths fail at once, after a diagnostic log entry.
			bool matched = (lines.Count == templateLines.Count);
			if (!matched)
			{
				Log.Diagnostics(string.Format("Lines has different counts View: [{0}], TemplateView: [{1}]", lines.Count, templateLines.Count));
			}

			if (matched)
			{
				// Both lists are sorted by ItemKey and compared pair by pair, and each mismatch of
				// key, flags or style is logged separately. OrderBy is stable, so lines sharing a
				// key stay in list order; two lists holding the same lines with a shared key in
				// different orders can be paired differently and fail.
				matched = lines.OrderBy(x => x.ItemKey).SequenceEqual(templateLines.OrderBy(x => x.ItemKey), (vl, tl) =>
				{
					// Style and ItemKey are read through their getters, so a null on one side
					// equals an empty string on the other.
					bool lineMatched = ((tl.ItemKey == vl.ItemKey) && (tl.Flags == vl.Flags) && (tl.Style == vl.Style));
					if (vl.ItemKey != tl.ItemKey)
					{
						Log.Diagnostics("Line is NOT the same (ItemKey: [" + tl.ItemKey + "] != [" + vl.ItemKey + "])");
					}

					if (vl.Flags != tl.Flags)
					{
						Log.Diagnostics(string.Format("Line is NOT the same (Flags: [{0}] != [{1}])", tl.Flags, vl.Flags));
					}

					if (vl.Style != tl.Style)
					{
						Log.Diagnostics("Line is NOT the same (Style: [" + tl.Style + "] != [" + vl.Style + "])");
					}

					return lineMatched;
				});
			}

			return matched;
		}

		/// <summary>Returns the textual representation of this object</summary>
		public override string ToString()
		{
			// For example, a visible line with key CLOSE gives the base text followed by (CLOSE,
			// Visible:True).
			return string.Format("{0} ({1}, Visible:{2})", base.ToString(), ItemKey, IsVisible);
		}

		#endregion Update from SICS

		/// <summary>
		/// A value type, so backup, restore and DoCopy are plain assignments; its strings are
		/// immutable, so copies share nothing changeable.
		/// </summary>
		private struct MyData
		{
			public long ChartId { get; set; }
			public string Style { get; set; }
			public int Flags { get; set; }
			public string ItemKey { get; set; }
		}
	}
}
