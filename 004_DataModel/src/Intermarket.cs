/*
 * Stores one intermarket relation between a market and a parent market, with its type, correlation
 * and bar duration. These are kept in a private struct that XML reading and writing, copying and
 * the backup/restore cycle move as one value. Each property setter raises the changing and changed
 * notifications only when the new value differs from the stored one.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using Shared;
using Utility.Helpers;

namespace DataModel
{
	[Serializable]
	public class Intermarket : Entity
	{
		#region Constructor

		public Intermarket()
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

			// Absent numeric elements fall back to the 0 defaults passed to the helpers.
			current.MarketId = element.GetLongValue("MarketId", 0L);
			current.ParentMarketId = element.GetLongValue("ParentMarketId", 0L);
			current.IntermarketType = element.GetEnumValue<IntermarketType>("IntermarketType");
			current.Correlation = element.GetFloatValue("Correlation", 0F);
			current.Duration = element.GetEnumValue<BarDuration>("Duration");
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);

			writer.WriteElementString("MarketId", current.MarketId.ToString());
			writer.WriteElementLong("ParentMarketId", current.ParentMarketId);
			writer.WriteElementString("IntermarketType", current.IntermarketType.ToString());
			writer.WriteElementFloat("Correlation", current.Correlation);
			writer.WriteElementString("Duration", current.Duration.ToString());
		}

		#endregion

		#region Entity Overrides

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);

			Intermarket existingIntermarket = source as Intermarket;
			if (existingIntermarket != null)
			{
				// Struct assignment copies all five values at once; a source of another type keeps
				// only what the base copy set.
				current = existingIntermarket.current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();
			// Resets all five values to zero or to the enum defaults.
			current.MarketId = 0L;
			current.ParentMarketId = 0L;
			current.IntermarketType = default(IntermarketType);
			current.Correlation = 0f;
			current.Duration = default(BarDuration);
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();

			// Copies the struct, so edits after this point do not reach the snapshot.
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

			// Requires a preceding backup; with none, backup.Value throws
			// InvalidOperationException. The snapshot is then cleared, so it is restored only
			// once.
			current = backup.Value;
			backup = null;
		}

		protected override void Validate()
		{
			base.Validate();
		}

		#endregion

		#region Public Properties

		public long MarketId
		{
			get
			{
				return current.MarketId;
			}

			set
			{
				if (!value.Equals(this.MarketId))
				{
					NotifyPropertyChanging("MarketId");
					current.MarketId = value;
					NotifyPropertyChanged("MarketId");
				}
			}
		}

		public long ParentMarketId
		{
			get
			{
				return current.ParentMarketId;
			}

			set
			{
				if (!value.Equals(this.ParentMarketId))
				{
					NotifyPropertyChanging("ParentMarketId");
					current.ParentMarketId = value;
					NotifyPropertyChanged("ParentMarketId");
				}
			}
		}

		public IntermarketType IntermarketType
		{
			get
			{
				return current.IntermarketType;
			}

			set
			{
				if (!value.Equals(this.IntermarketType))
				{
					NotifyPropertyChanging("IntermarketType");
					current.IntermarketType = value;
					NotifyPropertyChanged("IntermarketType");
				}
			}
		}

		public float Correlation
		{
			get
			{
				return current.Correlation;
			}

			set
			{
				// float.Equals treats NaN as equal to NaN and 0f as equal to -0f, so assigning NaN
				// to a NaN correlation, or -0f to 0f, raises no notifications.
				if (!value.Equals(this.Correlation))
				{
					NotifyPropertyChanging("Correlation");
					current.Correlation = value;
					NotifyPropertyChanged("Correlation");
				}
			}
		}

		public BarDuration Duration
		{
			get
			{
				return current.Duration;
			}

			set
			{
				if (!value.Equals(this.Duration))
				{
					NotifyPropertyChanging("Duration");
					current.Duration = value;
					NotifyPropertyChanged("Duration");
				}
			}
		}

		#endregion

		/// <summary>
		/// A value type, so snapshots and copies are taken by plain assignment.
		/// </summary>
		private struct MyData
		{
			public long MarketId { get; set; }
			public long ParentMarketId { get; set; }
			public IntermarketType IntermarketType { get; set; }
			public float Correlation { get; set; }
			public BarDuration Duration { get; set; }
		}
	}
}
