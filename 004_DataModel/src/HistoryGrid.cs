using System;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;



namespace DataModel
{
	/// <summary>
	/// This class keeps only Name in its own state; everything else is handled by
	/// TimeSeriesGridView.
	/// </summary>
	[Serializable]
	public class HistoryGrid : TimeSeriesGridView, IHistoryGridTemplateView
	{
		public HistoryGrid()
		{
		}
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			_current.Name = XmlHelper.GetStringValue(element, "Name");
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			// Do type first ...
			base.DoWriteXml(writer);

			// ... then the implemented fields ...
			writer.WriteElementString("Name", _current.Name);
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			var his = source as HistoryGrid;
			if (his != null)
			{
				_current = his._current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			_current.Name = string.Empty;
		}

		#region IMemento<HistoryGrid> Members

		private MyData? _backup;

		private MyData _current;

		struct MyData
		{
			public string Name { get; set; }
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
				if (_current.Name == null)
				{
					_current.Name = string.Empty;
				}

				return _current.Name;
			}
			set
			{
				// Compares against the raw field, which may still be null if the getter has not
				// run yet. Null is stored as empty.
				if (value != _current.Name)
				{
					NotifyPropertyChanging("Name");
					_current.Name = value ?? string.Empty;
					NotifyPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// The template whose history grid settings this grid took when it was set up; null until
		/// then. Not saved.
		/// </summary>
		public Guid? History { get; set; }

		/// <summary>
		/// The grid's own settings, those CopyTo takes besides the columns, as one value a template
		/// takes from the grid it is saved from.
		/// </summary>
		public (bool ShowFilter, string FontDescriptor) GridSettings
		{
			get => (ShowFilter, FontDescriptor);
			set { ShowFilter = value.ShowFilter; FontDescriptor = value.FontDescriptor; }
		}
	}
}
