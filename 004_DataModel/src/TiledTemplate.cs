/*
 * Keeps a tiled template's tile layout and the ordered GUID references to its child templates in
 * one struct, current, reading and writing them as XML and snapshotting them for edits. When the
 * saved layout text is missing or does not parse, the layout is derived from how many child
 * references were read. SetChildTemplateRefIds replaces both values at once, and
 * GetChildTemplateRefIds hands out a copy, so callers can't change the stored list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace DataModel
{
	[Serializable]
	public class TiledTemplate : TemplateBase
	{
		#region MyData

		/// <summary>
		/// Used to encapsulated all mutable data for this entity.
		/// </summary>
		private struct MyData
		{
			public TilesLayout Layout;
			public List<Guid> ChildTemplateRefIds;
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

		#region Public Constructors

		public TiledTemplate()
		{
		}

		#endregion

		#region IXmlReader

		/// <summary>
		/// The ID list is made new before reading, so repeated reads don't accumulate; Guid.Parse
		/// throws FormatException on malformed RefId text.
		/// </summary>
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);

			var layoutStr = XmlHelper.GetStringValue(element, "Layout");
			current.ChildTemplateRefIds = new List<Guid>();

			XmlHelper.ForEachItem(
				element,
				"ChildTemplateRefIds",
				"RefId",
				guid => { current.ChildTemplateRefIds.Add(Guid.Parse(guid.Value)); });

			// A stored layout name is used when it parses; otherwise the count decides, so six
			// child IDs give ThreeRowsTwoCols.
			if (layoutStr.HasValue()
			    && Enum.TryParse(layoutStr, out TilesLayout layout))
			{
				current.Layout = layout;
			}
			else
			{
				current.Layout = TilesLayoutUtils.FromCount(current.ChildTemplateRefIds.Count);
			}
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);

			// The layout is written as its enum name, which Enum.TryParse reads back.
			writer.WriteElementString("Layout", current.Layout.ToString());
			writer.WriteStartElement("ChildTemplateRefIds");
			foreach (var id in current.ChildTemplateRefIds)
				writer.WriteElementString("RefId", id.ToString());
			writer.WriteEndElement();
		}

		#endregion

		#region Object Overrides

		/// <summary>
		/// ToList gives this template its own list, so later edits to either template don't touch
		/// the other.
		/// </summary>
		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);

			if (source is TiledTemplate theSource)
			{
				// ReSharper disable once PossibleNullReferenceException
				current.ChildTemplateRefIds = theSource.current.ChildTemplateRefIds.ToList();
				current.Layout = theSource.current.Layout;
			}
		}

		#endregion

		#region IEditableEntity Overrides

		protected override void InitializeData()
		{
			base.InitializeData();

			current.ChildTemplateRefIds = new List<Guid>();
			current.Layout = TilesLayout.None;
		}

		/// <summary>
		/// The snapshot shares the ID list with current; SetChildTemplateRefIds replaces the list
		/// rather than changing it, so a restore still brings back the earlier IDs.
		/// </summary>
		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();

			this.backup = current;
		}

		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();

			backup = null;
		}

		/// <summary>
		/// Needs a backup from DoBackupInstanceData first: with backup null, Value throws
		/// InvalidOperationException.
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
		}

		#endregion

		#region Properties

		public TilesLayout Layout => current.Layout;

		#endregion

		#region Methods

		#region TiledTemplate

		/// <summary>
		/// Stores a copy of the sequence and the given layout, without checking one against the
		/// other and without change notifications.
		/// </summary>
		public void SetChildTemplateRefIds(IEnumerable<Guid> refId, TilesLayout layout)
		{
			this.current.ChildTemplateRefIds = refId.ToList();
			this.current.Layout = layout;
		}

		public IEnumerable<Guid> GetChildTemplateRefIds()
		{
			return current.ChildTemplateRefIds.ToList();
		}

		protected override void RefIdChanged(Guid newRefId)
		{
		}

		#endregion

		#endregion
	}
}
