/*
 * Holds a group's name, description and GroupType, with XML, copy and memento steps that move one
 * struct, and derives category flags from GroupType. MappedGroupType is computed from the entity
 * ID, not from GroupType, through a fixed switch. The GroupType setter also raises changing and
 * changed notifications for MappedGroupType on every call.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;



namespace DataModel
{
	[Serializable]
	public class Group : Entity
	{
		public Group()
		{
		}
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			_current.Name = XmlHelper.GetStringValue(element, "Name");
			_current.Description = XmlHelper.GetStringValue(element, "Description");
			// GroupType is read back by name with GetEnumValue, matching the ToString form
			// DoWriteXml writes.
			_current.GroupType = XmlHelper.GetEnumValue<GroupType>(element, "GroupType");
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			// Do type first ...
			base.DoWriteXml(writer);

			// ... then the implemented fields ...
			writer.WriteElementString("Name", _current.Name);
			writer.WriteElementString("Description", _current.Description);
			// The enum is written by its member name, not its number.
			writer.WriteElementString("GroupType", _current.GroupType.ToString());

		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			var grp = source as Group;
			if (grp != null)
			{
				_current = grp._current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			_current.Name = string.Empty;
			_current.Description = string.Empty;
			_current.GroupType = GroupType.Unknown;
		}

		#region IMemento<Group> Members

		private MyData? _backup;

		private MyData _current;

		struct MyData
		{
			public string Name;
			public string Description;
			public GroupType GroupType;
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

		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();
			// Casting a null _backup throws InvalidOperationException, so a backup must be taken
			// first; it is cleared after the restore.
			_current = (MyData)_backup;
			_backup = null;
		}

		#endregion

		protected override void Validate()
		{
			base.Validate();
		}

		public string Name
		{
			get { return _current.Name.EmptyIfNull(); }
			set
			{
				SetWithNotification(ref _current.Name, value.EmptyIfNull(), "Name");
			}
		}

		public string Description
		{
			get { return _current.Description.EmptyIfNull(); }
			set
			{
				SetWithNotification(ref _current.Description, value.EmptyIfNull(), "Description");
			}
		}

		public GroupType GroupType
		{
			get { return _current.GroupType; }
			set
			{
                // These MappedGroupType notifications fire on every call, whatever
                // SetWithNotification does with an unchanged value.
                NotifyPropertyChanging("MappedGroupType");
                SetWithNotification(ref _current.GroupType, value, "GroupType");
                NotifyPropertyChanged("MappedGroupType");
			}
		}

        public int MappedGroupType
	    {
            get
            {
                // Recomputed from ID on each read; nothing is cached.
                return GetMappedGroupTypeFromId();
            }
	    }

		public int GetMappedGroupTypeFromId()
		{
		    // The ID, cast to int, is the input. A negative value, for example -5, is returned as
		    // it is.
		    int groupType = (int)ID;
			
			if (groupType < 0)
			{
			    return groupType;
			}
			
			// An ID equal to a listed GroupType value maps to a group-type value. Most map to the
			// same member; a MutualFund ID gives Funds and an Indices ID gives MutualFund. Any
			// other non-negative ID gives Unknown.
			switch (groupType)
			{
				case ((int)Shared.GroupType.Unknown):
			        return (int)Shared.GroupType.Unknown;
				case ((int)Shared.GroupType.Future):
			        return (int)Shared.GroupType.Future;
				case ((int)Shared.GroupType.Forex):
			        return (int)Shared.GroupType.Forex;
				case ((int)Shared.GroupType.USStock):
			        return (int)Shared.GroupType.USStock;
				case ((int)Shared.GroupType.InternationalStock):
			        return (int)Shared.GroupType.InternationalStock;
				case ((int)Shared.GroupType.MutualFund):
			        return (int)Shared.GroupType.Funds;
                case ((int)Shared.GroupType.NotMappedCommodity):
			        return (int)Shared.GroupType.NotMappedCommodity;
                case ((int)Shared.GroupType.Crypto):
			        return (int)Shared.GroupType.Crypto;
                case ((int)Shared.GroupType.Indices):
			        return (int)Shared.GroupType.MutualFund;
                case ((int)Shared.GroupType.Food):
			        return (int)Shared.GroupType.Food;
                default:
			        return (int)Shared.GroupType.Unknown;
			}
		}

		public bool IsForex
		{
			get { return GroupType == GroupType.Forex; }
		}

		public bool IsFuture
		{
			get { return GroupType == GroupType.Future; }
		}

		public bool IsStock
		{
			// True for six types: Funds, MutualFund, NotMappedCommodity, USStock,
			// InternationalStock and Crypto.
			get { return GroupType == GroupType.Funds || GroupType == GroupType.MutualFund || GroupType == GroupType.NotMappedCommodity || GroupType == GroupType.USStock || GroupType == GroupType.InternationalStock || GroupType == GroupType.Crypto; }
		}

		/// <summary>The stock-club group is the portfolio-typed group that the UI builds for its markets.</summary>
		public bool IsStockClubGroup
		{
			get { return GroupType == GroupType.Portfolio; }
		}

		/// <summary>A card group is a generic group of market cards (themes) that the UI builds.</summary>
		public bool IsCardGroup
		{
			get { return GroupType == GroupType.Generic; }
		}

		/// <summary>
		/// Read-only alias that returns GroupType.
		/// </summary>
		public GroupType Type
		{
			get { return GroupType; }
		}

		public override string ToString()
		{
			// Yields the base text followed by the name in parentheses.
			return "{0} ({1})".FormatWith(base.ToString(), Name);
		}

        /// <summary>
        /// Kept outside MyData, so this class's XML, copy and backup steps leave it out.
        /// </summary>
        public DataModel.Group MappedGroup { get; set; }
    }
}
