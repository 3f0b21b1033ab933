/*
 * Holds the small helper objects that IndicatorViewBase uses as delegate targets. DelegateCache
 * has one-line selectors and predicates over view items, columns, indicators and bars, plus two
 * side-effecting actions. AbbreviationFilter carries one abbreviation to test indicators against.
 * The four loader classes each hold a business manager, a bars request, a date range and the
 * owning view; all of these fields must be set before their load method runs. Each load method
 * fetches bars for that range, updates the view's range and passes the result to OnBarsLoaded, and
 * they differ only in which page flag, if any, they set.
 */
namespace MarketView
{
    using System;
    using BusinessServer;
    using DataModel;
    using Shared;
    using ModelView;
    using ModelView.Models;
    using ModelView.ViewModels;
    using Utility.Helpers;
    using Utility.Logging;

    internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ICanStale
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Projection from a view item to the entity it wraps.
            /// </summary>
            internal Entity SelectViewModelObject(ViewIndicatorItem item)
            {
                return item.ViewModelObject;
            }

            /// <summary>
            /// The column's Ordinal serves as its id, so two columns with the same ordinal yield
            /// the same id.
            /// </summary>
            internal int GetColumnId(Column column)
            {
                return column.Ordinal;
            }

            internal string FormatColumnValue(Column column)
            {
                // Uses the same format string and arguments as FormatColumnTitle. The second
                // argument is the column's Ordinal, not its Heading.
                return string.Format(ResourceStrings.Lookup(209059), column.ItemKey, column.Ordinal);
            }

            /// <summary>
            /// Builds the same string as FormatColumnHeader for any given column, with Heading as
            /// the second format argument.
            /// </summary>
            internal string FormatColumnLabel(Column column)
            {
                return string.Format(ResourceStrings.Lookup(209059), column.ItemKey, column.Heading);
            }

            internal bool IsExcludedAbbreviation(ViewIndicator indicator)
            {
                // Returns true only when the base abbreviation is neither of the two looked-up
                // strings.
                return !indicator.BaseAbbreviation.In(ResourceStrings.Lookup(97005), ResourceStrings.Lookup(96562));
            }

            internal bool IsIndicatorChanged(ViewIndicator indicator)
            {
                return indicator.IsChanged;
            }

            /// <summary>
            /// String == is an ordinal, case-sensitive comparison, so an abbreviation that differs
            /// from the looked-up string only in letter case does not match.
            /// </summary>
            internal bool MatchesBaseAbbreviation(ViewIndicator indicator)
            {
                return indicator.BaseAbbreviation == ResourceStrings.Lookup(134869);
            }

            internal string FormatColumnTitle(Column column)
            {
                return string.Format(ResourceStrings.Lookup(209059), column.ItemKey, column.Ordinal);
            }

            internal string FormatColumnHeader(Column column)
            {
                return string.Format(ResourceStrings.Lookup(209059), column.ItemKey, column.Heading);
            }

            internal bool HasGaugeIndicator(ViewIndicator indicator)
            {
                return indicator.HasGauge();
            }

            /// <summary>
            /// Returns StartTime unchanged, time of day included; GetBarTimestamp returns the same
            /// value.
            /// </summary>
            internal DateTime GetBarDate(IBar bar)
            {
                return bar.StartTime;
            }

            internal int GetLookbackPeriods(ViewIndicator indicator)
            {
                return indicator.LookbackPeriods;
            }

            /// <summary>
            /// GetValueOrDefault yields 0 when no recommendation is set, so an unset value and an
            /// explicit 0 look alike here; HasRecommendedForwardPeriods tells the two apart.
            /// </summary>
            internal int GetRecommendedForwardPeriods(ViewIndicator indicator)
            {
                return indicator.RecommendedLookForwardPeriods.GetValueOrDefault();
            }

            internal DateTime GetBarTimestamp(IBar bar)
            {
                return bar.StartTime;
            }

