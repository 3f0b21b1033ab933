/*
 * Removes indicators from the chart, applies view templates and keeps the bar and Heikin-Ashi
 * indicators in step for a chart tab. ReloadRegion and ActivateIndicator follow the same sequence.
 * They raise a "changing" notification, take indicators off ChartModel, its region cache and
 * ChartModelView, and shift the page range. In a finally block they call RefreshViewState and
 * raise the matching "changed" notification, so the two notifications stay paired even when
 * removal throws. ApplyTemplate and ApplyTemplateAsync push a template into ChartModelView and
 * reload indicators. LoadViewSettings copies range, duration and custom dates back from
 * ChartModelView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataModel;
using ModelView;
using ModelView.Controls;
using ModelView.Models;
using ModelView.ViewModels;
using Utility.Helpers;
using BarDuration = Shared.BarDuration;
using IBar = Shared.IBar;
using Region = Shared.Region;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        /// <summary>
        /// For each tree item, looks for a line whose ItemKey equals the item's full abbreviation.
        /// If none is found, the item's ViewModelObject is cleared and the matching line is removed
        /// from ChartModelView. If one is found, the item gets a new Line filled from it, so the
        /// item and the enumerated line are separate objects.
        /// </summary>
        private void SyncTreeItems(ModelView.Models.TreeViewIndicator treeViewIndicator)
        {
            foreach (var treeViewIndicatorItem in treeViewIndicator.IndicatorItems)
            {
                var kvpToRemove = treeViewIndicator.EnumerateLines().FirstOrDefault(kvp => kvp.Value.ItemKey == treeViewIndicatorItem.GetFullAbbreviation());

                if (kvpToRemove.Value == null)
                {
                    treeViewIndicatorItem.ViewModelObject = null;
                    var chartModelViewLine = ChartModelView.GetLine(treeViewIndicatorItem.GetFullAbbreviation());
                    var wasRemoved = ChartModelView.RemoveLine(chartModelViewLine);
                    continue;
                }

                var lineCopy = new Line();
                lineCopy.Copy(kvpToRemove.Value);
                treeViewIndicatorItem.ViewModelObject = lineCopy;
            }
        }

        /// <summary>
        /// Invokes loadCompleted first, then raises the changed notification for just this
        /// indicator with the Low operation.
        /// </summary>
        public void RaiseIndicatorChanged(ViewIndicator indicator, bool toAdd)
        {
            loadCompleted?.Invoke(this, EventArgs.Empty);

            var request = new IndicatorRequest();
            request.Indicators = new List<ViewIndicator> { indicator };
            request.Operation = IndicatorOperation.Low;
            OnIndicatorsChanged(request);
        }

        public void ReloadRegion(Region regionFromIndicator)
        {
            // Both lists are built before anything is removed, so the loops below iterate fixed
            // snapshots rather than live queries over ChartModel.Indicators.
            var indicatorsToRemove = ChartModel.Indicators.Where(indicator => indicator.Region == regionFromIndicator).ToList();
            var activeNotHAIndicator =
                ChartModel.Indicators.Where(indicator => indicator.IsActive == true && indicator.Abbreviation != Shared.IndicatorAbbreviations.Heikinashi);
            // Only items of active indicators other than Heikin-Ashi are deactivated, and only
            // those items that sit in the reloaded region.
            var indicatorItemsToRemove = activeNotHAIndicator.SelectMany(indicator => indicator.IndicatorItems)
                                                             .Where(item => item.Region == regionFromIndicator).ToList();

            var request = new IndicatorRequest { Indicators = indicatorsToRemove, Operation = IndicatorOperation.Low };
            RaiseIndicatorsChanging(request);

            // Captured before removal. When DataBars is null, hasData is false, and the page end
            // is then not restored in the finally block.
            var hasData = DataBars?.Bars.IsAny() ?? false;

            try
            {
                foreach (var viewIndicator in indicatorsToRemove)
                {
                    RemoveFromChart(viewIndicator);

                    ChartModelView.RemoveIndicator(viewIndicator.Indicator);
                }

                foreach (var viewIndicatorItem in indicatorItemsToRemove)
                {
                    viewIndicatorItem.IsActive = false;
                }

                var wasChanged = TryShiftPageRange(ChartModel.Indicators, hasData);
            }
            finally
            {
                RefreshViewState();
                // A custom range pins the page end to CustomDateTo, or to DateTime.MaxValue when
                // CustomDateTo is null. Otherwise the current PageEnd is reapplied after the range
                // shift.
                if (!ApplicationContext.Instance.IsZalveFenPlus && hasData)
                    SetPageEnd(hasCustomDateFrom ? (CustomDateTo ?? DateTime.MaxValue) : PageEnd);

                OnIndicatorsChanged(request);
            }
        }

        /// <summary>
        /// Takes the given indicator off ChartModel and ChartModelView through the same
        /// changing/changed sequence as ReloadRegion.
        /// </summary>
        public void ActivateIndicator(ViewIndicator indicator)
        {
            // The count includes the indicator itself. With one other indicator in its region the
            // count is 2, so the operation is High; if it is alone in the region the count is 1
            // and the operation is Low.
            var hasOtherIndicators = ChartModel.Indicators.Count(ind => ind.Region == indicator.Region) > 1;
            var context = new IndicatorRequest(indicator,
                                               hasOtherIndicators
                                                   ? IndicatorOperation.High
                                                   : IndicatorOperation.Low);

            var hasData = DataBars?.Bars.IsAny() ?? false;
            // When a Heikin-Ashi indicator is being removed, the view indicator matching
            // BarIndicator's abbreviation is also looked up. That bar indicator is recalculated
            // with the Medium operation, and cachedValues is cleared first so the recalculation
            // does not reuse old values.
            var removedIndicators = indicator.BaseAbbreviation == Shared.IndicatorAbbreviations.Heikinashi ? Indicators.FirstOrDefault(i => i.Abbreviation == BarIndicator?.Abbreviation) : null;
            IndicatorRequest removedContext = null;
            if (removedIndicators != null)
            {
                cachedValues = null;
                removedContext = new IndicatorRequest(removedIndicators, IndicatorOperation.Medium);
            }

            // Both changing notifications are raised before the try block, so the finally block
            // always has matching changed notifications to raise.
            RaiseIndicatorsChanging(context);
            if (removedContext != null)
                RaiseIndicatorsChanging(removedContext);
            try
            {
                RemoveFromChart(indicator);

                var wasNotActive = ChartModelView.RemoveIndicator(indicator.Indicator);
                var wasChanged = TryShiftPageRange(ChartModel.Indicators, hasData);
                if (removedIndicators != null)
                {
                    CalculateIndicator(removedIndicators, false);
                    ApplyIndicatorValues(removedIndicators);
                }
                if (hasData) SetPageEnd(hasCustomDateFrom ? (CustomDateTo ?? DateTime.MaxValue) : PageEnd);
            }
            finally
            {
                RefreshViewState();

                if (!ApplicationContext.Instance.IsZalveFenPlus && hasData) SetPageEnd(hasCustomDateFrom ? (CustomDateTo ?? DateTime.MaxValue) : PageEnd);
                OnIndicatorsChanged(context);
                if (removedContext != null)
                {
                    OnIndicatorsChanged(removedContext);
                    // Bar properties are re-notified only when the bar indicator was recalculated
                    // above.
                    NotifyBarPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Shared tail of ReloadRegion and ActivateIndicator. Visibility updates and Heikin-Ashi
        /// syncing run before the property notifications, so listeners read the updated state.
        /// ChartModel.UpdateView and ApplyTemplate2 come last.
        /// </summary>
        private void RefreshViewState()
        {
            UpdateRelativePerformanceVisibility();
            UpdatePatternAvailability();
            UpdateAISentimentVisibility();
            SyncHeikinAshiState();
            MarkPortfolioDirty();

            OnPropertyChangedEx("time_range",
                                "time_period",
                                nameof(CustomDateTo),
                                "CustomDateChosen",
                                nameof(BarDuration),
                                nameof(BarRange));

            ParentTileVM?.Notify(nameof(ChartViewModel2.CustomDateTo));

            ChartModel.UpdateView();

            ApplyTemplate2(true);
        }

        /// <summary>
        /// Keeps BarIndicator inactive exactly while an active Heikin-Ashi indicator shares its
        /// region. barIndicatorHidden records that this method hid the bar indicator, so it is
        /// re-enabled only in that case. Example: Heikin-Ashi is active in the bar's region, so the
        /// flag becomes true and BarIndicator.IsActive becomes false. Once Heikin-Ashi goes
        /// inactive, BarIndicator is set active again and the flag is reset. A bar indicator that
        /// was inactive for any other reason is left untouched.
        /// </summary>
        private void SyncHeikinAshiState()
        {
            if (BarIndicator == null) return;
            if (HeikinAshiIndicator == null || HeikinAshiIndicator.IsActive == false)
            {
                if (barIndicatorHidden)
                {
                    BarIndicator.IsActive = true;
                    barIndicatorHidden = false;
                }
                return;
            }

            barIndicatorHidden = HeikinAshiIndicator.Region == BarIndicator.Region;
            BarIndicator.IsActive = !barIndicatorHidden;
        }

        public bool IsViewDirty => ChartModel.View.IsDirty;


        /// <summary>
        /// Does nothing when no chart indicator has the description's AbbreviationHash. Otherwise
        /// it removes the indicator by Id and abbreviation, and from the region cache entry for
        /// that indicator's Region.
        /// </summary>
        private void RemoveFromChart(ViewIndicator indicatorDescription)
        {
            var indicatorToRemove = ChartModel.GetIndicatorByHash(indicatorDescription.AbbreviationHash);
            if (indicatorToRemove != null)
            {
                var wasRemoved = ChartModel.RemoveIndicator(indicatorToRemove.Id, indicatorToRemove.Abbreviation);
                regionCache[indicatorToRemove.Region].RemoveIndicator(indicatorToRemove);
            }
        }

        /// <summary>
        /// Chart indicators take precedence over the tree lookup. Returns null when neither source
        /// knows the abbreviation.
        /// </summary>
        protected DataModel.Indicator FindIndicator(string abbreviation)
        {
            var indicator = ChartModel.GetByAbbreviation(abbreviation);

            if (indicator == null)
                indicator = IndicatorHelpers.GetTreeIndicator(abbreviation);

            return indicator?.Indicator;
        }

        /// <summary>
        /// Auction-value items are skipped. Each remaining item's line is resolved in this order: a
        /// line already in ChartModel under the full name, then the item's own ViewModelObject if
        /// it is a Line, then a new Line built from the item's flags and active state with an empty
        /// color.
        /// </summary>
        private void UpdateIndicatorItems(ViewIndicator indicator)
        {
            var viewIndicatorItems =
                indicator.IndicatorItems.Where(line => line.Abbreviation != Shared.Constants.AuctionValue);

            foreach (var viewIndicatorItem in viewIndicatorItems)
            {
                var itemName = indicator.Indicator.FullAbbreviation(viewIndicatorItem.IndicatorItem);

                var foundLine = ChartModel.FindLineByName(itemName);

                if (foundLine == null)
                {
                    foundLine = viewIndicatorItem.ViewModelObject as Line;
                    if (foundLine == null)
                    {
                        foundLine = new Line();
                        foundLine.Flags = (int)viewIndicatorItem.Flags;
                        foundLine.IsVisible = viewIndicatorItem.IsActive;
                        foundLine.ItemKey = itemName;
                        foundLine.ActiveColor = "";
                    }
                }

                viewIndicatorItem.ViewModelObject = foundLine;
                ChartModel.AddOrUpdateIndicatorItem(viewIndicatorItem);
                // Any ChartModelView line with the same ItemKey is removed before the add, so the
                // view holds one line per key.
                var viewModelLine = ChartModelView.Lines.FirstOrDefault(line => line.ItemKey == foundLine.ItemKey);

                if (viewModelLine != null)
                {
                    var wasRemoved = ChartModelView.RemoveLine(viewModelLine);
                }
                var addLine = ChartModelView.AddLine(foundLine);
            }
        }

        /// <summary>
        /// IsSetExecuted stays false while indicators are cleared, the template is applied and
        /// indicators are reloaded. Each Task.Delay(1) ends the synchronous part of the method, and
        /// the rest resumes as a continuation.
        /// </summary>
        public async Task ApplyTemplateAsync(DataModel.Template template)
        {
            var      barRange     = Range;
            IsSetExecuted = false;
            ChartModel.ClearIndicatorsAndItems();

            await Task.Delay(1);

            template.ApplyTemplateToView(ChartModelView);
            ReloadIndicators(false);

            // Set from Range after the reload, then notified explicitly.
            time_range = Range;

            OnPropertyChangedEx(nameof(time_range));
            await Task.Delay(1);

            IsSetExecuted = true;
        }

        /// <summary>
        /// The template is written into ChartModelView only when the view has no template or
        /// overrideViewTemplate is true. Only in that case are the view settings reloaded from it.
        /// Indicators are reloaded either way.
        /// </summary>
        public void ApplyTemplate(DataModel.Template template, bool overrideViewTemplate)
        {
            RaiseIndicatorsChanging(IndicatorRequest.Empty);
            try
            {
                var duration = Duration;
                MarkPortfolioDirty();

                if (ChartModelView.IsNoneTemplate || overrideViewTemplate)
                {
                    template.ApplyTemplateToView(ChartModelView);
                    LoadViewSettings();
                }

                ReloadIndicators(false);

                // A custom range pins the page end to CustomDateTo, falling back to
                // DateTime.MaxValue; any other range moves to the next page.
                if (hasCustomDateFrom)
                    SetPageEnd(CustomDateTo ?? DateTime.MaxValue);
                else
                    GoToNextPage();
            }
            finally
            {
                OnIndicatorsChanged(IndicatorRequest.Empty);
            }

        }

        /// <summary>
        /// The standard template is always shown as "User". Any other template shows its name with
        /// the view suffix stripped.
        /// </summary>
        private void SetTemplateById(Guid indicatorGuid)
        {
            ChartModelView.TemplateRefID = indicatorGuid;

            Template = BusinessServer.TemplateManager.Instance.GetTemplate(indicatorGuid);

            if (BusinessServer.TemplateManager.Instance.StandardTemplate.RefID == indicatorGuid)
            {
                TemplateName = "User";
                return;
            }

            TemplateName = ViewManager.StripViewSuffix(Template.Name);
        }

        /// <summary>
        /// hasCustomDateFrom is true only when the copied Range is Custom. The page range is
        /// shifted with hasData false, and PageEnd is then taken from LastPageEnd.
        /// </summary>
        internal void LoadViewSettings()
        {
            Range = ChartModelView.Range;
            barRangeText = Range.Description();
            Duration = ChartModelView.Duration;
            hasCustomDateFrom = Range == Shared.BarRange.Custom;
            chartStart = ChartModelView.CustomDateFrom;
            chartEnd = ChartModelView.CustomDateTo;

            var wasChanged = TryShiftPageRange(ChartModel.Indicators, false);
            PageEnd = LastPageEnd;
            NotifyBarPropertiesChanged();
        }

        /// <summary>
        /// ChartModel is cast from chartView.Model, so a model of another type throws here. Periods
        /// are initialized last, after the contract, model and exchange have been set.
        /// </summary>
        public void Initialize(ViewContext chartView)
        {
            Contract =              new ViewContract(chartView.Contract.Symbol);
            ChartModel =            (ChartViewModel)chartView.Model;
            exchange =              BusinessServer.DataMgr.Instance.Exchange(MarketFromSymbol(Symbol).ExchangeId);
            InitializePeriods(chartView);
        }

        /// <summary>
        /// Only LookForwardBar instances can be visible. Under a custom range with DataEnd set, the
        /// range must run to now. Any other range passes this check, and the bar is then visible
        /// only when its start time is pre-market or post-close.
        /// </summary>
        public bool IsLookForwardBarVisible(IBar bar)
        {
            var isInRange = Range == Shared.BarRange.Custom && DataEnd != DateTime.MinValue
                                ? IsCustomDateToNow
                                : true;
            if (isInRange && bar is LookForwardBar)
                return IsPreMarketOrPostClose(bar.StartTime);
            return false;
        }

        /// <summary>
        /// Disconnects every view indicator from the view.
        /// </summary>
        public void Dispose()
        {
            foreach (var viewIndictor in Indicators)
                viewIndictor.DisconnectFromView();
        }

        public bool AnnotationsEditing
        {
            get => annotationsEditingFlag;
            set
            {
                var wasChanged = SetPropertyWithDependents(ref annotationsEditingFlag, value, new[] { "", "", "", "", "" });
            }
        }

        public AnnotationKind AnnotationsKind
        {
            get => annotationKind;
            private set => annotationKind = value;
        }
    }
}
