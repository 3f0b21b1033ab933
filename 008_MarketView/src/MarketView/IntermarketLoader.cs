/*
 * Loads a selected market into the correlation view-model and derives everything the view shows
 * from it. LoadSelection accepts a market, symbol or market-info model, resolves the data-model
 * market and exchange, takes the contract type and bar duration from the market's symbols, asks
 * the market service for a default correlation symbol and sometimes a fallback, then fills the
 * category and historical-range text. DefaultSymbolName and SymbolHeader branch on the stored
 * contractType, so they reflect the last load. IsLoading is set for the whole load, and
 * RaiseSeasonalityPropertiesChanged is called afterwards even when loading fails.
 */
using DataModel;
using ModelView;
using ModelView.Models;
using ModelView.Views;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace MarketView
{
	internal sealed partial class IntermarketLoader : ViewModelBase
	{
		/// <summary>
		/// This and the other three axis setters are private and raise no change notification
		/// themselves.
		/// </summary>
		public float SeasonalityAxisMin
		{
			get
			{
				return seasonalityMinValue;
			}
			private set
			{
				seasonalityMinValue = value;
			}
		}

		public float SeasonalityAxisMax
		{
			get
			{
				return seasonalityMaxValue;
			}
			private set
			{
				seasonalityMaxValue = value;
			}
		}

		public float ConfidenceAxisMin
		{
			get
			{
				return confidenceMinValue;
			}
			private set
			{
				confidenceMinValue = value;
			}
		}

		public float ConfidenceAxisMax
		{
			get
			{
				return confidenceMaxValue;
			}
			private set
			{
				confidenceMaxValue = value;
			}
		}

		public string IntermarketCorrelationError
		{
			get
			{
				return intermarketCorrelationErrorText;
			}
			set
			{
				// SetProperty gets the property name as a literal, so renaming the property means
				// updating this string too.
				SetProperty<string>(ref intermarketCorrelationErrorText, value, "IntermarketCorrelationError");
			}
		}

		public string DefaultSymbolName
		{
			get
			{
				// Empty when no correlation symbol was resolved, for example after a load whose
				// contract type mapped to no requested type.
				if (symbol == null)
				{
					return string.Empty;
				}
				// Continuous and Active show the bare exchange symbol, Specific, Adjusted and
				// Custom add one looked-up suffix, and any other value adds a different one.
				switch (contractType)
				{
				case Shared.ContractType.Continuous:
				case Shared.ContractType.Active:
					return ExchangeSymbol;
				case Shared.ContractType.Specific:
				case Shared.ContractType.Adjusted:
				case Shared.ContractType.Custom:
					return ExchangeSymbol + ResourceStrings.Lookup(115470);
				default:
					return ExchangeSymbol + ResourceStrings.Lookup(115491);
				}
			}
		}

		public string SymbolHeader
		{
			get
			{
				// Uses the same three groups as DefaultSymbolName, so the header and the symbol
				// name always match.
				switch (contractType)
				{
				case Shared.ContractType.Continuous:
				case Shared.ContractType.Active:
					return "Symbol header and selector";
				case Shared.ContractType.Specific:
				case Shared.ContractType.Adjusted:
				case Shared.ContractType.Custom:
					return "The symbol below will be automatically changed to match the current contract.";
				default:
					return "The symbol below will be automatically changed to match the current contract, but considering the expiration of the CURRENT contract.";
				}
			}
		}

		public string ErrorText
		{
			get
			{
				return errorText;
			}
			set
			{
				SetProperty<string>(ref errorText, value, "ErrorText");
			}
		}

		public void LoadSelection(object withModel)
		{
			// Breadcrumb that is overwritten after each stage, so the error report names the last
			// stage reached before a failure.
			string location = "";
			IsLoading = true;
			try
			{
				// Only a ViewMarket clears fallbackSymbol. The other inputs keep the earlier
				// fallback, which stops the Adjusted branch below from choosing a new one.
				if (withModel is ModelView.Models.ViewMarket viewMarket)
				{
					market2 = viewMarket;
					fallbackSymbol = null;
				}
				else if (withModel is ModelView.Models.ViewSymbol viewSymbol)
				{
					market2 = ModelView.Models.ViewMarket.Create(viewSymbol.Market, false);
					SelectedSymbol = viewSymbol;
				}
				else
				{
					// Any other model type throws. The exception is caught below and reported as
					// non-critical.
					if (!(withModel is MarketInfo marketInfo))
					{
						throw new Exception("Invalid model in Correlation view");
					}
					market2 = ModelView.Models.ViewMarket.Create(((MarketInfo)withModel).MarketId, false);
					// Picks the first symbol whose MarketId matches, or null when none does.
					SelectedSymbol = market2.AllSymbols.FirstOrDefault((ModelView.Models.ViewSymbol s) => s.MarketId == marketInfo.MarketId);
				}
				if (market2 != null)
				{
					market = ModelView.Models.ApplicationContext.Instance.MarketService.GetDataModelMarketById(market2.MarketId);
					location = market2.MarketId + " => " + market;
					exchange = ModelView.Models.ApplicationContext.Instance.MarketService.GetExchangeByName(market.ExchangeSymbol);
					location = string.Format(ResourceStrings.Lookup(115658), exchange, market.ExchangeSymbol);
					// If the market has no symbols, contractType keeps its value from the previous
					// load.
					ModelView.Models.ViewSymbol firstSymbol = market2.Symbols.FirstOrDefault();
					if (firstSymbol != null)
					{
						contractType = firstSymbol.Symbol.Type;
					}
					// Forex markets use minute bars and all other markets use daily bars.
					Duration = ((!market2.IsForex) ? Shared.BarDuration.Day : Shared.BarDuration.Minute);
					location = "Contract: " + contractType;
					List<SymbolDescriptor> descriptors = new List<SymbolDescriptor>();
					// Each assigned symbol is given the shared Duration and contributes one
					// descriptor. Disposing in finally matches what foreach would do.
					IEnumerator<ModelView.Models.ViewSymbol> enumerator = LinqHelper.WhereAssigned<ModelView.Models.ViewSymbol>(market2.Symbols).GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ModelView.Models.ViewSymbol current = enumerator.Current;
							current.Duration = Duration;
							descriptors.Add(new SymbolDescriptor(current.Symbol, current.Market, current.Market));
						}
					}
					finally
					{
						if (enumerator != null)
						{
							enumerator.Dispose();
						}
					}
					location = "request1";
					// Continuous and Active map to themselves and the three dated types map to
					// Adjusted. Any other type stays null, which clears both symbols below.
					Shared.ContractType? requestedType = null;
					switch (contractType)
					{
					case Shared.ContractType.Continuous:
						requestedType = Shared.ContractType.Continuous;
						break;
					case Shared.ContractType.Active:
						requestedType = Shared.ContractType.Active;
						break;
					case Shared.ContractType.Specific:
					case Shared.ContractType.Adjusted:
					case Shared.ContractType.Custom:
						requestedType = Shared.ContractType.Adjusted;
						break;
					}
					location = "request2: " + requestedType;
					if (requestedType.HasValue)
					{
						// requestedType only decides whether this lookup runs. The call itself
						// always receives Continuous, the switching-days setting, the duration,
						// the descriptors and their symbols.
						symbol = ModelView.Models.ApplicationContext.Instance.MarketService.GetDefaultCorrelationSymbol(Shared.ContractType.Continuous, ModelView.Models.ApplicationContext.Instance.FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching, Duration, descriptors, descriptors.Select((SymbolDescriptor sd) => sd.Symbol));
						location = "requested1 " + symbol;
						if (requestedType.Value == Shared.ContractType.Adjusted && fallbackSymbol == null)
						{
							// Takes the first market symbol that is also in Symbols, or simply the
							// first symbol when Symbols is null.
							fallbackSymbol = market2.Symbols.Where(delegate(ModelView.Models.ViewSymbol ss)
							{
								List<ModelView.Models.ViewSymbol> symbols = Symbols;
								return symbols == null || symbols.Contains(ss);
							}).FirstOrDefault();
							location = "req3 " + fallbackSymbol;
						}
					}
					else
					{
						symbol = null;
						fallbackSymbol = null;
						location = "no reqs";
					}
					Category = BuildMarketLabel();
					location = "Market category: " + Category;
					// Uses the market symbol that matches ExchangeSymbol, and falls back to the
					// correlation symbol when none matches.
					DataModel.Symbol historySymbol = market2.Symbols.Select((ModelView.Models.ViewSymbol s) => s.Symbol).FirstOrDefault((DataModel.Symbol s) => s.ExchangeSymbol == ExchangeSymbol) ?? symbol;
					(Oldest, Newest, _, _, _, _) = ModelView.Models.ApplicationContext.Instance.DataService.GetHistoricalStatistics(historySymbol, Shared.BarDuration.Day);
					// The footnote is added only for a Custom history symbol. Otherwise it is an
					// empty string.
					string footnote = ((historySymbol != null && historySymbol.Type == Shared.ContractType.Custom) ? "* Relevant historical data are taken from the futures continuous contract." : "");
					HistoricalInfo = string.Format(ResourceStrings.Lookup(116133), Oldest, footnote);
					location = "HistoricalInfo " + HistoricalInfo;
				}
			}
			catch (Exception ex)
			{
				// The report combines the last breadcrumb with the incoming model, so the failing
				// stage and input can be identified.
				ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, location + " // " + withModel, false);
			}
			finally
			{
				// Runs on both success and failure, so the loading flag is always cleared and
				// listeners are refreshed.
				IsLoading = false;
				RaiseSeasonalityPropertiesChanged();
			}
		}
	}
}
