using BusinessServer;
using DataModel;
using ModelView.Models;
using ModelView.Services;
using ModelView.Views.Helpers;
using MV = ModelView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Infragistics.Windows.DockManager;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Common;
using Shared;
using Slps;
using MarketView;
using ViewMarket = ModelView.Models.ViewMarket;

namespace ModelView.ViewModels {
    /// <summary>
    /// An <see cref="ObservableViewModel"/>. Handles the loading/saving of a
    /// <see cref="Portfolio"/>
    /// </summary>
    internal sealed partial class PortfolioViewModel : ObservableViewModel {
        // ====================================================================
        // private functions
        // ====================================================================
        private void ValidatePortfolio(Portfolio portfolio) {
            var licensedMarkets = GetComplexMarkets(portfolio).Where(cm => ViewMarket.CanOpenMarket(cm)).ToList();

			var problems = portfolio.GetSymbols()
				.Where(symbol => symbol.MarketId == 0)
				.ToList()
				.Where(symbol => licensedMarkets.IsNone(cm => cm.MarketId == symbol.MarketId));

			// Nothing is changed or shown when no symbol is found.
			if (problems.IsNone()) return;

			// The portfolio becomes read-only whenever at least one symbol is reported, before the
			// user sees the warning.
			IsReadOnly = true;

			var builder = new StringBuilder(Strings.Message1918);
			builder.AppendLine().AppendLine();
			foreach (var problem in problems) {
				// The market name is read before SetDefaultMarketFor resets the symbol, so the
				// warning shows the market it had.
				var market = DataMgr.Instance.GetMarket(problem.MarketId)?.MarketName;
				builder.AppendFormat(Strings.Message1919, problem.Name, market);
				portfolio.SetDefaultMarketFor(problem);
			}
			new MessageService().ShowWarning(builder.ToString());
		}

		private void SetupNewName() {
			Log.Info("SetupNewName()");

			// The counter is incremented before formatting, so each call consumes a new number
			// even if the name is never saved.
			_name = string.Format(UiStrings.DefaultPortfolioNameFormat, ++_count);
			HasBeenSaved = false;
			FileName = BuildFileName();
			OnPropertyChangedEx(nameof(Name), nameof(Portfolio));
		}

		private string BuildFileName() {
			return Path.Combine(PortfolioManager.Instance.Directory, Name + PortfolioManager.Instance.Serializer.FileExtension);
		}

		/// <summary>
		/// Tells all open <see cref="ViewBase"/> to end their updating
		/// </summary>
		private void OnEndUpdateOpenViews() {
			// The handler is copied to a local so an unsubscribe between the check and the call
			// cannot cause a null invocation.
			var handler = endUpdateHandler;
			if (handler==null) return;
			handler(this, EventArgs.Empty);
		}



        //========================================================================
        // Opening and saving - to enable Open with Explorer
        //========================================================================

        /// <summary>
        /// Opens the portfolio's symbols in views of the given kind.
        /// </summary>
        private async Task OpenViewAsync(ViewKind viewKind) {

            using (new Views.Helpers.WaitCursor()) {
                await CollectionHelper.OpenViewsAsync(viewKind, _symbols, null);
            }
        }

		/// <summary>
		/// Opens the file with the given filename directly
		/// </summary>
		public async Task OpenFileDirectAsync(string fileToOpen, bool forceOpen) {
			// Reopening the already open file is skipped unless forceOpen is set.
			if (FileName != fileToOpen || forceOpen) {
				using (new Views.Helpers.WaitCursor())
				using (Log.StartTimer("{0}.OpenFileDirectAsync(fileToOpen={1},forceOpen={2})", Name, fileToOpen, forceOpen)) {
					// Clearing the name lets the newly opened file supply the displayed name.
					_name = null; //reset so the new name will be displayed
					FileName = fileToOpen;
					HasBeenSaved = true;
					try {
						// Valid regions are cleared before opening, so they are rebuilt for the
						// file being loaded.
						ApplicationContext.Instance.ValidRegions.Clear(); //reset - sick way to do it piggy backed. Called first time, after it doesnt matter
						await OpenFileAsync(fileToOpen, forceOpen);
					}
					catch (Exception e) {
						// Any failure while opening is logged and the workspace is cleared rather
						// than the exception reaching the caller.
						Log.Warning(e, "Couldn't CreateFromFileAsync()");
						Clear();
					}
				}
			}
		}

