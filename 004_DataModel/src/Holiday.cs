/*
 * Holds one holiday: its exchange ID, name and celebrated date, with XML, copy and memento steps
 * that move one struct. In XML the date travels as an int key. ConvertDateToKey produces that key
 * on write, and ConvertKeyToDate turns it back into a DateTime on read. Exchange sets ExchangeId
 * when a holiday is added to it, and projects Celebrated into its list of holiday dates.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;



namespace DataModel
{
	[Serializable]
	public class Holiday : Entity
	{
		public Holiday()
		{
		}
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			_current.ExchangeId = XmlHelper.GetLongValue(element, "ExchangeId", 0L);
			_current.Name = XmlHelper.GetStringValue(element, "Name");
			// A missing Celebrated element reads as key 0 before conversion.
			_current.Celebrated = ConvertKeyToDate(XmlHelper.GetIntValue(element, "Celebrated", 0));
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			// Do type first ...
			base.DoWriteXml(writer);

			// ... then the implemented fields ...
			XmlHelper.WriteElementLong(writer, "ExchangeId", _current.ExchangeId);
			writer.WriteElementString("Name", _current.Name);
			XmlHelper.WriteElementInt(writer, "Celebrated", ConvertDateToKey(_current.Celebrated));
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			var hol = source as Holiday;
			if (hol != null)
			{
				_current = hol._current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			_current.ExchangeId = 0;
			_current.Name = string.Empty;
			// The date stays DateTime.MinValue until it is set or read from XML.
			_current.Celebrated = DateTime.MinValue;
		}

		#region IMemento<Holiday> Members

		private MyData? _backup;

		private MyData _current;

		struct MyData
		{
			public long ExchangeId { get; set; }
			public string Name { get; set; }
			public DateTime Celebrated { get; set; }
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
			// first.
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
			get
			{
				// A stored null is replaced on first read, so this getter writes state without
				// notifying.
				if (_current.Name == null)
				{
					_current.Name = string.Empty;
				}

				return _current.Name;
			}
			set
			{
				// Null clears the name to empty, notifying only if it was not already empty. A
				// non-null value notifies only when it differs by ordinal comparison.
				if (value == null && !Name.Equals(string.Empty))
				{
					NotifyPropertyChanging("Name");
					_current.Name = string.Empty;
					NotifyPropertyChanged("Name");
					return;
				}
				if(value != null && !value.Equals(Name))
				{
					NotifyPropertyChanging("Name");
					_current.Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		public long ExchangeId
		{
			get { return _current.ExchangeId; }
			set
			{
				if (!value.Equals(ExchangeId))
				{
					NotifyPropertyChanging("ExchangeId");
					_current.ExchangeId = value;
					NotifyPropertyChanged("ExchangeId");
				}
			}
		}

		public DateTime Celebrated
		{
			get { return _current.Celebrated; }
			set
			{
				// DateTime equality compares ticks and ignores Kind, so a value that differs only
				// in Kind raises no notification.
				if (!value.Equals(Celebrated))
				{
					NotifyPropertyChanging("Celebrated");
					_current.Celebrated = value;
					NotifyPropertyChanged("Celebrated");
				}
			}
		}
	}
}
