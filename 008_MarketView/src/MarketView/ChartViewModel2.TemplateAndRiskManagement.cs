/*
 * Builds the indicator menu and the bar-range list, swaps the chart's symbol, and decides whether
 * the chart still matches its saved template. ApplyTemplate2 clones both the template's chart and
 * the current chart, with CloneChart filling in defaults so that unset values don't count as
 * differences. It then sets the dirty flag through NotifyChartChanged. Risk-management tools are
 * created, updated and cleared here, and each change raises ChartRefreshed or RiskChanged so
 * listeners redraw. The mode command handlers at the end map a boolean command parameter onto
 * pairs of ChartChangedArgs values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusinessServer;
using DataModel;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        #region Public Properties

        /// <summary>
        /// True once indicatorValues holds at least one key.
        /// </summary>
        public bool HasCalculatedValues => LinqHelper.IsAny(indicatorValues.Keys);
        private void BuildMenuIndicators()
        {
            // A null model or null indicator list gives an empty array, so the menu is rebuilt
            // empty instead of failing.
            var indicators = ChartModel?.Indicators?.OrderBy(i => i.Label)?.ToArray() ?? [];

            MenuIndicators = [];
            foreach (var associatedIndicator in indicators)
            {
                var menuIndicator = new MenuIndicator()
                {
                    Name = associatedIndicator.Label,
                    Indicator = associatedIndicator
                };

                // Only visible items are offered, and a submenu is attached only when more than
                // one is visible. A single visible item is reached through the parent entry, which
                // carries the whole indicator.
                List<MenuIndicator> indicatorItems = associatedIndicator.IndicatorItems.Where(x => x.IsVisible).Select(x => new MenuIndicator { Name = x.IndicatorMenuLabel, Indicator = x }).ToList();
                if (indicatorItems.Count > 1)
                    menuIndicator.MenuIndicatorItems = indicatorItems;
                MenuIndicators.Add(menuIndicator);

            }
            // Raised once after every entry has been added, so bindings read the filled list.
            OnPropertyChanged(nameof(MenuIndicators));

        }

        private void LoadBarRanges()
        {
            // Ranges are those valid for daily bars, as their description strings.
            var barRanges = BarHelper.GetValidBarRanges(BarDuration.Day).Select(x => x.Description());
            BarRanges = [.. barRanges];

            // If the current range text is not in the list, the entry at index 1 becomes the
            // selection.
            if (Array.IndexOf(BarRanges, barRangeText) < 0)
                barRangeText = BarRanges[1];
        }

        public async Task ReplaceSymbol(ViewSymbol symbol)
        {
            var priorSymbol = ChartModelView.Symbol;

            // Ids are compared, so two null symbols also count as the same and nothing happens.
            bool areSame = priorSymbol?.Id == symbol?.Symbol?.Id;
            if (areSame)
                return;

            await ApplySymbolAsync(symbol);

            // Both calculations start without being awaited, after the new symbol has been
            // applied.
            _ = CalculatePredictedTrueRangeTwoMonthsDataPoints();
            _ = GetStrikePricesDeltaInformation();
        }
        public void Refresh()
        {
            // Reapplies the current symbol without awaiting. Unlike ReplaceSymbol, it does not
            // restart the two calculations.
            _ = ApplySymbolAsync(Symbol);
        }

        public BrushHolder Series => brushHolder;
        #endregion

        #region Dependency Properties
        public string TemplateName
        {
            get => templateName;
            set => SetProperty(ref templateName, value);
        }

        public bool IsLinkedView
        {
            get => isLinkedView;
            // The setter does not raise a property change.
            set => isLinkedView = value;
        }

        public DisplayFactor StrikePricesDeltaFormat => displayFactor;

        public bool IsStrikePricesDeltaLicensed => hasEarningsIndicator;

        public void MarkPortfolioDirty()
        {
            PortfolioViewModel.MarkAsDirty();
        }

        public void UpdateVisibility()
        {
            // A visible chart rechecks its template state at once. A hidden one only records
            // whether it needs updates, which it does when any indicator item holds a
            // risk-management entity.
            if (IsVisible)
            {
                ApplyTemplate2();
            }
            else
            {
                NeedUpdates = HasRiskManagementEntities();
            }
        }

        void IChartTab.Reset() => UpdateVisibility();

        /// <summary>
        /// This flag indicates that charts are visible on screen and need to be rendered.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            private set => isVisible = value;
        }

        /// <summary>
        /// This flag indicates that charts are in the processing of initializing.
        /// </summary>
        public bool Loading
        {
            get => isLoading;
            private set => isLoading = value;
        }

        private bool HasRiskManagementEntities()
        {
            var attributes = Indicators
                .SelectMany(e => e.IndicatorItems)
                .Select(i => i.Entity);

            // True if at least one indicator item has a non-null Entity.
            return attributes.IsAny(a => a != null);
        }

        private void ApplyTemplate2(bool changeIndicator = false)
        {
            var chart = ChartModelView;
            if (chart == null)
            {
                return;
            }

            // The template is found by the chart's TemplateRefID. A missing chart, template or
            // template view leaves the dirty flag unchanged.
            var template = BusinessServer.TemplateManager.Instance.GetTemplate(ChartModelView.TemplateRefID);
            if (template == null)
            {
                return;
            }

            var templateModel = template.GetTemplateView<DataModel.Chart>();

            if (templateModel == null)
            {
                return;
            }

            // Both sides are cloned, so default-filling and line removal never touch the live
            // chart or the stored template.
            var m_fromTemplate = CloneChart(templateModel);
            var m_current = CloneChart(chart);
            bool trigger;

            // Any line on the chart that the template lacks, matched by item key, marks the chart
            // modified at once and skips the full comparison and the tiled-tab layout message.
            foreach (var l in m_current.Lines)
            {
                var line = m_fromTemplate.GetLine(l.ItemKey);

                if (line == null)
                {
                    NotifyChartChanged(true);
                    return;
                }
            }

            // When requested, lines accepted by IsLineNotOutdated are removed from the template
            // copy before the comparison. The default is false.
            if (changeIndicator)
                RemoveLines(m_fromTemplate);

            // The chart is dirty when it no longer matches its template (the data layer's comparison).
            trigger = !m_current.MatchesTemplate(m_fromTemplate);

            // Notification and the tiled-tab LayoutMessage happen only when the dirty state flips.
            // Repeated calls with the same result do nothing.
            if (trigger != ChartModelView.IsDirty)
            {
                NotifyChartChanged(trigger);
                if (IsPartOfTiledTab)
                {
                    Utility.Messaging.Messenger.Default.Send(new LayoutMessage(this));
                }
            }

        }

        private void NotifyChartChanged(bool trigger)
        {
            // The flag is set, then this view model and its parent tile, if any, are notified
            // through ModificationPropResponse.
            ChartModelView.IsDirty = trigger;
            Notify(ModificationPropResponse);
            ParentTileVM?.Notify(ModificationPropResponse);
        }

        private DataModel.Chart CloneChart(DataModel.Chart chart)
        {
            var m_new = new DataModel.Chart();

            m_new.TemplateRefID = chart.TemplateRefID;

            chart.CopyTo(m_new);

            // A range of None becomes Year1 and a duration of None becomes Day. A chart with these
            // values unset therefore compares equal to one that has them set to these defaults.
            if (m_new.Range == Shared.BarRange.None)
                m_new.Range = Shared.BarRange.Year1;

            if (m_new.Duration == BarDuration.None)
                m_new.Duration = BarDuration.Day;

            // Custom dates are cleared for any range other than Custom, so leftover dates don't
            // register as a difference.
            if (m_new.Range != Shared.BarRange.Custom)
            {
                m_new.CustomDateFrom = DateTime.MinValue;
                m_new.CustomDateTo = DateTime.MinValue;
            }

            return m_new;
        }
        private void RemoveLines(DataModel.Chart fromTemplate)
        {
            var lines = fromTemplate.Lines;
            foreach (var l in lines.Where(DelegateCache.Instance.IsLineNotOutdated))
            {
                _ = fromTemplate.RemoveLine(l);
            }
        }

        /// <summary>
        /// The symbol's ticker and name, separated by a space.
        /// </summary>
        public string GetTitle() => $"{Symbol.Symbol} {Symbol.Name}";

        string ILabelSource.GetLabel() => GetTitle();

        public void RaiseModelChanged()
        {
            ChartRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateRiskManagement(DataModel.RiskManagement riskManagement)
        {
            ChartModelView.UpdateRiskManagement(riskManagement);
            // Listeners are told to redraw after each update or clear.
            ChartRefreshed?.Invoke(this, EventArgs.Empty);
        }

        internal void ClearRiskManagements()
        {
            ChartModelView.SetRiskManagementTools(Enumerable.Empty<DataModel.RiskManagement>());
            ChartRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Risk management is enabled only when BarHelper does not treat the current duration as a
        /// day duration.
        /// </summary>
        public bool IsRiskManagementEnabled => !BarHelper.IsDayDuration(Duration);

        #endregion

        #region Methods
        public void CreateDefaultRiskManagement()
        {
            var allBars = AllBars;
            // Bars are ordered by start time, with look-forward bars and bars with a NaN close
            // dropped. The last one left is the latest real bar.
            var currentBars = allBars
                .OrderBy(b => b.StartTime)
                .Where(b => !b.IsLookForward && !float.IsNaN(b.Close))
                .ToList();

            // With no usable bar, no tool is created.
            if (currentBars.LastOrDefault() is not IBar bar)
            {
                return;
            }

            // Compute default values
            var atr = FastMath.AverageTrueRange(currentBars, 14).Last();
            // Decimal places come from the symbol's market display factor, or from None when no
            // market is found.
            var decimals = MarketFormatter.DecimalPlaces(MarketFromSymbol(Symbol)?.DisplayFactor ?? DisplayFactor.None);

            // Create new instance of risk management settings
            var riskManagement = CreateRiskManagement(Symbol.Symbol.Id, bar.StartTime, bar.Close, atr, decimals);

            // Check that is not part of the saved ones.
            if (ChartModelView.GetRiskManagementTools().IsAny(rm => rm.Date == riskManagement.Date))
            {
                return;
            }

            // Add and publish the new instance.
            ChartModelView.AddRiskManagementTool(riskManagement);
            // Subscribers receive the newly added tool.
            RiskChanged?.Invoke(this, riskManagement);
        }

        /// <summary>
        /// Instantiate and return a new risk management structure.
        /// </summary>
        public static DataModel.RiskManagement CreateRiskManagement(long symbolId, DateTime date, float lastClosePrice, float atr, int decimalPlace)
        {
            var defaultValues = RiskDefaultsCache.GetDefaults(symbolId);
            var riskManagement = new DataModel.RiskManagement();
            riskManagement.Date = date;
            riskManagement.DateTimeGuid = 0;
            riskManagement.Version = 1;
            // The high is the close plus ATR times Numerator and the low is the close minus ATR
            // times Denominator, both rounded. For example, close 100, ATR 2, numerator 3,
            // denominator 1.5 and 2 decimals give high 106 and low 97. The base stays the
            // unrounded close.
            riskManagement.HighValue = (float)Math.Round(lastClosePrice + (atr * defaultValues.Numerator), decimalPlace);
            riskManagement.BaseValue = lastClosePrice;
            riskManagement.LowValue = (float)Math.Round(lastClosePrice - (atr * defaultValues.Denominator), decimalPlace);
            riskManagement.IsShortPosition = defaultValues.IsShortPosition;
            riskManagement.Numerator = defaultValues.Numerator;
            riskManagement.Denominator = defaultValues.Denominator;

            riskManagement.Extended = true;
            riskManagement.RewardColor = DataModel.RiskManagement.DefaultRewardColor;
            riskManagement.RiskColor = DataModel.RiskManagement.DefaultRiskColor;

            return riskManagement;
        }

        /// <summary>
        /// Given an indicator, this method returns the table of prediction.
        /// </summary>
        public PredictedTrueRangeTwoMonthsResult GetPredictedTrueRange(ViewIndicator indicator)
        {
            // Returns null for an indicator that is not a predicted true range.
            if (!indicator.IsPredictedTrueRange())
            {
                return null;
            }

            // The result is looked up by the first indicator item's abbreviation hash. A null
            // entry, or data of another type through the as cast, yields null.
            var abbreviationHash = indicator.IndicatorItems.First().AbbreviationHash;
            var value = columnValues[abbreviationHash];
            if (value == null)
                return null;
            
            return value.IndicatorSpecificData as PredictedTrueRangeTwoMonthsResult;

        }

        #endregion

        #region Delegates, Event Handlers and callbacks
        /// <summary>
        /// obj must be a boxed bool: true selects June and false selects January. The matching
        /// CanNavigate check uses the same mapping.
        /// </summary>
        private void SetPrimaryMode(object obj)
            => HandleChartChanged((bool)obj ? ChartChangedArgs.June : ChartChangedArgs.January);
        private bool IsPrimaryModeSet(object obj)
            => CanNavigate((bool)obj ? ChartChangedArgs.June : ChartChangedArgs.January);
        /// <summary>
        /// Same pattern as above: true selects July and false selects February.
        /// </summary>
        private void SetSecondaryMode(object obj)
            => HandleChartChanged((bool)obj ? ChartChangedArgs.July : ChartChangedArgs.February);
        private bool IsSecondaryModeSet(object obj)
            => CanNavigate((bool)obj ? ChartChangedArgs.July : ChartChangedArgs.February);
        /// <summary>
        /// The parameter is ignored, and December is always used.
        /// </summary>
        private void SetDefaultMode(object obj)
            => HandleChartChanged(ChartChangedArgs.December);
        private bool IsDefaultModeSet(object obj)
            => CanNavigate(ChartChangedArgs.December);
        #endregion
    }
}
