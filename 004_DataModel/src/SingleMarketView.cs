using System;
using System.Xml.Linq;
using System.Xml;
using Shared;
using Utility.Helpers;

namespace DataModel
{
	/// <summary>
	/// View of a single Market data.
	/// Primary Data:
	///		Symbol
	/// </summary>
	[Serializable]
	public class SingleMarketView : View, ISingleMarketView
	{
		private SingleMarketView.MyData current;
		/// <summary>
		/// The backup copies the struct, which holds only the Symbol reference; edits made inside
		/// the same Symbol object are not undone by a restore.
		/// </summary>
		private Nullable<SingleMarketView.MyData> backup;
		
		/// <summary>
		/// Initializes a new instance of SingleMarketView
		/// </summary>
		public SingleMarketView()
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
			// A missing Symbol element leaves the Symbol created by InitializeData in place.
			element.Element("Symbol").IfAssigned(symbolElement => current.Symbol.ReadXml(symbolElement, this));
		}

		/// <summary>
		/// Writes XML to file
		/// </summary>
		/// <param name="writer">A XmlWriter</param>
		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);
			writer.WriteStartElement("Symbol");
			// If Symbol was set to null, this throws a null reference; Validate reports a null
			// Symbol as an error.
			this.current.Symbol.WriteXml(writer);
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Copies one object's data to another.
		/// </summary>
		/// <param name="source">Source object</param>
		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			SingleMarketView singleMarketView = source as SingleMarketView;
			if (singleMarketView != null)
			{
				// The copy shares the source's Symbol instance rather than cloning it.
				this.current = singleMarketView.current;
			}
		}

		/// <summary>
		/// Initialize instance to default values.
		/// </summary>
		protected override void InitializeData()
		{
			base.InitializeData();
			current.Symbol = new Symbol();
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
			// This needs a pending backup, because a null backup throws here.
			this.current = this.backup.Value;
			this.backup = null;
		}

		/// <summary>
		/// Internal validation method.
		/// </summary>
		protected override void Validate()
		{
			base.Validate();
					if (this.current.Symbol == null)
			{
				NotifyErrorsChanged("Symbol", "Cannot be null!");
			}
		}

		#region Model Properties

		/// <summary>
		/// Gets or sets the Symbol.
		/// </summary>
		public Symbol Symbol
		{
			get
			{
				if (this.current.Symbol != null)
				{
					return this.current.Symbol;
				}

				return null;
			}
			set
			{
				// Null is allowed and stored as is, unlike the string properties, which turn null
				// into empty.
				if (value == null && this.current.Symbol != null)
				{
					NotifyPropertyChanging("Symbol");
					this.current.Symbol = null;
					NotifyPropertyChanged("Symbol");
					return;
				}

				// When the current Symbol is null, any non-null value is assigned without
				// comparing.
				if (this.current.Symbol == null || !value.Equals(this.current.Symbol))
				{
					NotifyPropertyChanging("Symbol");
					this.current.Symbol = value;
					NotifyPropertyChanged("Symbol");
				}
			}
		}
		#endregion

		private struct MyData
		{
			#region Model Data

			/// <summary>
			/// Gets the Symbol.
			/// </summary>
			public Symbol Symbol
			{
				get;
				set;
			}
			#endregion
		}
	}
}
