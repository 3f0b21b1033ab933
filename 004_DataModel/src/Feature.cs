/*
 * Holds a feature's name, description and ordinal, read from and written to XML after the base
 * fields. Copy, backup and restore move these as one struct. The string getters turn a stored null
 * into an empty string in place. The setters store null as empty and notify only when the stored
 * text actually changes.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
	[Serializable]
	public class Feature : Entity
	{
		public Feature()
		{
		}
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			_current.Name = XmlHelper.GetStringValue(element, "Name");
			_current.Description = XmlHelper.GetStringValue(element, "Description");
			// A missing Ordinal element reads as 0.
			_current.Ordinal = XmlHelper.GetIntValue(element, "Ordinal", 0);
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			// Do type first ...
			base.DoWriteXml(writer);

			// ... then the implemented fields ...
			writer.WriteElementString("Name", _current.Name);
			writer.WriteElementString("Description", _current.Description);
			XmlHelper.WriteElementInt(writer, "Ordinal", _current.Ordinal);
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			var ft = source as Feature;
			if (ft != null)
			{
				// Every MyData field is a string or an int, so this assignment gives the copy the
				// same values.
				_current = ft._current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			_current.Name = string.Empty;
			_current.Description = string.Empty;
			_current.Ordinal = 0;
		}

		#region IMemento<Feature> Members

		private MyData? _backup;

		private MyData _current;

		struct MyData
		{
			public string Name { get; set; }
			public string Description { get; set; }
			public int Ordinal { get; set; }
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
			// before restoring.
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
				// raising any notification.
				if (_current.Name == null)
				{
					_current.Name = string.Empty;
				}

				return _current.Name;
			}
			set
			{
				// Null clears the name to empty, notifying only if it was not already empty. A
				// non-null value notifies only when it differs by ordinal comparison; for example,
				// "a" to "A" counts as a change.
				if (value == null && !Name.Equals(string.Empty))
				{
					NotifyPropertyChanging("Name");
					_current.Name = string.Empty;
					NotifyPropertyChanged("Name");
					return;
				}
				if (value != null && !value.Equals(Name))
				{
					NotifyPropertyChanging("Name");
					_current.Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		public string Description
		{
			get
			{
				if (_current.Description == null)
				{
					_current.Description = string.Empty;
				}

				return _current.Description;
			}
			set
			{
				// Same rule as Name: null becomes empty, and a notification is raised only on a
				// real change.
				if (value == null && !Description.Equals(string.Empty))
				{
					NotifyPropertyChanging("Description");
					_current.Description = string.Empty;
					NotifyPropertyChanged("Description");
					return;
				}
				if (value != null && !value.Equals(Description))
				{
					NotifyPropertyChanging("Description");
					_current.Description = value;
					NotifyPropertyChanged("Description");
				}
			}
		}

		public int Ordinal
		{
			get { return _current.Ordinal; }
			set
			{
				// Notifies only when the ordinal actually changes.
				if (!value.Equals(Ordinal))
				{
					NotifyPropertyChanging("Ordinal");
					_current.Ordinal = value;
					NotifyPropertyChanged("Ordinal");
				}
			}
		}
	}
}
