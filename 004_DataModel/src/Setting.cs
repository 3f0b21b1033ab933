using System;
using System.Xml.Linq;
using System.Xml;
using Shared;
using Utility.Helpers;

namespace DataModel
{
	/// <summary>
	/// Object for storing application settings that are not part of the user portfolio.  This is used for objects like the settings that are read from another installed appplication.
	/// Primary Data:
	///		Name
	///		Setting
	/// </summary>
	/// <remarks>
	/// This object should not be stored in the user file, but as a separate file in the users portfolio folder.
	/// </remarks>
	[Serializable]
	public class Setting : Entity
	{
		private Setting.MyData current;
		/// <summary>
		/// Backup is a struct copy of current, so restoring brings back the previous strings; null
		/// means no backup is pending.
		/// </summary>
		private Nullable<Setting.MyData> backup;
		
		/// <summary>
		/// Initializes a new instance of Setting
		/// </summary>
		public Setting()
			: base()
		{
		}
		
		/// <summary>
		/// Reads XML from file
		/// </summary>
		/// <param name="element">The element data.</param>
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			// All three fields fall back to the helper's result when an element is missing; the
			// property getters later turn a null into an empty string.
			this.current.Name = XmlHelper.GetStringValue(element, "Name");
			this.current.Setting = XmlHelper.GetStringValue(element, "Value");
			this.current.UISettings = XmlHelper.GetStringValue(element, "UISettings");
		}

		/// <summary>
		/// Writes XML to file
		/// </summary>
		/// <param name="writer">A XmlWriter</param>
		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);
			writer.WriteElementString("Name", this.current.Name);
			writer.WriteElementString("Value", this.current.Setting);
			writer.WriteStartElement("UISettings");
			// UISettings is written as CDATA so its text needs no escaping, and the getter is used
			// so a null field is written as an empty string.
			writer.WriteCData(this.UISettings);
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Copies one object's data to another.
		/// </summary>
		/// <param name="source">Source object</param>
		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			Setting setting = source as Setting;
			if (setting != null)
			{
				// A struct assignment copies all three strings at once; an unrelated source type
				// leaves the data unchanged.
				this.current = setting.current;
			}
		}

		/// <summary>
		/// Initialize instance to default values.
		/// </summary>
		protected override void InitializeData()
		{
			base.InitializeData();
			current.Name = string.Empty;
			current.Setting = string.Empty;
			current.UISettings = string.Empty;
		}

		/// <summary>
		/// Backup instance data (this will be called some time before changing the objects data).
		/// </summary>
		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
			this.backup = current;
		}

		/// <summary>
		/// Clear instance backup data.
		/// </summary>
		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();
			this.backup = null;
		}

		/// <summary>
		/// Restore instance data (this will be called some time after changing the objects data).
		/// </summary>
		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();
			// Calling this without a prior backup makes Value throw on a null Nullable, so backup
			// must run first.
			this.current = this.backup.Value;
			this.backup = null;
		}

		/// <summary>
		/// Internal validation method.
		/// </summary>
		protected override void Validate()
		{
			base.Validate();
		}

		#region Model Properties

		/// <summary>
		/// Gets or sets the Name.
		/// </summary>
		public string Name
		{
			get
			{
				if (this.current.Name == null)
				{
					this.current.Name = string.Empty;
				}

				return this.current.Name;
			}
			set
			{
				// Null is stored as empty, and no change is raised when the value is already
				// empty.
				if (value == null && !this.Name.Equals(string.Empty))
				{
					NotifyPropertyChanging("Name");
					this.current.Name = string.Empty;
					NotifyPropertyChanged("Name");
					return;
				}

				// A non-empty value that equals the stored one raises no change notifications.
				if (value != null && !value.Equals(this.Name))
				{
					NotifyPropertyChanging("Name");
					this.current.Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Gets or sets the Value.
		/// </summary>
		public string Value
		{
			get
			{
				if (this.current.Setting == null)
				{
					this.current.Setting = string.Empty;
				}

				return this.current.Setting;
			}
			set
			{
				// The same rule as Name: null becomes empty and raises a change only when the
				// stored text was not already empty.
				if (value == null && !this.Value.Equals(string.Empty))
				{
					NotifyPropertyChanging("Value");
					this.current.Setting = string.Empty;
					NotifyPropertyChanged("Value");
					return;
				}

				if (value != null && !value.Equals(this.Value))
				{
					NotifyPropertyChanging("Value");
					this.current.Setting = value;
					NotifyPropertyChanged("Value");
				}
			}
		}

		/// <summary>
		/// Gets or sets the UISettings.
		/// </summary>
		public string UISettings
		{
			get
			{
				if (this.current.UISettings == null)
				{
					this.current.UISettings = string.Empty;
				}

				return this.current.UISettings;
			}
			set
			{
				// The same rule as Name: null is stored as empty, and equal values raise no
				// notifications.
				if (value == null && !this.UISettings.Equals(string.Empty))
				{
					NotifyPropertyChanging("UISettings");
					this.current.UISettings = string.Empty;
					NotifyPropertyChanged("UISettings");
					return;
				}

				if (value != null && !value.Equals(this.UISettings))
				{
					NotifyPropertyChanging("UISettings");
					this.current.UISettings = value;
					NotifyPropertyChanged("UISettings");
				}
			}
		}
		#endregion

		/// <summary>
		/// Keeping the fields in one struct lets copy, backup and restore each be a single
		/// assignment.
		/// </summary>
		private struct MyData
		{
			#region Model Data

			/// <summary>
			/// Gets the Name.
			/// </summary>
			public string Name
			{
				get;
				set;
			}

			/// <summary>
			/// Gets the Setting.
			/// </summary>
			public string Setting
			{
				get;
				set;
			}

			/// <summary>
			/// Gets the UISettings.
			/// </summary>
			public string UISettings
			{
				get;
				set;
			}
			#endregion
		}

	}
}
