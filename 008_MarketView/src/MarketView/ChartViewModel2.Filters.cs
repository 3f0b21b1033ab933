/*
 * Adds indicators to the chart by name and holds small nested helper classes. Most helpers keep a
 * value in a public field and expose one predicate or action over it, so it can be handed out as a
 * delegate. Their fields have to be set before the method is called. RegionIndicatorChecker builds
 * a RegionMatchFilter for each call and passes its MatchesRegion to LinqHelper.IsAny.
 */
using ModelView.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ModelView.ViewModels.ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        #region Methods

        /// <summary>
        /// Adds the indicator named by a periodic result to the chart. Names holding a
        /// backslash or a semicolon load saved settings instead and add nothing.
        /// </summary>
        public async Task AddIndicatorFromPeriodicResult(string indicatorName)
        {
            // A null name skips this check and falls through to the lookups below.
            if (indicatorName != null && (indicatorName.Contains("\\") || indicatorName.Contains(";")))
            {
                await this.LoadSettingsAsync(indicatorName);
                return;
            }

            DataModel.Indicator indicator;

            // "P/E" expands to two indicators, "P/E 12M" and "P/E 12M 1Y". Each one that is found
            // joins a single AddIndicators call, so one found and one missing adds just the one.
            if (indicatorName == "P/E")
            {
                var columns = new List<ViewIndicator>();

                indicator = this.FindIndicator("P/E 12M");

                if (indicator != null)
                    columns.Add(new ViewIndicator(indicator));

                indicator = this.FindIndicator("P/E 12M 1Y");

                if (indicator != null)
                    columns.Add(new ViewIndicator(indicator));

                // If neither indicator is found, the list stays empty and AddIndicators is not
                // called.
                if (columns.IsAny())
                    this.AddIndicators(columns);
            }
            else
            {
                indicator = this.FindIndicator(indicatorName);
                // A name with no matching indicator is ignored without an error.
                if (indicator != null)
                {
                    var viewIndicator = new ViewIndicator(indicator);
                    this.AddIndicators(new[] { viewIndicator });
                }
            }
        }
        #endregion

        #region Filters

        private sealed partial class RegionGaugeFilter
        {
            /// <summary>
            /// True only when the indicator is in this filter's Region and it also has an active
            /// gauge.
            /// </summary>
            internal bool IsRegionGaugeActive(ViewIndicator a)
            {
                if (a.Region == Region)
                    return a.HasActiveGauge();

                return false;
            }
        }

        private sealed class IndicatorCountFilter
        {
            public ViewIndicator Indicator;

            /// <summary>
            /// Indicator must be set first. This returns true for every indicator in that region,
            /// including Indicator itself.
            /// </summary>
            internal bool IsInSameRegion(ViewIndicator a)
            {
                return a.Region == Indicator.Region;
            }
        }

        private sealed class ItemLineBinding
        {
            public DataModel.Line Line;

            internal bool MatchesLine(DataModel.Line a)
            {
                // Two lines match when their ItemKey is the same, even if they
                // are different objects.
                return a.ItemKey == Line.ItemKey;
            }
        }

        private sealed class EarningItemConverter
        {
            public ChartViewModel2 Owner;
            public bool Flag;

            /// <summary>
            /// Every item converted by one instance gets the same stored Flag.
            /// </summary>
            internal EarningsRecord ConvertEarning(Shared.EarningDataItem a)
            {
                return Owner.ToEarningsRecord(a, Flag);
            }
        }

        private sealed class AnnotationRegionFilter
        {
            public Shared.Region Region;

            internal bool IsAnnotationInRegion(DataModel.Annotation a)
            {
                // The annotation's stored region is compared with the region's integer
                // value, so the two must use the same numbering.
                return a.Region == (int)Region;
            }
        }

        private sealed class PatternAvailabilityUpdater
        {
            public ChartViewModel2 Owner;
            public bool Available;

            internal void ApplyPatternAvailability(CandlestickPatternItem a)
            {
                // The pattern type's value is shifted down by one to make the state index: value 1
                // gives index 0, and value 4 gives index 3.
                int index = (int)a.PatternType - 1;
                SetCandlestickPatternsState(Owner.CandlestickPatternsIndicator, index, Available);
                // The same Available value is written both to the indicator's pattern state and to
                // the item, so the two stay in step.
                a.IsAvailable = Available;
            }
        }

        private sealed class IndicatorHolder
        {
            public TreeViewIndicator Indicator;

            internal bool MatchesNonCopy(TreeViewIndicator a)
            {
                // Copies with the same base abbreviation are rejected, so only a non-copy
                // indicator matches.
                if (a.BaseAbbreviation == Indicator.BaseAbbreviation)
                    return !a.IsACopy;

                return false;
            }
        }

        private sealed class RegionIndicatorChecker
        {
            public List<ViewIndicator> Indicators;

            internal bool HasRegionIndicator(int region)
            {
                var filter = new RegionMatchFilter();
                filter.Region = region;
                return LinqHelper.IsAny(Indicators, new Func<ViewIndicator, bool>(filter.MatchesRegion));
            }

            internal bool IsCustomLineAvailable(CustomLine2 a)
            {
                // Horizontal lines are always available. Other kinds need at least one indicator
                // in the line's region. For example, a non-horizontal line in region 2 is
                // unavailable when the only indicators are in region 0.
                if (a.Kind != Shared.CustomLineKind.Horizontal)
                    return HasRegionIndicator(a.Region);

                return true;
            }
        }

        private sealed class RegionMatchFilter
        {
            public int Region;

            internal bool MatchesRegion(ViewIndicator a)
            {
                // The indicator's region is cast to int to compare it with the stored integer
                // region.
                return (int)a.Region == Region;
            }
        }

        private sealed class CustomLineHolder
        {
            public CustomLine2 CustomLine;

            internal bool MatchesId(CustomLine2 a)
            {
                // Only Id is compared, so two different objects with the same Id match.
                return a.Id == CustomLine.Id;
            }
        }

        private sealed class RiskManagementDraft
        {
            public DataModel.RiskManagement RiskManagement;

            internal bool MatchesRiskManagement(DataModel.RiskManagement a)
            {
                // All five values must be equal. No identity is compared, so two separate records
                // holding the same values count as a match.
                return a.Date == RiskManagement.Date
                    && a.Days == RiskManagement.Days
                    && a.BaseValue == RiskManagement.BaseValue
                    && a.HighValue == RiskManagement.HighValue
                    && a.LowValue == RiskManagement.LowValue;
            }
        }

        private sealed class AbbreviationMatchFilter
        {
            public ViewIndicator Indicator;

            internal bool MatchesAbbreviation(ViewIndicator a)
            {
                // Matches any indicator with the same abbreviation, including Indicator itself.
                return a.Abbreviation == Indicator.Abbreviation;
            }
        }

        private sealed class IdAndIndicatorMatchFilter
        {
            public long IndicatorId;
            public string IndicatorName;

            internal bool MatchesIdAndIndicator(ViewIndicator a)
            {
                // The id has to match, and then the indicator's copy id has to match the name too.
                if (a.Id == IndicatorId)
                    return a.Indicator.CopyId == IndicatorName;

                return false;
            }
        }
        #endregion
    }
}
