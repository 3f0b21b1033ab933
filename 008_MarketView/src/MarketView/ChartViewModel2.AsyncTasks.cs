/*
 * Runs the chart's asynchronous changes: activating one indicator, rebuilding indicators and
 * custom lines, switching the symbol, reloading the standard template and going online. Indicator
 * paths end in ApplyIndicatorsAsync, while the symbol switch and going online end in
 * InitializeAsync. Order matters because chart state is cleared before it is rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusinessServer;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Messaging;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, System.IDisposable, ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        private async Task ActivateIndicatorAsync(ViewIndicator indicator)
        {
            // A null IsActiveEx counts as inactive, so such an indicator is never applied.
            if (!indicator.IsActiveEx.GetValueOrDefault())
            {
                return;
            }

            await ApplyIndicatorsAsync(new[] { indicator }, IndicatorOperation.Low);
        }

        private async Task RefreshCustomLinesAsync(List<ViewIndicator> indicators, List<CustomLine2> customLines)
        {
            var checker = new RegionIndicatorChecker { Indicators = indicators };
            // Only custom lines that the checker accepts for these indicators are kept.
            var availableLines = customLines.Where(checker.IsCustomLineAvailable).ToList();
            SyncCustomLines(availableLines);
            // Refreshes from the checker's Indicators list, after the custom lines have been
            // synced.
            await RefreshIndicatorsAsync(checker.Indicators);
        }

        internal async Task RefreshIndicatorsAsync(List<ViewIndicator> indicators)
        {
            var ordered = indicators.OrderBy(GetIndicatorOrder).ToList();

            // ToList takes a snapshot, so RemoveFromChart can change Indicators while this loop
            // runs.
            foreach (var indicator in Indicators.ToList())
            {
                RemoveFromChart(indicator);
            }

            ChartModelView.ClearIndicators();
            await ApplyIndicatorsAsync(ordered, IndicatorOperation.Low);
        }

        private async Task ApplySymbolAsync(ViewSymbol symbol)
        {
            var chart = ChartModel?.View as DataModel.Chart;
            // Without a DataModel.Chart view, the method returns before Contract or any other
            // state is touched.
            if (chart == null)
            {
                return;
            }

            Contract = new ViewContract(symbol);
            // Symbol is read only after Contract has been replaced.
            exchange = DataMgr.Instance.Exchange(MarketFromSymbol(Symbol).ExchangeId);

            // Snapshot the matching lines first, so removing them does not disturb enumeration of
            // CustomLines.
            foreach (var line in ChartModel.CustomLines.Where(DelegateCache.Instance.IsCustomLineKindZero).ToList())
            {
                ChartModel.CustomLines.Remove(line);
            }

            RaiseStateChanged();
            ClearRiskManagements();
            chart.Symbol = symbol.Symbol;
            ClearBarCache();

            // Runs after chart.Symbol is set and the bar cache is cleared.
            await InitializeAsync();

            ApplyTemplate2(false);
            OnPropertyChangedEx(new[] { ResourceStrings.Lookup(96562), ResourceStrings.Lookup(105671) });
        }

        private async Task ReloadTemplateAsync()
        {
            TemplateManager.Instance.ResetTemplate(DataMgr.StandardTemplate, new ViewType[1]);
            IndicatorTreeBuilder.LoadTemplateIndicators(DataMgr.StandardTemplate, new ViewType[1]);

            await ApplyTemplateAsync2(DataMgr.StandardTemplate);

            // The message is sent only after the template has been applied.
            Messenger.Default.Send(new TemplateChangedMessage(DataMgr.StandardTemplate));
        }

        private async Task GoOnlineAsync()
        {
            // Setting the app online and clearing the flag happens once; initialization runs
            // either way.
            if (isLookForwardEnabled)
            {
                MainViewModel.Instance.IsOnline = true;
                isLookForwardEnabled = false;
            }

            await InitializeAsync();
        }
    }
}
