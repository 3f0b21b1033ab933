using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;

namespace DataModel
{
	/// <summary>
	/// Symbol descriptor.
	/// Primary Data:
	///		ContractExpiration
	///		ContractType
	///		MarketId
	///		Name
	/// </summary>
	[Serializable]
	public class Symbol : Entity
	{
		private Symbol.MyData current;
		private Nullable<Symbol.MyData> backup;
		
		/// <summary>
		/// Initializes a new instance of Symbol
		/// </summary>
		public Symbol()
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
			this.current.MarketId = XmlHelper.GetIntValue(element, "MarketId", 0);
			this.current.Name = XmlHelper.GetStringValue(element, "Name");
			this.current.Description = XmlHelper.GetStringValue(element, "Description");
			// The date is stored as an integer key and converted through Entity; a missing value
			// reads as key 0.
			this.current.ContractExpiration = Entity.ConvertKeyToDate(XmlHelper.GetIntValue(element, "ContractExpiration", 0));
			// The ContractType element is parsed by name, matching the ToString written in
			// DoWriteXml.
			this.current.ContractType = EnumUtils.ParseEnum<ContractType>(XmlHelper.GetStringValue(element, "ContractType"));
			this.current.ContinuousId = XmlHelper.GetLongValue(element, "ContinuousId", 0);
			this.current.GMTOffset = XmlHelper.GetFloatValue(element, "GMTOffset", 0);
			this.current.IsIntradayOnly = XmlHelper.GetStringValue(element, "IsIntradayOnly").ToBoolean(false);
		}

