/*
 * Links an exchange ID to a provider ID with a float offset, stored in a small struct that the
 * XML, copy and memento steps move as a whole. Two instances are equal when both IDs match,
 * whatever their offsets, and the hash follows the same two IDs. Each setter raises changing and
 * changed notifications only when the value differs.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
	[Serializable]
	public class ExchangeProvider : Entity
	{
		public ExchangeProvider()
		{
		}
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			// Missing elements read as 0 for both IDs and for the offset.
			_current.ExchangeId = XmlHelper.GetLongValue(element, "ExchangeId", 0L);
			_current.ProviderId = XmlHelper.GetLongValue(element, "ProviderId", 0L);
			_current.Offset = XmlHelper.GetFloatValue(element, "Offset", 0f);
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			// Do type first ...
			base.DoWriteXml(writer);

			// ... then the implemented fields ...
			XmlHelper.WriteElementLong(writer, "ExchangeId", _current.ExchangeId);
			XmlHelper.WriteElementLong(writer, "ProviderId", _current.ProviderId);
			XmlHelper.WriteElementFloat(writer, "Offset", _current.Offset);
		}

		public override bool Equals(object obj)
		{
			var source = obj as ExchangeProvider;
			if (source == null)
			{
				return false;
			}

			// Offset is ignored, so two links that differ only in offset compare equal.
			return ExchangeId == source.ExchangeId && ProviderId == source.ProviderId;
		}

		public override int GetHashCode()
		{
			// XOR of the two hashes. For small positive longs the hash is the value itself, so (1,
			// 2) and (2, 1) both give 3, and any pair with equal IDs gives 0; Equals tells such
			// pairs apart.
			return ExchangeId.GetHashCode() ^ ProviderId.GetHashCode();
		}
		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			var exc = source as ExchangeProvider;
			if (exc != null)
			{
				// MyData holds only values, so this one assignment duplicates every field.
				_current = exc._current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			_current.ExchangeId = 0;
			_current.ProviderId = 0;
			_current.Offset = 0;
		}

		#region IMemento<ExchangeProvider> Members

		private MyData? _backup;

		private MyData _current;

		struct MyData
		{
			public long ExchangeId { get; set; }
			public long ProviderId { get; set; }
			public float Offset { get; set; }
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
			// Casting a null _backup throws InvalidOperationException, so a restore needs a prior
			// DoBackupInstanceData. The backup is discarded afterwards.
			_current = (MyData)_backup;
			_backup = null;
		}

		#endregion

		protected override void Validate()
		{
			base.Validate();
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

		public long ProviderId
		{
			get { return _current.ProviderId; }
			set
			{
				if (!value.Equals(ProviderId))
				{
					NotifyPropertyChanging("ProviderId");
					_current.ProviderId = value;
					NotifyPropertyChanged("ProviderId");
				}
			}
		}

		public float Offset
		{
			get { return _current.Offset; }
			set
			{
				if (!value.Equals(Offset))
				{
					NotifyPropertyChanging("Offset");
					_current.Offset = value;
					NotifyPropertyChanged("Offset");
				}
			}
		}
	}
}
