using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Xunit;

namespace Tests
{
    public class SharedTests
    {
        internal static PBar Bar(DateTime start, float open, float high, float low, float close, float volume = 0) =>
            new PBar { StartTime = start, Duration = BarDuration.Day, Open = open, High = high, Low = low, Close = close, Volume = volume };

        [Fact]
        public void BarHelper_time_math()
        {
            var date = new DateTime(2025, 1, 31, 10, 0, 0);
            Assert.Equal(date, BarHelper.ConvertKeyToDate(BarHelper.ConvertDateToKey(date)));
            Assert.Equal(new DateTime(2025, 2, 1), BarHelper.GetNextStartTime(BarDuration.Month, date));
            Assert.Equal(new DateTime(2025, 1, 31, 23, 59, 59), BarHelper.GetEndTime(BarDuration.Day, date));
            Assert.Equal(new DateTime(2025, 1, 25), BarHelper.GetWeekStart(new DateTime(2025, 1, 29)));
        }

        [Fact]
        public void Range_start_without_an_end_counts_back_from_today()
        {
            Assert.Equal(DateTime.Now.Date.AddMonths(-1).AddDays(1), BarHelper.GetRangeStartTime(BarDuration.Day, BarRange.Month1));
        }

        [Fact]
        public void Aggregate_turns_daily_bars_into_weekly_bars()
        {
            var monday = new DateTime(2025, 1, 6);
            var daily = Enumerable.Range(0, 10)
                .Select(i => Bar(monday.AddDays(i / 5 * 7 + i % 5), 10 + i, 20 + i, 5 + i, 11 + i, 100 * (i + 1)))
                .ToList();

            var weekly = BarHelper.Aggregate(daily, BarDuration.Week).ToList();

            Assert.Equal(2, weekly.Count);
            var first = weekly[0];
            Assert.Equal(new DateTime(2025, 1, 4), first.StartTime);
            Assert.Equal((10f, 24f, 5f, 15f), (first.Open, first.High, first.Low, first.Close));
            Assert.Equal(300f, first.Volume); // average daily volume of a multi-day bar
            Assert.Equal(5, first.AggregateCount);
            Assert.Equal(new DateTime(2025, 1, 11), weekly[1].StartTime);
        }

        [Fact]
        public void FormFilter_round_trips_through_its_xml()
        {
            var filter = new FormFilter { LimitResults = ResultLimitation.Top, LimitResultValue = 5 };
            filter.FilterGroups.Add(new FormFilterItemGroup {
                new FormFilterItem { IndicatorItemAbbreviation = "RSI.RSI", Operator = FormFilterOperator.NumberIsGreaterOrEqual, ValueType = FormFilterValueType.NumberList, Value = "70" }
            });
            filter.OrderResults.Add(new ResultOrder { IndicatorItemAbbreviation = "RSI.RSI", IsDescending = true });

            var back = FormFilter.Deserialize(FormFilter.Serialize(filter));

            Assert.Equal(ResultLimitation.Top, back.LimitResults);
            Assert.Equal(5, back.LimitResultValue);
            var item = back.FilterGroups.Single().Single();
            Assert.Equal(("RSI.RSI", FormFilterOperator.NumberIsGreaterOrEqual, FormFilterValueType.NumberList, "70"),
                (item.IndicatorItemAbbreviation, item.Operator, item.ValueType, item.Value));
            Assert.True(back.OrderResults.Single().IsDescending);
            Assert.Null(FormFilter.Deserialize("<FormFilter><ResultLimitation>Nope</ResultLimitation></FormFilter>"));
        }

        [Fact]
        public void TradingStrategy_refuses_an_action_that_cannot_follow_the_last_one()
        {
            var strategy = new TradingStrategy();
            Assert.False(strategy.AppendStep(0, TradeAction.Sell));
            Assert.True(strategy.AppendStep(1, TradeAction.Buy, 10f));
            Assert.False(strategy.AppendStep(2, TradeAction.Short));
            Assert.False(strategy.AppendStep(2, TradeAction.CoverShort));
            Assert.True(strategy.AppendStep(3, TradeAction.Sell, 12f));
            Assert.Same(strategy.Steps[1], strategy.Steps[0].GetCorrespondingClosingStep());
        }

        [Fact]
        public void TradingStrategy_pairs_a_close_on_the_opening_bar_with_that_opening()
        {
            var strategy = new TradingStrategy();
            strategy.AppendStep(5, TradeAction.Buy, 10f);
            strategy.AppendStep(5, TradeAction.Sell, 11f);
            strategy.AppendStep(9, TradeAction.Buy, 12f);
            strategy.AppendStep(9, TradeAction.Sell, 13f);

            Assert.Same(strategy.Steps[1], strategy.Steps[0].GetCorrespondingClosingStep());
            Assert.Same(strategy.Steps[3], strategy.Steps[2].GetCorrespondingClosingStep());
        }
    }
}