		/// <summary>
		/// Writes XML to file
		/// </summary>
		/// <param name="writer">A XmlWriter</param>
		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);
			writer.WriteElementLong("MarketId", this.current.MarketId);
			writer.WriteElementString("Name", this.current.Name);
			writer.WriteElementString("Description", this.current.Description);
			// Value throws if ContractExpiration is null; InitializeData sets it to MinValue and
			// reading always assigns it.
			writer.WriteElementInt("ContractExpiration", Entity.ConvertDateToKey(this.current.ContractExpiration.Value));
			writer.WriteElementString("ContractType", this.current.ContractType.ToString());
			writer.WriteElementLong("ContinuousId", this.current.ContinuousId);
			writer.WriteElementFloat("GMTOffset", this.current.GMTOffset);
			writer.WriteElementBool("IsIntradayOnly", this.current.IsIntradayOnly);
		}
		
		/// <summary>
		/// Copies one object's data to another.
		/// </summary>
		/// <param name="source">Source object</param>
		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			Symbol symbol = source as Symbol;
			if (symbol != null)
			{
				// The struct copy holds only strings and value types, so the copy is independent
				// of the source.
				this.current = symbol.current;
			}
		}

		/// <summary>
		/// Initialize instance to default values.
		/// </summary>
		protected override void InitializeData()
		{
			base.InitializeData();
			current.MarketId = 0;
			current.Name = string.Empty;
			current.ContractExpiration = DateTime.MinValue;
			current.ContractType = ContractType.None;
			current.ContinuousId = 0;
			current.GMTOffset = 0;
			current.IsIntradayOnly = false;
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
		/// Gets or sets the MarketId.
		/// </summary>
		public long MarketId
		{
			get
			{
				return this.current.MarketId;
			}
			set
			{
				this.SetWithNotification(ref current.MarketId, value);
			}
		}

		/// <summary>
		/// Gets or sets the Name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.current.Name.EmptyIfNull();
			}
			set
			{
				this.SetWithNotification(ref current.Name, value.EmptyIfNull());
			}
		}

		/// <summary>
		/// Gets or sets the ContractExpiration.
		/// </summary>
		public DateTime ContractExpiration
		{
			get
			{
				// A null expiration reads as DateTime.MinValue.
				return this.current.ContractExpiration ?? DateTime.MinValue;
			}
			set
			{
				this.SetWithNotification(ref current.ContractExpiration, value);
			}
		}

		/// <summary>
		/// Gets or sets the ContractType.
		/// </summary>
		public ContractType ContractType
		{
			get
			{
				return this.current.ContractType;
			}
			set
			{
				this.SetWithNotification(ref current.ContractType, value);
			}
		}

		/// <summary>
		/// Gets or sets the ContinuousId.
		/// </summary>
		public long ContinuousId
		{
			get
			{
				return this.current.ContinuousId;
			}
			set
			{
				this.SetWithNotification(ref current.ContinuousId, value);
			}
		}

		/// <summary>
		/// Gets or sets the GMTOffset.
		/// </summary>
		public float GMTOffset
		{
			get
			{
				return this.current.GMTOffset;
			}
			set
			{
				this.SetWithNotification(ref current.GMTOffset, value);
			}
		}

		/// <summary>
		/// Gets or sets the IsIntradayOnly.
		/// </summary>
		public bool IsIntradayOnly
		{
			get
			{
				return this.current.IsIntradayOnly;
			}
			set
			{
				this.SetWithNotification(ref current.IsIntradayOnly, value);
			}
		}

		/// <summary>
		/// Indicates whether symbol has open interest info
		/// </summary>
		public bool HasOpenInterest => ContractType switch
		{
			ContractType.FutureContract or ContractType.FutureContinuous => true,
			_ => false,
		};

		/// <summary>
		/// Indicates whether symbol is future contract
		/// </summary>
		public bool IsFuture => ContractType is ContractType.FutureContract or ContractType.FutureContinuous or ContractType.FutureCash;

		/// <summary>
		/// Check if symbol is expired or not
		/// </summary>
		public bool IsExpired => ContractType == ContractType.FutureContract && ContractExpiration.Date < DateTime.Now.Date;

		/// <summary>
		/// Gets or sets the Description.
		/// </summary>
		public string Description
		{
			get
			{
				return this.current.Description.EmptyIfNull();
			}
			set
			{
				this.SetWithNotification(ref current.Description, value.EmptyIfNull());
			}
		}
		#endregion

		/// <summary>
		/// Picks the nearest live future, then the continuous contract, then spot; it returns null
		/// when the list is empty or nothing matches.
		/// </summary>
		public static Symbol GetCurrentContract(int defaultDaysBeforeExpiration,
													 bool useCustomSettings,
													 ContinuousContractTransitionDateData[] serverContinuesExpirationCache,
													 List<SymbolDescriptor> symbols)
		{
			return symbols.Count switch
			{
				1 => symbols[0].Symbol, // only one contract available
				0 => null,
				_ => match()
			};

			Symbol match()
			{
				GetFutureSymbols(symbols, defaultDaysBeforeExpiration, serverContinuesExpirationCache,
							useCustomSettings, out Symbol current, out Symbol continuous, out Symbol cash);
				return current ?? continuous ?? cash;
			}
		}

		/// <summary>
		/// Retrieves the symbol from the list of symbols that should be the default based on the passed default contract type.
		/// </summary>
		/// <param name="globalDefault">Default contract type</param>
		/// <param name="defaultDaysBeforeExpiration">Number of days to transition to next contract regardless of whether the rollovers file contains expiration data for the symbol</param>
		/// <param name="symbols">The symnbols to inspec.</param>
		public static Symbol GetDefaultContract(ContractType globalDefault,
												int defaultDaysBeforeExpiration,
												bool useCustomSettings,
												List<SymbolDescriptor> symbols, 
												ContinuousContractTransitionDateData[] serverContinuesExpirationCache)
		{
			// A NotSet default gives null even when symbols exist.
			if (symbols.IsNone() || globalDefault == ContractType.None)
			{
				// No symbols
				return null;
			}

			var firstSymbol = symbols[0].Symbol; // just in case

			if (symbols.Count == 1)
			{
				// only one contract
				return firstSymbol;
			}

			GetFutureSymbols(symbols, defaultDaysBeforeExpiration, serverContinuesExpirationCache, useCustomSettings, out Symbol current, out Symbol continuous, out Symbol cash);
			var closest = current ?? continuous ?? cash;

			// When no Future, Continuous or Spot entry qualifies, the first symbol in the list is
			// returned.
			if (closest == null)
			{
				return firstSymbol;
			}

			// Each default type falls back through the other two in its own order, for example
			// Spot gives cash, then current, then continuous.
			return globalDefault switch
			{
				ContractType.FutureCash => cash ?? current ?? continuous,
				ContractType.FutureContract => current ?? continuous ?? cash,
				ContractType.FutureContinuous => continuous ?? current ?? cash,
				_ => firstSymbol
			};
		}

		/// <summary>
		/// Return a string representation of this object
		/// </summary>
		/// <returns>A string representation of this object</returns>
		public override string ToString()
		{
			return StringHelper.FormatWith("{0} ({1})", base.ToString(), Name);
		}

		/// <summary>
		/// Sorts the symbols into three groups: the live future with the earliest expiration, and
		/// the last Continuous and last Spot seen in list order.
		/// </summary>
		private static void GetFutureSymbols(List<SymbolDescriptor> symbols,
													 int defaultDaysBeforeExpiration, 
													 ContinuousContractTransitionDateData[] serverContinuesExpirationCache,
													 bool useCustomSettings,
													 out Symbol currentSymbol,
													 out Symbol continuousSymbol,
													 out Symbol cashSymbol)
		{
			RolloverSettings settings = null;

			if (useCustomSettings)
			{
				// Custom rollover settings replace the server cache for every future in this call.
				settings = RolloverSettings.Read();
			}

			currentSymbol = null;
			continuousSymbol = null;
			cashSymbol = null;

			foreach (var descriptor in symbols)
			{
				var symbol = descriptor.Symbol;
				var marketId = descriptor.MarketId;
				var categoryId = descriptor.CategoryId;

				if (symbol.ContractType == ContractType.FutureContract)
				{
					var compareTime = settings != null
						                  ? GetContractExpiration(symbol, marketId, categoryId, defaultDaysBeforeExpiration, settings)
						                  : GetServerContractExpiration(symbol, serverContinuesExpirationCache, defaultDaysBeforeExpiration);

					// A future is dropped once its rollover date is today or earlier. With 5 days
					// and expiry on the 20th, it drops from the 15th.
					if (!(compareTime <= DateTime.Today))
					{
						// Ties keep the first entry, and the comparison uses the real expiration
						// rather than the rollover date.
						if (currentSymbol == null || symbol.ContractExpiration < currentSymbol.ContractExpiration)
						{
							currentSymbol = symbol;
						}
					}
				}
				else if (symbol.ContractType == ContractType.FutureContinuous)
				{
					continuousSymbol = symbol;
				}
				else if (symbol.ContractType == ContractType.FutureCash)
				{
					cashSymbol = symbol;
				}
			}
		}

		private static DateTime GetContractExpiration(Symbol symbol, long marketId, long categoryId, int defaultDaysBeforeExpiration, RolloverSettings settings)
		{
			DateTime? time = null;

			if (settings != null)
			{
				time = settings.GetExpirationDateFor(marketId, categoryId, symbol.ContractExpiration);
			}

			if (time == null)
			{
				// The fallback used when the settings have no date for this market and category:
				// expiry minus the default days.
				time = symbol.ContractExpiration.AddDays(-defaultDaysBeforeExpiration);
			}

			return time.Value;
		}

		private static DateTime GetServerContractExpiration(Symbol symbol,
			ContinuousContractTransitionDateData[] serverContinuesExpirationCache,
			int defaultDaysBeforeExpiration)
		{
			if (serverContinuesExpirationCache != null)
			{
				// The cache is in contract order, so the previous entry's date marks when this
				// contract becomes current. A match at index 0 has no previous entry and uses the
				// default-days rule.
				var index = serverContinuesExpirationCache.IndexOf(x => x.SymbolId == symbol.Id);
				if (0 < index &&  index <= serverContinuesExpirationCache.Length)
				{
					// One day before the previous transition date; a date of the 10th gives the
					// 9th.
					return serverContinuesExpirationCache[index - 1].Date.AddDays(-1);
				}
			}

			return symbol.ContractExpiration.AddDays(-defaultDaysBeforeExpiration);
		}

		private struct MyData
		{
			/// <summary>
			/// Gets the MarketId.
			/// </summary>
			public long MarketId;

			/// <summary>
			/// Gets the Name.
			/// </summary>
			public string Name;

			/// <summary>
			/// Gets the Description.
			/// </summary>
			public string Description;

			/// <summary>
			/// Gets the ContractExpiration.
			/// </summary>
			public DateTime? ContractExpiration;

			/// <summary>
			/// Gets the ContractType.
			/// </summary>
			public ContractType ContractType;

			/// <summary>
			/// Gets the ContinuousId.
			/// </summary>
			public long ContinuousId;

			/// <summary>
			/// Gets the GMTOffset.
			/// </summary>
			public float GMTOffset;

			/// <summary>
			/// Gets the IsIntradayOnly.
			/// </summary>
			/// <remarks>
			/// Indicates that this symbol should not go Daily and Weekly.
			/// </remarks>
			public bool IsIntradayOnly;
		}
	}
}
