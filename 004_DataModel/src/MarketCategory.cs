using System;
using Shared;

namespace DataModel
{
	/// <summary>
	/// One row of the product database's MarketCategory table: a market's membership of a
	/// category, with the flags the market carries there.
	/// </summary>
	[Serializable]
	public class MarketCategory : Entity
	{
		private MyData current;
		private MyData? backup;

		public MarketCategory()
		{
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			if (source is MarketCategory marketCategory)
			{
				current = marketCategory.current;
			}
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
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
			current = backup.Value;
			backup = null;
		}

		public long CategoryId { get { return current.CategoryId; } set { SetWithNotification(ref current.CategoryId, value); } }
		public long MarketId { get { return current.MarketId; } set { SetWithNotification(ref current.MarketId, value); } }
		public MarketFlags CategoryMarketFlags { get { return current.CategoryMarketFlags; } set { SetWithNotification(ref current.CategoryMarketFlags, value); } }

		private struct MyData
		{
			public long CategoryId;
			public long MarketId;
			public MarketFlags CategoryMarketFlags;
		}
	}
}