            internal int GetLookbackPeriodCount(ViewIndicator indicator)
            {
                return indicator.LookbackPeriods;
            }

            /// <summary>
            /// Writes to the shared PortfolioViewModel singleton, so the change is seen by every
            /// user of that instance, not just this view.
            /// </summary>
            internal void ClearOpeningPortfolio()
            {
                PortfolioViewModel.Instance.IsOpeningPortfolio = false;
            }

            /// <summary>
            /// The only step is flushing the static Log; nothing else is reset.
            /// </summary>
            internal void ResetStaticState()
            {
                Log.Flush();
            }

            internal bool HasRecommendedForwardPeriods(ViewIndicator indicator)
            {
                return indicator.RecommendedLookForwardPeriods.HasValue;
            }

            internal int GetRecommendedLookForward(ViewIndicator indicator)
            {
                return indicator.RecommendedLookForwardPeriods.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Abbreviation is set by the caller before MatchesAbbreviation is used as a predicate; the
        /// test uses exact, case-sensitive string equality.
        /// </summary>
        private sealed class AbbreviationFilter
        {
            public string Abbreviation;

            internal bool MatchesAbbreviation(Indicator indicator)
            {
                return indicator.Abbreviation == Abbreviation;
            }
        }

        private sealed class FirstPageState
        {
            public BusinessMgr BusinessManager;
            public BarsRequest Request;
            public DateTime StartDate;
            public DateTime EndDate;
            public IndicatorViewBase Loader;

            internal void LoadFirstPage()
            {
                // The fetch runs before any state on Loader changes, so if GetBarsForDates throws, the
                // flags and the shown range stay as they were.
                var barsResult = BusinessManager.GetBarsForDates(Request.Symbol, Request.Duration, StartDate, EndDate);
                // IsFirstPage and the new range are both set before OnBarsLoaded is called, so
                // they are already in place when the bars are handed over.
                Loader.IsFirstPage = true;
                Loader.SetRange(StartDate, EndDate);
                // The bars and any exception info from the fetch go to OnBarsLoaded together, so
                // handling a failed fetch is left to that method.
                Loader.OnBarsLoaded(barsResult.Data.Bars, barsResult.ExceptionInfo);
            }
        }

        /// <summary>
        /// Same fields and steps as FirstPageState, except that the load marks the view as showing
        /// the last page.
        /// </summary>
        private sealed class BackwardLoadContext
        {
            public BusinessMgr BusinessManager;
            public BarsRequest Request;
            public DateTime StartDate;
            public DateTime EndDate;
            public IndicatorViewBase Loader;

            internal void LoadLastPage()
            {
                var barsResult = BusinessManager.GetBarsForDates(Request.Symbol, Request.Duration, StartDate, EndDate);
                Loader.IsLastPage = true;
                Loader.SetRange(StartDate, EndDate);
                Loader.OnBarsLoaded(barsResult.Data.Bars, barsResult.ExceptionInfo);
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
            /// Sets neither IsFirstPage nor IsLastPage, so whatever values those flags already had
            /// are kept.
            /// </summary>
            internal void LoadForwardPage()
            {
                var barsResult = BusinessManager.GetBarsForDates(Request.Symbol, Request.Duration, StartDate, EndDate);
                Loader.SetRange(StartDate, EndDate);
                Loader.OnBarsLoaded(barsResult.Data.Bars, barsResult.ExceptionInfo);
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
            /// Follows the same steps as RangeLoadContext.LoadForwardPage: fetch, set the range,
            /// then pass on the result, leaving both page flags untouched.
            /// </summary>
            internal void LoadBackwardPage()
            {
                var barsResult = BusinessManager.GetBarsForDates(Request.Symbol, Request.Duration, StartDate, EndDate);
                Loader.SetRange(StartDate, EndDate);
                Loader.OnBarsLoaded(barsResult.Data.Bars, barsResult.ExceptionInfo);
            }
        }
    }
}
