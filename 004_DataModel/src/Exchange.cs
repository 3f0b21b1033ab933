/*
 * Keeps an exchange's name, links, trading window, time offset and holiday list. It reads and
 * writes these as XML elements in a fixed order, and supports copy, backup and restore through the
 * Entity overrides. Holidays are Holiday entities held in a list inside the data struct.
 * AddHoliday, RemoveHoliday, ClearAllHolidays and SetHolidays change that list with Holidays
 * notifications, and AddHoliday and SetHolidays stamp incoming holidays with this exchange's ID.
 * The Holidays property exposes a lazily built date projection of the list, cached in _holidays.
 * Every step that swaps in another list instance clears that cache so it is rebuilt over the new
 * one.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Runtime.Serialization;
using Shared;
using Utility;
using Utility.Helpers;



namespace DataModel
{
	/// <summary>
	/// An exchange with its trading hours, time offset and holiday calendar. All state lives in one
	/// MyData struct, so copy, backup and restore each assign it whole; copy and backup also take a
	/// holiday list of their own.
	/// </summary>
	[Serializable]
	public class Exchange : Entity, IExchange
	{
		public Exchange()
		{
		}
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			_current.Name = XmlHelper.GetStringValue(element, "Name");
			_current.Abbreviation = XmlHelper.GetStringValue(element, "Abbreviation");
			_current.Description = XmlHelper.GetStringValue(element, "Description");
			_current.Hours = XmlHelper.GetStringValue(element, "Hours");
			_current.Url = XmlHelper.GetStringValue(element, "Url");
			_current.CalendarUrl = XmlHelper.GetStringValue(element, "CalendarUrl");
			_current.GMTOffset = XmlHelper.GetFloatValue(element, "GMTOffset", 0);
			// Both times are parsed with the invariant culture, so text such as "08:30:00" reads
			// the same under any locale. TimeSpan.Parse throws if the text is not a valid span.
			_current.BeginTrading = TimeSpan.Parse(XmlHelper.GetStringValue(element, "BeginTrading"), CultureInfo.InvariantCulture);
			_current.EndTrading = TimeSpan.Parse(XmlHelper.GetStringValue(element, "EndTrading"), CultureInfo.InvariantCulture);
			_current.Is24_7 = XmlHelper.GetBoolValue(element, "Is24_7", false);

			// Each Holiday element under Holidays becomes a new Holiday appended to the current
			// list, so that list must already be non-null. Reading does not clear it first. The
			// cached projection stays valid because the list instance is unchanged.
			XmlHelper.ForEachItem(element, "Holidays", "Holiday", holidayElement =>
			{
				var holiday = new Holiday();
				holiday.ReadXml(holidayElement, this);
				_current.Holidays.Add(holiday);
			});
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			// Do type first ...
			base.DoWriteXml(writer);

			// ... then the implemented fields ...
			writer.WriteElementString("Name", _current.Name);
			writer.WriteElementString("Abbreviation", _current.Abbreviation);
			writer.WriteElementString("Description", _current.Description);
			writer.WriteElementString("Hours", _current.Hours);
			writer.WriteElementString("Url", _current.Url);
			writer.WriteElementString("CalendarUrl", _current.CalendarUrl);
			XmlHelper.WriteElementFloat(writer, "GMTOffset", _current.GMTOffset);
			XmlHelper.WriteElementTimeSpan(writer, "BeginTrading", _current.BeginTrading);
			XmlHelper.WriteElementTimeSpan(writer, "EndTrading", _current.EndTrading);
			XmlHelper.WriteElementBool(writer, "Is24_7", _current.Is24_7);
		    
			// ... then the children
			writer.WriteStartElement("Holidays");
			foreach (var holiday in _current.Holidays)
			{
				writer.WriteStartElement("Holiday");
				holiday.WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			var exc = source as Exchange;
			if (exc != null)
			{
				// This is a struct copy. Scalar fields are duplicated, and the holiday list is
				// copied into a new List so each exchange holds its own.
				_current = exc._current;
				// The Holiday objects themselves are not cloned: both exchanges' lists point at
				// the same instances.
				_current.Holidays = exc._current.Holidays == null ? null : new List<Holiday>(exc._current.Holidays);
				// The cached Holidays projection was bound to the old list, so it is dropped and
				// will be rebuilt over the new one.
				_holidays = null;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			_current.Name = String.Empty;
			_current.Abbreviation = String.Empty;
			_current.Description = String.Empty;
			_current.Hours = string.Empty;
			_current.Url = string.Empty;
			_current.CalendarUrl = string.Empty;
			_current.GMTOffset = 0;
			// The default window runs from 8:30 to 15:00, with offset 0 and not round-the-clock.
			_current.BeginTrading = new TimeSpan(8, 30, 0);
			_current.EndTrading = new TimeSpan(15, 0, 0);
			_current.Is24_7 = false;
			_current.Holidays = new List<Holiday>();
			_holidays = null;
		}

		#region IMemento<Exchange> Members

		/// <summary>
		/// Null means no backup is held. The backup holds its own copy of the holiday list, so a
		/// restore also undoes holidays added, removed or cleared in place.
		/// </summary>
		private MyData? _backup;

		/// <summary>
		/// The live values that every property, XML method and memento step reads and writes.
		/// </summary>
		private MyData _current;

		/// <summary>
		/// Grouping all fields in one struct lets copy, backup and restore move them in one
		/// assignment. Holidays is the only reference field, which is why those steps duplicate the
		/// list by hand.
		/// </summary>
		struct MyData
		{
			public string Name;
			public string Abbreviation;
			public string Description;
			public string Hours;
			public string Url;
			public string CalendarUrl;
			public float GMTOffset;
			public TimeSpan BeginTrading;
			public TimeSpan EndTrading;
			public bool Is24_7;
			public List<Holiday> Holidays;
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
			// Copying the struct alone would share the list with _current, so the backup gets a
			// new List holding the same Holiday references. The List constructor throws if
			// Holidays is null.
			var data = _current;
			data.Holidays = new List<Holiday>(_current.Holidays);
			_backup = data;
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
			// first. The backup's list becomes the current one, and the cache is dropped so it
			// rebuilds over it.
			_current = (MyData)_backup;
			_holidays = null;
			_backup = null;
		}

		#endregion

		protected override void Validate()
		{
			base.Validate();
		}

		public override string ToString()
		{
			// Yields the base text followed by the abbreviation in parentheses.
			return "{0} ({1})".FormatWith(base.ToString(), Abbreviation);
		}
		#region IExchange Members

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

		public string Abbreviation
		{
			get { return _current.Abbreviation.EmptyIfNull(); }
			set
			{
				SetWithNotification(ref _current.Abbreviation, value.EmptyIfNull(), "Abbreviation");
			}
		}

		public string Hours
		{
			get { return _current.Hours.EmptyIfNull(); }
			set
			{
				SetWithNotification(ref _current.Hours, value.EmptyIfNull(), "Hours");
			}
		}

		public string Url
		{
			get { return _current.Url.EmptyIfNull(); }
			set
			{
				SetWithNotification(ref _current.Url, value.EmptyIfNull(), "Url");
			}
		}

		public string CalendarUrl
		{
			get { return _current.CalendarUrl.EmptyIfNull(); }
			set
			{
				SetWithNotification(ref _current.CalendarUrl, value.EmptyIfNull(), "CalendarUrl");
			}
		}

		public float GMTOffset
		{
			get { return _current.GMTOffset; }
			set
			{
				SetWithNotification(ref _current.GMTOffset, value, "GMTOffset");
			}
		}

		/// <summary>
		/// Returns the live list, not a copy. Changes made through it skip the Holidays
		/// notifications and the ExchangeId stamping.
		/// </summary>
		public List<Holiday> GetHolidays()
		{
			return _current.Holidays;
		}

		public void SetHolidays(List<Holiday> holidays)
		{
			// Null and the list already held are ignored with no notification. The new list is
			// kept by reference, so later changes the caller makes to it show in this exchange.
			if (holidays == null || ReferenceEquals(holidays, _current.Holidays))
				return;

			NotifyPropertyChanging("Holidays");
			foreach (var holiday in holidays)
			{
				// Only holidays that point at another exchange are re-stamped. A holiday whose
				// ExchangeId already matches is left untouched, even if it has pending changes.
				if (holiday.ExchangeId != ID)
				{
					holiday.ExchangeId = ID;
					if (holiday.IsChanged)
					{
						holiday.AcceptChanges();
					}
				}
			}
			_current.Holidays = holidays;
            _holidays = null; // Invalidate the cache of Holidays
			NotifyPropertyChanged("Holidays");
		}

		public bool AddHoliday(Holiday holiday)
		{
			// Returns false, with no notification, for null or for a holiday HasHoliday already
			// finds. A new holiday is stamped as in SetHolidays and then appended.
			if (holiday != null && !HasHoliday(holiday))
			{
				NotifyPropertyChanging("Holidays");
				if (holiday.ExchangeId != ID)
				{
					holiday.ExchangeId = ID;
					if (holiday.IsChanged)
					{
						holiday.AcceptChanges();
					}
				}
				_current.Holidays.Add(holiday);
				NotifyPropertyChanged("Holidays");
				return true;
			}
			return false;
		}

		public bool RemoveHoliday(Holiday holiday)
		{
			// List.Remove drops only the first matching entry.
			if (holiday != null && HasHoliday(holiday))
			{
				NotifyPropertyChanging("Holidays");
				_current.Holidays.Remove(holiday);
				NotifyPropertyChanged("Holidays");
				return true;
			}
			return false;
		}

		public bool HasHoliday(Holiday holiday)
		{
			// This is List.Contains, so matching uses the holiday's Equals.
			return _current.Holidays.Contains(holiday);
		}

		public bool ClearAllHolidays()
		{
			// Returns false without notifying when IsAny reports nothing to clear. Clearing in
			// place keeps the list instance, so the cached Holidays projection needs no reset.
			if(_current.Holidays.IsAny())
			{
				NotifyPropertyChanging("Holidays");
				_current.Holidays.Clear();
				NotifyPropertyChanged("Holidays");
				return true;
			}

			return false;
		}

	    private IEnumerable<DateTime> _holidays;
	    public IEnumerable<DateTime> Holidays
	    {
            // The Select is deferred and bound to the list instance. Add, Remove and Clear on that
            // list therefore show through the cache, but a replacement list needs _holidays reset
            // to null. Each enumeration yields the Celebrated date of every holiday in list order.
            get { return _holidays ?? (_holidays = _current.Holidays.Select(h => h.Celebrated)); }
	    }

		[DataMember]
		public TimeSpan BeginTrading
		{
			get { return _current.BeginTrading; }
			set
			{
				SetWithNotification(ref _current.BeginTrading, value, "BeginTrading");
			}
		}

		[DataMember]
		public TimeSpan EndTrading
		{
			get { return _current.EndTrading; }
			set
			{
				SetWithNotification(ref _current.EndTrading, value, "EndTrading");
			}
		}

		[DataMember]
		public bool Is24_7
		{
			get { return _current.Is24_7; }
			set
			{
				SetWithNotification(ref _current.Is24_7, value, "Is24_7");
			}
		}
		#endregion
	}
}