        /// <summary>
        /// Analyses all the indicators contained in the <see cref="Portfolio"/>
        /// and sets their previous content as the first of the menu items.
        /// Also removes indicators that don't exist anymore
        /// </summary>
        /// <param name="portfolio"></param>
        /// <param name="available"></param>
        public void FixPortfolioIndicators(Portfolio portfolio,
            IEnumerable<TreeViewIndicator> available) {
            // Available indicators are keyed by name; of two available indicators with the same
            // name the first counts.
            var avail = available.Select(x => x.Indicator).GroupBy(x => x.Name).ToDictionary(g => g.Key, g => g.First());

            // The pairs are copied into a list first because RemoveIndicator changes the grid's
            // indicators, and removing while still enumerating them would break the loop.
            foreach (var tuple in portfolio.GetHistoryGrids().SelectMany(grid => grid.GetIndicators().Select(indicator => new ColumnLabelPair<Indicator, HistoryGrid>(indicator, grid))).Where(pair => !avail.ContainsKey(pair.Column.Name)).ToList()) {
                tuple.ItemKey.RemoveIndicator(tuple.Column);
            }
            // Charts get the same treatment as grids, again copying the pairs before removing so
            // enumeration is not disturbed.
            foreach (var tuple in portfolio.GetCharts().SelectMany(chart => chart.GetIndicators().Select(indicator => new ColumnLabelPair<Indicator, Chart>(indicator, chart))).Where(pair => !avail.ContainsKey(pair.Column.Name)).ToList()) {
                tuple.ItemKey.RemoveIndicator(tuple.Column);
            }

            // By now only indicators still available remain, but the name check is kept before each
            // dictionary lookup.
            foreach (var chart in portfolio.GetCharts()) {
                var indicators = chart.GetIndicators();
                foreach (var indicator in indicators) {
                    if (avail.ContainsKey(indicator.Name)) {
                        // Item flags are merged only for optional indicators, and only for items
                        // whose name matches an available item and whose flags differ.
                        if (indicator.IsOptional) {
                                var availableIndicator = avail[indicator.Name];
                                foreach (var item in indicator.GetIndicatorItems()) {
                                    var active = availableIndicator.GetIndicatorItems().FirstOrDefault(x => x.Name == item.Name);
                                    if (active != null) {
                                        if (item.Flags != active.Flags) {
                                            item.Flags = StyleHelper.Merge(item.Flags, 0x200, active.Flags);
                                        }
                                    }
                                }   
                        }
                        // A stored region not in the current valid regions is replaced by the
                        // region of the matching available indicator.
                        if (!indicator.Region.In(ApplicationContext.Instance.ValidRegions)) {
                            var active = avail[indicator.Name];
                            indicator.Region = active.Region;
                        }
                    }
                }
                CheckCoreGaugeTransitionToIndicatorItem(portfolio,chart,indicators);
            }
        }

        private static void CheckCoreGaugeTransitionToIndicatorItem(Portfolio portfolio, Chart chart, IEnumerable<Indicator> indicators) {
            // This adjustment applies only to the portfolio with exactly this name; every other
            // portfolio is left untouched.
            if (PortfolioManager.Instance.Name != "aaaCoreSetLineTransition") return;

            var aiCoreIndicator = indicators.FirstOrDefault(i => i.GroupType == IndicatorGroupType.AICore);
            // ReSharper disable once JoinNullCheckWithUsage
            if (aiCoreIndicator == null) return;
            var gaugeItem=aiCoreIndicator.GetIndicatorItems()?.FirstOrDefault(i => i.Abbreviation== "aiVolatilityHist");
            // ReSharper disable once JoinNullCheckWithUsage
            if (gaugeItem == null) return;

            var line = chart.GetLines().FirstOrDefault(l => l.ItemKey == IndicatorAbbreviationsHelper.FullAbbreviation(aiCoreIndicator, gaugeItem));
            if (line != null) line.IsVisible = true;
        }

    }
}
