using DataModel;
using ModelView.Models;
using ModelView.Services;
using MV = ModelView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Infragistics.Windows.DockManager;
using Base = Shared.MarketTimeBase;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Common;
using Shared;
using Slps;
using MarketView;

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
            var licensedMarkets = portfolio.GetMarkets().Where(cm => ViewMarket.CanOpenMarket(cm)).ToList();

			var problems = portfolio.GetSymbols()
				.Where(symbol => symbol.Market.IsNullOrEmpty())
				.ToList()
				.Where(symbol => licensedMarkets.Without(cm => cm.Name == symbol.Market));

			// Nothing is changed or shown when no symbol is found.
			if (problems.IsNone()) return;

			// The portfolio becomes read-only whenever at least one symbol is reported, before the
			// user sees the warning.
			IsReadOnly = true;

			var builder = new StringBuilder(Strings.Message1918);
			builder.AppendBlankAfter();
			foreach (var problem in problems) {
				// The market code is read before SetDefaultMarketFor resets the symbol, so the
				// warning shows the market it had.
				var market = Markets.ToCode(problem.Market);
				builder.AppendFormat(Strings.Message1919, problem.Ticker, market);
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
			return Path.Combine(Portfolio.FileDirectory(), Name + Portfolio.FileDialogFilter);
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
        /// Loads a <see cref="Portfolio"/> <see cref="Portfolio"/>. 
        /// Not allowed if currently has a <see cref="Portfolio"/>
        /// </summary>
        private async Task OpenViewAsync(ViewKind viewKind) {

            using (WindowLogic.ShowWaitCursor()) {
                await OpenFileAsync(viewKind);
            }
        }

		/// <summary>
		/// Opens the file with the given filename directly
		/// </summary>
		public async Task OpenFileDirectAsync(string fileToOpen, bool forceOpen) {
			// Reopening the already open file is skipped unless forceOpen is set.
			if (FileName != fileToOpen || forceOpen) {
				using (WindowLogic.ShowWaitCursor())
				using (Log.DebugRunTime("{0}.OpenFileDirectAsync(fileToOpen={1},forceOpen={2})", Name, fileToOpen, forceOpen)) {
					// Clearing the name lets the newly opened file supply the displayed name.
					_name = null; //reset so the new name will be displayed
					FileName = fileToOpen;
					HasBeenSaved = true;
					try {
						// Valid regions are cleared before opening, so they are rebuilt for the
						// file being loaded.
						ApplicationContext.Instance.ValidRegions.Clear(); //reset - sick way to do it piggy backed. Called first time, after it doesnt matter
						await OpenViewAsync(ViewKind.Main);
					}
					catch (Exception e) {
						// Any failure while opening is logged and the workspace is cleared rather
						// than the exception reaching the caller.
						Log.Warn("Couldn't CreateFromFileAsync() - {0}", e.PrintFullMessage());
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
            // Available indicators are keyed by Id; two available indicators sharing an Id make
            // ToDictionary throw, and every later lookup assumes the key exists.
            var avail = available.Select(x => x.Indicator).ToDictionary(x => x.Id());

            // The pairs are copied into a list first because RemoveIndicator changes the grid's
            // indicators, and removing while still enumerating them would break the loop.
            foreach (var tuple in portfolio.GetGrids().SelectMany(grid => grid.GetIndicators().Select(indicator => new { Grid = grid, Indicator = indicator })).Where(pair => !avail.ContainsKey(pair.Indicator.Id())).ToList()) {
                portfolio.RemoveIndicator(tuple.Grid, tuple.Indicator);
            }
            // Charts get the same treatment as grids, again copying the pairs before removing so
            // enumeration is not disturbed.
            foreach (var tuple in portfolio.GetCharts().SelectMany(chart => chart.GetIndicators().Select(indicator => new { Chart = chart, Indicator = indicator })).Where(pair => !avail.ContainsKey(pair.Indicator.Id())).ToList()) {
                portfolio.RemoveIndicator(tuple.Chart, tuple.Indicator);
            }

            // By now only indicators still available remain, but the Id check is kept before each
            // dictionary lookup.
            foreach (var chart in portfolio.GetCharts()) {
                var indicators = chart.GetIndicators();
                foreach (var indicator in indicators) {
                    if (avail.ContainsKey(indicator.Id())) {
                        // Styles are merged only for indicators with no menu that allow nulls, and
                        // only for items whose IDName matches an available item and whose style
                        // differs.
                        if (indicator.Menu == null) {
                            if (indicator.AllowNulls) {
                                var aIndicator = avail[indicator.Id()];
                                foreach (var item in indicator.GetItems()) {
                                    var active = aIndicator.GetItems().FirstOrDefault(x => x.IDName() == item.IDName());
                                    if (active != null) {
                                        if (item.Style != active.Style) {
                                            item.Style = StyleHelper.Merge((uint)item.Style, 0x200u, active.Style);
                                        }
                                    }
                                }   
                            }
                        }
                        // A stored region not in the current valid regions is replaced by the
                        // region of the matching available indicator.
                        if (!indicator.Region().In(ApplicationContext.Instance.ValidRegions)) {
                            var active = avail[indicator.Id()];
                            indicator.SetRegion(active.Region());
                        }
                    }
                }
                CheckCoreGaugeTransitionToIndicatorItem(portfolio,chart,indicators);
            }
        }

        private static void CheckCoreGaugeTransitionToIndicatorItem(Portfolio portfolio, Chart chart, IEnumerable<Indicator> indicators) {
            // This adjustment applies only to the portfolio with exactly this name; every other
            // portfolio is left untouched.
            if (portfolio.Name != "aaaCoreSetLineTransition") return;

            var aiCoreIndicator = indicators.FirstOrDefault(i => i.AccessType == IndicatorAccessType.AITraining);
            // ReSharper disable once JoinNullCheckWithUsage
            if (aiCoreIndicator == null) return;
            var gaugeItem=aiCoreIndicator.GetItems()?.FirstOrDefault(i => i.ColumnName()== "aiVolatilityHist");
            // ReSharper disable once JoinNullCheckWithUsage
            if (gaugeItem == null) return;

            var sts = chart.GetLines().FirstOrDefault(l => l.StandardLine == StandardLines.STS);
            if (sts != null) sts.Visible = true;
        }

        private async Task ProcessPortfolioAsync(Portfolio portfolio) {
            var newViewModel = new PortfolioViewModel();
            await ApplicationViewModel.Instance.OpenViewModelAsync(newViewModel, ViewKind.None);
            // The portfolio is assigned only after the view model has been opened.
            newViewModel.Portfolio = portfolio;
        }
    }
}
