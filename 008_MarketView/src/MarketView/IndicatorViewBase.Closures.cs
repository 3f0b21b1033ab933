namespace MarketView
{
    using System;
    using BusinessServer;
    using DataModel;
    using Shared;
    using ModelView;
    using ModelView.Models;
    using ModelView.ViewModels;

    internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ICanStale
    {
        private sealed partial class DelegateCache
        {
            internal Entity SelectViewModelObject(ViewIndicatorItem item)
            {
                return item.ViewModelObject;
            }

            internal int GetColumnId(Column column)
            {
                return SelfInstanceHolder088.Get(column);
            }

            internal string FormatColumnValue(Column column)
            {
                // Uses the same format string and arguments as FormatColumnTitle. The second
                // argument is the value from SelfInstanceHolder088, not SingletonHolder0503.
                return MessageFormatter.Invoke(ResourceStrings.Lookup(209059), ColumnNameReader.Get(column), SelfInstanceHolder088.Get(column));
            }

            internal string FormatColumnLabel(Column column)
            {
                return MessageFormatter.Invoke(ResourceStrings.Lookup(209059), ColumnNameReader.Get(column), SingletonHolder0503.Get(column));
            }

            internal bool IsExcludedAbbreviation(ViewIndicator indicator)
            {
                // Returns true only when Usher does not match the base abbreviation against either
                // of the two looked-up strings.
                return !Usher.Invoke(indicator.BaseAbbreviation, new string[] { ResourceStrings.Lookup(97005), ResourceStrings.Lookup(96562) });
            }

            internal bool IsIndicatorChanged(ViewIndicator indicator)
            {
                return indicator.IsChanged;
            }

            internal bool MatchesBaseAbbreviation(ViewIndicator indicator)
            {
                return Davit.Invoke(indicator.BaseAbbreviation, ResourceStrings.Lookup(134869));
            }

            internal string FormatColumnTitle(Column column)
            {
                return MessageFormatter.Invoke(ResourceStrings.Lookup(209059), ColumnNameReader.Get(column), SelfInstanceHolder088.Get(column));
            }

            internal string FormatColumnHeader(Column column)
            {
                return MessageFormatter.Invoke(ResourceStrings.Lookup(209059), ColumnNameReader.Get(column), SingletonHolder0503.Get(column));
            }

            internal bool HasGaugeIndicator(ViewIndicator indicator)
            {
                return indicator.HasGauge();
            }

            internal DateTime GetBarDate(IBar bar)
            {
                return SharedHolder0702.Get(bar);
            }

            internal int GetLookbackPeriods(ViewIndicator indicator)
            {
                return indicator.LookbackPeriods;
            }

            internal int GetRecommendedForwardPeriods(ViewIndicator indicator)
            {
                int? periods = indicator.RecommendedLookForwardPeriods;
                return SingletonHolder096.Invoke(ref periods);
            }

            internal DateTime GetBarTimestamp(IBar bar)
            {
                return SharedHolder0702.Get(bar);
            }

            internal int GetLookbackPeriodCount(ViewIndicator indicator)
            {
                return indicator.LookbackPeriods;
            }

            internal void ClearOpeningPortfolio()
            {
                // This writes shared state on the PortfolioViewModel singleton, so every user of
                // that instance sees the change.
                PortfolioViewModel.Instance.IsOpeningPortfolio = false;
            }

            internal void ResetStaticState()
            {
                ViewLogger.Invoke();
            }

            internal bool HasRecommendedForwardPeriods(ViewIndicator indicator)
            {
                // The nullable is copied to a local and passed by ref, so the callee can change
                // only the copy and never the indicator's property.
                int? periods = indicator.RecommendedLookForwardPeriods;
                return SingletonHolder252.Invoke(ref periods);
            }

            internal int GetRecommendedLookForward(ViewIndicator indicator)
            {
                int? periods = indicator.RecommendedLookForwardPeriods;
                return SlotBravoGate.Invoke(ref periods);
            }
        }

        /// <summary>
        /// Abbreviation must be assigned before MatchesAbbreviation is used.
        /// </summary>
        private sealed class AbbreviationFilter
        {
            public string Abbreviation;

            internal bool MatchesAbbreviation(Indicator indicator)
            {
                return StringCheck.Invoke(IndicatorNameReader.Invoke(indicator), Abbreviation);
            }
        }

        /// <summary>
        /// Holds the arguments for one first-page fetch. Every field, Loader included, must be
        /// assigned before LoadFirstPage is called.
        /// </summary>
        private sealed class FirstPageState
        {
            public BusinessMgr BusinessManager;
            public BarsRequest Request;
            public DateTime StartDate;
            public DateTime EndDate;
            public IndicatorViewBase Loader;

            internal void LoadFirstPage()
            {
                // The fetch runs before any state on Loader changes, so if BarsLoader throws, the
                // flags and the shown range stay as they were.
                var barsResult = BarsLoader.Get(BusinessManager, Request, StartDate, EndDate);
                // The first-page flag is set before SetRange and OnBarsLoaded run, so it is
                // already in place when they are called.
                Loader.IsFirstPage = true;
                Loader.SetRange(StartDate, EndDate);
                Loader.OnBarsLoaded(BarValueConverter.Get(BarTimeReader.Get(barsResult)), Holder070.Get(barsResult));
            }
        }

        /// <summary>
        /// Holds the arguments for one last-page fetch. Every field must be assigned before
        /// LoadLastPage is called.
        /// </summary>
        private sealed class BackwardLoadContext
        {
            public BusinessMgr BusinessManager;
            public BarsRequest Request;
            public DateTime StartDate;
            public DateTime EndDate;
            public IndicatorViewBase Loader;

            /// <summary>
            /// The last-page flag is set before SetRange and OnBarsLoaded run, so it is already in
            /// place when they are called.
            /// </summary>
            internal void LoadLastPage()
            {
                var barsResult = BarsLoader.Get(BusinessManager, Request, StartDate, EndDate);
                Loader.IsLastPage = true;
                Loader.SetRange(StartDate, EndDate);
                Loader.OnBarsLoaded(BarValueConverter.Get(BarTimeReader.Get(barsResult)), Holder070.Get(barsResult));
            }
        }

        private sealed class RangeLoadContext
        {
            public BusinessMgr BusinessManager;
            public BarsRequest Request;
            public DateTime StartDate;
            public DateTime EndDate;
            public IndicatorViewBase Loader;

            /// <summary>
            /// This page sets neither IsFirstPage nor IsLastPage; whatever values they already hold
            /// are left unchanged.
            /// </summary>
            internal void LoadForwardPage()
            {
                var barsResult = BarsLoader.Get(BusinessManager, Request, StartDate, EndDate);
                Loader.SetRange(StartDate, EndDate);
                Loader.OnBarsLoaded(BarValueConverter.Get(BarTimeReader.Get(barsResult)), Holder070.Get(barsResult));
            }
        }

        private sealed class RangeReloadState
        {
            public BusinessMgr BusinessManager;
            public BarsRequest Request;
            public DateTime StartDate;
            public DateTime EndDate;
            public IndicatorViewBase Loader;

            /// <summary>
            /// This page sets neither IsFirstPage nor IsLastPage; whatever values they already hold
            /// are left unchanged.
            /// </summary>
            internal void LoadBackwardPage()
            {
                var barsResult = BarsLoader.Get(BusinessManager, Request, StartDate, EndDate);
                Loader.SetRange(StartDate, EndDate);
                Loader.OnBarsLoaded(BarValueConverter.Get(BarTimeReader.Get(barsResult)), Holder070.Get(barsResult));
            }
        }
    }
}
