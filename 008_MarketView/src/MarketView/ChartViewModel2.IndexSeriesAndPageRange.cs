/*
 * Turns per-item computed values into chart series and decides how indicators fit the chart's
 * page. AddIndicatorSeries writes CalculatedValues into columnValues under an abbreviation hash.
 * BuildIndexSeries and BuildDifferenceSeries read two of those series and store a combined
 * PriceBarList in indicatorValues, so the item series must already be present. SetIndicatorValue
 * appends one value to an existing series, and GetIndicatorValue reads one back. The remaining
 * members check whether indicators can be added, order dashboard gauges, and move PageStart,
 * PageEnd and LookForward when the look-forward period changes.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Utility.Helpers;
using ModelView.Models;
using Shared;
using ModelView;
using Utility;
using DataProvider;
using ModelView.Properties;

namespace MarketView {
	internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ModelView.ViewModels.ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource {

		private float GetIndicatorValue(ViewIndicatorItem item, DateTime? date) {
			long abbreviationHash = item.AbbreviationHash;
			if (columnValues.ContainsKey(abbreviationHash)) {
				CalculatedValues cd = columnValues[abbreviationHash];
				// With a date, this takes the first holder stamped at or after it; without one, it
				// takes the last holder. A missing series, an empty series or a non-numeric holder
				// all give NaN.
				ComputedValueHolder computedValueHolder = date.HasValue ? cd.FirstOrDefault((ComputedValueHolder h) => h.TimeStamp >= date) : cd.LastOrDefault();
				if (computedValueHolder != null && computedValueHolder.IsNumber) {
					return computedValueHolder.NumericValue;
				}
			}

			return float.NaN;
		}


		private void BuildIndexSeries(int cnt, ViewIndicator ind) {
			List<ViewIndicatorItem> items = ind.IndicatorItems.ToList();
			ViewIndicatorItem firstItem = items.Where(DelegateCache.Instance.IsNameMatchFirst).FirstOrDefault();
			CalculatedValues firstItemData = columnValues[firstItem.AbbreviationHash];
			ViewIndicatorItem secondItem = items.Where(DelegateCache.Instance.IsNameMatchSecond).FirstOrDefault();
			CalculatedValues secondItemData = columnValues[secondItem.AbbreviationHash];
			// Both item series must hold at least cnt entries, and firstItemData supplies the
			// timestamps. The first item's value goes into PMax and the second's into AMax, with
			// NaN in the min slots.
			PriceBarList indicatorItemPriceBarData = new PriceBarList(cnt);
			for (int b = 0; b < cnt; b++) {
				DateTime timeStamp = firstItemData[b].TimeStamp;
				PriceBar priceBar = new PriceBar {
					TimeStamp = timeStamp,
					PMax = new ComputedValueHolder(timeStamp, firstItemData[b].Value),
					PMin = new ComputedValueHolder(timeStamp, float.NaN),
					AMax = new ComputedValueHolder(timeStamp, secondItemData[b].Value),
					AMin = new ComputedValueHolder(timeStamp, float.NaN)
				};
				indicatorItemPriceBarData.Add(priceBar);
			}

			// Any earlier series for this indicator is replaced.
			indicatorValues[ind.AbbreviationHash] = indicatorItemPriceBarData;
		}


		private void BuildDifferenceSeries(int cnt, ViewIndicator ind) {
			List<ViewIndicatorItem> items = ind.IndicatorItems.ToList();
			ViewIndicatorItem firstItem = items.FirstOrDefault(DelegateCache.Instance.HasAbbreviationN);
			CalculatedValues firstItemData = columnValues[firstItem.AbbreviationHash];
			ViewIndicatorItem secondItem = items.FirstOrDefault(DelegateCache.Instance.HasAbbreviationO);
			CalculatedValues secondItemData = columnValues[secondItem.AbbreviationHash];
			PriceBarList indicatorItemPriceBarData = new PriceBarList(cnt);
			for (int b = 0; b < cnt; b++) {
				DateTime timeStamp = firstItemData[b].TimeStamp;
				PriceBar priceBar = new PriceBar {
					TimeStamp = timeStamp,
					PMax = new ComputedValueHolder(timeStamp, float.NaN),
					PMin = new ComputedValueHolder(timeStamp, float.NaN),
					AMax = new ComputedValueHolder(timeStamp, secondItemData[b].NumericValue - firstItemData[b].NumericValue),
					AMin = new ComputedValueHolder(timeStamp, firstItemData[b].Value)
				};
				indicatorItemPriceBarData.Add(priceBar);
			}

			indicatorValues[ind.AbbreviationHash] = indicatorItemPriceBarData;
		}


		private void AddIndicatorSeries(int cnt, float[] values, long abbreviationHash, ViewIndicatorItem item, IList<DateTime> xvalues, float[] compareData, object indicatorSpecificData, bool negative) {
			// When cnt is 0, nothing is written, so an earlier series under this hash stays in
			// place.
			if (cnt != 0) {
				CalculatedValues computedIndicatorData = new CalculatedValues(cnt);
				computedIndicatorData.IndicatorSpecificData = indicatorSpecificData;
				List<int> negativeIndices = new List<int>();
				DateTime date = DateTime.MinValue;
				float previousValue = float.NaN;
				for (int i = 0; i < cnt; i++) {
					float value = item.ConstantValue;
					// A null values array fills every bar with the item's constant value.
					if (values != null) {
						value = values[i];
					}

					// With negative set, a negative value is stored as its magnitude and its index
					// is recorded. For example, -3 at index 4 is stored as 3, and 4 goes into
					// HighlightedIndices.
					if (value < 0f && negative) {
						value = 0f - value;
						negativeIndices.Add(i);
					}

					ComputedValueHolder computedValueHolder = new ComputedValueHolder(xvalues[i], value);
					if (item.BaseAbbreviation == ResourceStrings.Lookup(166081)) {
						// Each holder gets the timestamp at which the current run of equal values
						// began. Values 5, 5, 7 at t0, t1, t2 give t0, t0, t2. Because
						// previousValue starts as NaN, the first bar always starts a run, and each
						// NaN value starts its own run.
						if (previousValue != value) {
							previousValue = value;
							date = xvalues[i];
						}

						computedValueHolder[ResourceStrings.Lookup(165411)] = date;
					}

					computedIndicatorData.Add(computedValueHolder);
				}

				computedIndicatorData.HighlightedIndices = negativeIndices.ToArray();
				columnValues[abbreviationHash] = computedIndicatorData;
			}
		}


		private void SetIndicatorValue(ViewIndicator indOneBarPast, DateTime timestamp, float value) {
			// No value is added when there is no bar duration or the indicator is unlicensed.
			if (Duration == BarDuration.None || !ViewIndicator.IsIndicatorLicensed(indOneBarPast.Indicator)) {
				return;
			}

			ViewIndicatorItem viewIndicatorItem = IndicatorHelpers.GetIndicatorItem(IndicatorHelpers.GetItemTitle(indOneBarPast, abbreviationLookup.ItemWithKeyOrDefault(indOneBarPast.Abbreviation)));
			if (viewIndicatorItem != null) {
				long abbreviationHash = viewIndicatorItem.AbbreviationHash;
				// The resolved item's series must already be in columnValues; the value is
				// appended at its end.
				CalculatedValues series = columnValues[abbreviationHash];
				ComputedValueHolder item = new ComputedValueHolder(timestamp, value);
				series.Add(item);
			}
		}


		public bool HasAddableIndicator(IEnumerable<ViewIndicator> indicators) {
			return indicators.IsAny<ViewIndicator>(CanAddIndicator);
		}


		public bool CanAddIndicator(ViewIndicator viewIndicator) {
			DataModel.Indicator indicator = viewIndicator?.Indicator;
			if (indicator == null) {
				return false;
			}

			// Only one index-compare abbreviation may be on the chart at a time. Adding the same
			// abbreviation again passes this check.
			if (viewIndicator.IsIndexCompare) {
				ViewIndicator existingIndexCompare = Indicators.FirstOrDefault(i => i.IsIndexCompare);
				if (existingIndexCompare != null && viewIndicator.Abbreviation != existingIndexCompare.Abbreviation) {
					return false;
				}
			}

			if (viewIndicator.GetIsValidForView(this)) {
				// Past that check, the indicator must be valid for this view and have at least one
				// item that meets the item-flag predicate.
				return indicator.GetIndicatorItems().IsAny<DataModel.IndicatorItem>(DelegateCache.Instance.IsIndicatorItemFlagB);
			}

			return false;
		}


		public void SetVisible(bool receive) {
			IsVisible = receive;
		}


		private List<(string, int)> GetDashboardOrders() {
			return Indicators.Where(DelegateCache.Instance.HasGaugeIndicator).Select(DelegateCache.Instance.CreateAbbreviationOrderPair).ToList();
		}


		private void AssignDashboardOrder(List<(string, int)> dashboardOrderList, IEnumerable<ViewIndicator> viewIndicators) {
			// With no saved orders, the indicators keep their current DashboardOrder.
			if (dashboardOrderList.IsNone()) {
				return;
			}

			int max = dashboardOrderList.MaxOrDefault((i) => i.Item2);
			foreach (ViewIndicator viewIndicator in viewIndicators.Where(DelegateCache.Instance.HasGaugeIndicatorCopy)) {
				(string, int) savedOrder = dashboardOrderList.FirstOrDefault((t) => t.Item1 == viewIndicator.Abbreviation);
				// A default tuple of (null, 0) means no saved entry matched. A matched indicator
				// keeps its saved order, and each unmatched one gets the next number after the
				// highest saved order. For example, with a saved maximum of 3, two new gauges get
				// 4 and 5.
				if (savedOrder.Item1 != null || savedOrder.Item2 != 0) {
					viewIndicator.DashboardOrder = savedOrder.Item2;
				} else {
					viewIndicator.DashboardOrder = ++max;
				}
			}
		}


		private bool TryShiftPageRange(IEnumerable<ViewIndicator> newIndicators, bool force) {
			int? lookForward = ChartModelView.LookForwardPeriods;
			bool hasChartLookForward = lookForward.HasValue;
			// Union drops indicators that appear both on the chart and in the new set.
			IEnumerable<ViewIndicator> enumerable = Indicators.Union(newIndicators);
			int newLookForward = Settings.Default.ChartLookForwardPeriods;
			int? indicatorsLookForward = GetMaxBarCount(enumerable);
			// The new look-forward is the larger of the indicators' value and the chart's value
			// when both exist, or whichever one exists. Without either, it is the settings
			// default.
			if (indicatorsLookForward.HasValue & hasChartLookForward) {
				int lhs = indicatorsLookForward.GetValueOrDefault();
				lookForward = ChartModelView.LookForwardPeriods;
				newLookForward = Math.Max(lhs, lookForward.GetValueOrDefault());
			} else if (indicatorsLookForward.HasValue) {
				newLookForward = indicatorsLookForward.GetValueOrDefault();
			} else if (hasChartLookForward) {
				lookForward = ChartModelView.LookForwardPeriods;
				newLookForward = lookForward.GetValueOrDefault();
			}

			if (newLookForward == LookForward) {
				return false;
			}

			// An unset page keeps the old LookForward and reports no change.
			if (PageEnd == DateTime.MinValue || PageStart == DateTime.MaxValue) {
				return false;
			}

			if (force) {
				// Each step of difference moves PageEnd by one bar and then moves both edges to a
				// trading day. For example, going from 2 to 5 makes three forward steps.
				int i = newLookForward - LookForward;
				int steps = Math.Abs(i);
				while (steps-- > 0) {
					if (i > 0) {
						PageEnd = BarHelper.GetNextStartTime(Duration, PageEnd);
						PageEnd = NextTradingDay(PageEnd);
						PageStart = NextTradingDay(PageStart);
					} else {
						PageEnd = BarHelper.GetPreviousStartTime(Duration, PageEnd);
						PageEnd = PreviousTradingDay(PageEnd);
						PageStart = PreviousTradingDay(PageStart);
					}
				}
			}

			// Without force, the page is left in place, but LookForward is still updated and true
			// is returned.
			LookForward = newLookForward;
			return true;
		}


		private int? GetMaxBarCount(IEnumerable<ViewIndicator> indicators) {
			// This is the largest recommended look-forward among indicators that have one, or null
			// if none do.
			int? maxLookForward = indicators.Where(DelegateCache.Instance.HasRecommendedLookForward).MaxOrNull<ViewIndicator, int>(DelegateCache.Instance.GetRecommendedLookForward);
			// Without a bar duration, the predicted true range minimum does not apply.
			if (Duration != BarDuration.None) {
				if (indicators.IsAny<ViewIndicator>(DelegateCache.Instance.IsPredictedTrueRange)) {
					int rangeMinimum;
					switch (Range) {
						case Shared.BarRange.Week1:
							rangeMinimum = 2;
							break;
						case Shared.BarRange.Week2:
							rangeMinimum = 2;
							break;
						case Shared.BarRange.Week3:
							rangeMinimum = 3;
							break;
						case Shared.BarRange.Month1:
							rangeMinimum = 3;
							break;
						case Shared.BarRange.Month2:
							rangeMinimum = 4;
							break;
						case Shared.BarRange.Month6:
							rangeMinimum = 6;
							break;
						case Shared.BarRange.Month3:
							rangeMinimum = 8;
							break;
						case Shared.BarRange.Year1:
							rangeMinimum = 14;
							break;
						case Shared.BarRange.Year2:
							rangeMinimum = 26;
							break;
						default:
							rangeMinimum = 0;
							break;
					}

					// When a predicted true range indicator is present, the per-range minimum
					// overrides a smaller recommended look-forward and never lowers a larger one.
					// For example, BarRange.Year1 turns a recommendation of 10 into 14. An unlisted
					// range adds 0, which still turns a null result into 0.
					if (!maxLookForward.HasValue || maxLookForward.GetValueOrDefault() < rangeMinimum) {
						maxLookForward = rangeMinimum;
					}
				}
			}

			return maxLookForward;
		}


		public int CountBarsInPage() {
			List<IBar> bars = GetBarsData(Duration)?.Bars;
			if (Utility.Helpers.LinqHelper.IsAny<IBar>(bars)) {
				if (PageStart != DateTime.MinValue && PageEnd != DateTime.MaxValue) {
					// PageStart must be set and PageEnd must not be MaxValue. When no bar starts
					// at or after PageStart, the count is 0.
					int startIndex = Utility.Helpers.LinqHelper.IndexOf<IBar>(bars, (IBar b) => b.StartTime >= PageStart);
					if (startIndex > -1) {
						int endIndex = Utility.Helpers.LinqHelper.IndexOf<IBar>(bars, (IBar b) => b.StartTime >= PageEnd);
						// When no bar reaches PageEnd, the last bar is used as the end.
						if (endIndex == -1) {
							endIndex = bars.Count - 1;
						}

						// The count is the difference between the two indexes. For example, a
						// start at index 2 and an end at index 7 give 5.
						return endIndex - startIndex;
					}
				}
			}

			return 0;
		}
	}
}
