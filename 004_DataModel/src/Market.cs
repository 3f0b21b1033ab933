using System;
using Shared;

namespace DataModel
{
	/// <summary>
	/// One row of the product database's Market table: the contract specification of a market.
	/// </summary>
	[Serializable]
	public class Market : Entity
	{
		private MyData current;
		private MyData? backup;

		public Market()
		{
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			if (source is Market market)
			{
				current = market.current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();
			current.Name = string.Empty;
			current.ExchangeSymbol = string.Empty;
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

		#region Public Properties

		public long ExchangeId { get { return current.ExchangeId; } set { SetWithNotification(ref current.ExchangeId, value); } }
		public string Name { get { return current.Name; } set { SetWithNotification(ref current.Name, value ?? string.Empty); } }
		public MarketType MarketType { get { return current.MarketType; } set { SetWithNotification(ref current.MarketType, value); } }
		public DisplayFactor DisplayFactor { get { return current.DisplayFactor; } set { SetWithNotification(ref current.DisplayFactor, value); } }
		public string ExchangeSymbol { get { return current.ExchangeSymbol; } set { SetWithNotification(ref current.ExchangeSymbol, value ?? string.Empty); } }
		public ContractMonths ContractMonths { get { return current.ContractMonths; } set { SetWithNotification(ref current.ContractMonths, value); } }
		public int ContractSize { get { return current.ContractSize; } set { SetWithNotification(ref current.ContractSize, value); } }
		public ContractUnit ContractUnit { get { return current.ContractUnit; } set { SetWithNotification(ref current.ContractUnit, value); } }
		public float PointValue { get { return current.PointValue; } set { SetWithNotification(ref current.PointValue, value); } }
		public float TickValue { get { return current.TickValue; } set { SetWithNotification(ref current.TickValue, value); } }
		public float MinMove { get { return current.MinMove; } set { SetWithNotification(ref current.MinMove, value); } }
		public Currency Currency { get { return current.Currency; } set { SetWithNotification(ref current.Currency, value); } }
		public float DailyPriceLimit { get { return current.DailyPriceLimit; } set { SetWithNotification(ref current.DailyPriceLimit, value); } }
		public bool IsPricePerUnit { get { return current.IsPricePerUnit; } set { SetWithNotification(ref current.IsPricePerUnit, value); } }
		public string LicenseCode { get { return current.LicenseCode; } set { SetWithNotification(ref current.LicenseCode, value); } }
		public string Signature { get { return current.Signature; } set { SetWithNotification(ref current.Signature, value); } }
		public string LastTrading { get { return current.LastTrading; } set { SetWithNotification(ref current.LastTrading, value); } }
		public float QuotationFactor { get { return current.QuotationFactor; } set { SetWithNotification(ref current.QuotationFactor, value); } }
		public string URL { get { return current.URL; } set { SetWithNotification(ref current.URL, value); } }

		#endregion

		private struct MyData
		{
			public long ExchangeId;
			public string Name;
			public MarketType MarketType;
			public DisplayFactor DisplayFactor;
			public string ExchangeSymbol;
			public ContractMonths ContractMonths;
			public int ContractSize;
			public ContractUnit ContractUnit;
			public float PointValue;
			public float TickValue;
			public float MinMove;
			public Currency Currency;
			public float DailyPriceLimit;
			public bool IsPricePerUnit;
			public string LicenseCode;
			public string Signature;
			public string LastTrading;
			public float QuotationFactor;
			public string URL;
		}
	}
}
