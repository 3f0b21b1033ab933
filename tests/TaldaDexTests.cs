using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using TaldaDex.Code;
using Xunit;
using static Tests.SharedTests;

namespace Tests
{
    public class TaldaDexTests
    {
        private static readonly DateTime Start = new DateTime(2025, 1, 6);

        private static float[][] Compute(IList<IBar> bars, string formula) =>
            FastMathPredictive.ComputeFormulaValues(false, bars, new List<IBar>(), formula, null, new CalcOptions());

        [Fact]
        public void Moving_average_formula_blends_the_predicted_close()
        {
            var bars = Enumerable.Range(0, 4).Select(i => (IBar)Bar(Start.AddDays(i), 10 + i, 10 + i, 10 + i, 10 + i)).ToList();
            for (var i = 0; i < 4; i++)
                (bars[i].PHigh, bars[i].PLow, bars[i].PTypical) = (15 + i, 13 + i, 14 + i);

            var values = Compute(bars, "MovAvg(Close,3,Simple)")[0];

            // (two actual closes + the bar's predicted close) / 3
            Assert.Equal(new[] { 10f, 12f, 13f, 14f }, values);
        }

        [Fact]
        public void Unknown_function_throws_UnknownFormulaException()
        {
            var bars = new List<IBar> { Bar(Start, 1, 1, 1, 1) };
            Assert.Throws<UnknownFormulaException>(() => Compute(bars, "NoSuchFunction(1)"));
        }

        [Fact]
        public void Adx_of_a_steady_rise_is_100_from_its_first_full_window()
        {
            var bars = Enumerable.Range(0, 10).Select(i => (IBar)Bar(Start.AddDays(i), 10 + i, 11 + i, 9 + i, 10 + i)).ToList();

            var adx = Compute(bars, "ADX(3)")[0];

            Assert.All(adx.Skip(2), v => Assert.Equal(100f, v, 3));
        }

        [Fact]
        public void Running_average_true_range_starts_from_the_first_true_ranges()
        {
            var bars = Enumerable.Range(0, 6).Select(i => (IBar)Bar(Start.AddDays(i), 10, 11, 9, 10)).ToList();

            var atr = FastMath.RunningMovingAverageTrueRange(bars, 3);

            Assert.All(atr.Skip(2), v => Assert.Equal(2f, v, 3));
        }

        [Fact]
        public void Volume_percent_of_average_with_fewer_bars_than_periods_is_NaN()
        {
            var bars = Enumerable.Range(0, 3).Select(i => (IBar)Bar(Start.AddDays(i), 10, 10, 10, 10, 100)).ToList();

            Assert.All(Compute(bars, "VolPrcAvg(5)")[0], v => Assert.True(float.IsNaN(v)));
        }

        [Fact]
        public void Knoxville_puts_an_overlapping_sell_line_on_line_1()
        {
            // a rise that slows, with an 8-bar wave: each new high comes with less momentum
            var bars = Enumerable.Range(0, 200).Select(i => 100 + 10 * (float)Math.Sqrt(i) + 3 * (float)Math.Sin(i * Math.PI / 4))
                .Select((c, i) => (IBar)Bar(Start.AddDays(i), c, c + 1, c - 1, c)).ToList();

            Assert.Contains(Compute(bars, "Knoxville()")[4], v => !float.IsNaN(v));
        }

        [Fact]
        public void Formula_second_call_may_follow_the_first_directly()
        {
            Assert.Equal("", FastMathHelper.ParseFormula("Close(0)(1)").funcName2);
            Assert.Equal("Open", FastMathHelper.ParseFormula("Close(0)Open(1)").funcName2);
        }

        [Fact]
        public void Compound_cross_reports_direction_age_and_value()
        {
            var (outputs, _) = FastMathPredictive.ComputeCompoundFormulaValues(new List<IBar>(), new string[0], "X", "Cross",
                new[] { new[] { 1f, 2f, 3f, 4f, 5f }, new[] { 3f, 3f, 3f, 3f, 3f } }, null, new CalcOptions());

            Assert.Equal((float)TrendDirection.Up, outputs[0][0]);
            Assert.Equal(2f, outputs[1][0]);
            Assert.Equal(4f, outputs[2][0]);
        }

        [Fact]
        public void Classic_pivots_come_from_the_previous_month()
        {
            var bars = new List<IBar> {
                Bar(new DateTime(2024, 12, 30), 100, 101, 99, 100),
                Bar(new DateTime(2025, 1, 2), 95, 110, 95, 105),
                Bar(new DateTime(2025, 1, 3), 105, 106, 90, 100),
                Bar(new DateTime(2025, 2, 3), 100, 101, 99, 100),
            };

            var v = Compute(bars, "Pivots(Monthly,Pivot,true)").Take(7).Select(series => series[3]).ToArray();

            // R3, R2, R1, P, S1, S2, S3 from January's high 110, low 90 and close 100
            Assert.Equal(new[] { 130f, 120f, 110f, 100f, 90f, 80f, 70f }, v);
        }

        [Fact]
        public void Fibonacci_retracements_when_the_predicted_extremes_are_never_beaten()
        {
            var bars = Enumerable.Range(0, 10).Select(i => (IBar)Bar(Start.AddDays(i), 100, 101, 99, 100)).ToList();
            (bars[9].PHigh, bars[9].PLow) = (110, 90);

            var values = Compute(bars, "PFibRet(true,Week)");

            // The trend ends on the predicted bar, so no retracement level is drawn yet.
            Assert.All(values[3], v => Assert.True(float.IsNaN(v)));
            Assert.Equal(bars.Count, values[3].Length);
        }

        [Fact]
        public void Swing_highs_and_lows()
        {
            var highs = new[] { 1f, 2f, 5f, 2f, 1f, 3f, 4f, 6f, 2f };
            var bars = highs.Select((h, i) => (IBar)Bar(Start.AddDays(i), h, h, 7 - h, h)).ToList();

            var swingHighs = Compute(bars, "SwingHighs()");
            var swingLows = Compute(bars, "SwingLows()");

            Assert.Equal(5f, swingHighs[0][2]);
            Assert.Equal(5f, swingHighs[2][2]); // the next higher high is 5 bars later
            Assert.Single(swingHighs[0], v => !float.IsNaN(v));
            Assert.Equal(2f, swingLows[0][2]);
        }

        [Fact]
        public void Resistance_level_runs_to_the_bar_after_the_next_swing_high()
        {
            var highs = new[] { 1f, 2f, 5f, 2f, 1f, 2f, 6f, 2f, 1f, 1f };
            var bars = highs.Select((h, i) => (IBar)Bar(Start.AddDays(i), h, h, h, h)).ToList();

            Assert.Equal(new[] { 0f, 0f, 0f, 0f, 5f, 5f, 5f, 5f, 6f, 6f }, Swing.CalculateResistanceLevels(bars, false));
        }

        [Fact]
        public void Correlation_covers_count_values()
        {
            Assert.Equal(0f, Statistical.ComputeCorrelation(new[] { 1f, 2f, 3f }, new[] { 3f, 2f, 3f }, 3), 5);
        }

        [Fact]
        public void Ichimoku_spans_keep_one_length_with_fewer_future_bars_than_kijun()
        {
            var bars = Enumerable.Range(0, 20).Select(i => (IBar)Bar(Start.AddDays(i), 10 + i, 11 + i, 9 + i, 10 + i)).ToList();
            var future = new List<IBar> { Bar(Start.AddDays(20), 30, 31, 29, 30), Bar(Start.AddDays(21), 31, 32, 30, 31) };

            Shared.Code.Predictive.Dean.CalculateIchimokuAICloud(bars, future, 3, 5, 7, true, out var spanA, out var spanB,
                out _, out _, out _, out _, out _, out _, out _, out _, out _);

            Assert.Equal(22, spanA.Length);
            Assert.Equal(22, spanB.Length);
        }

        [Fact]
        public void Seasonal_index_of_a_december_spike()
        {
            var bars = Enumerable.Range(0, 36).Select(m =>
            {
                var close = m % 12 == 11 ? 112f : 100f;
                var bar = Bar(new DateTime(2020, 1, 1).AddMonths(m), close, close, close, close);
                bar.Duration = BarDuration.Month;
                return (IBar)bar;
            }).ToList();

            var index = Seasonal.SeasonalIndex(bars);

            Assert.Equal(12, index.Length);
            Assert.Equal(1200f / 1212f, index[0], 4);
            Assert.Equal(1344f / 1212f, index[11], 4);
        }

        [Fact]
        public void Seasonal_index_of_daily_bars()
        {
            List<IBar> Weekdays(int firstYear, int years, int hour) =>
                Enumerable.Range(0, (new DateTime(firstYear + years, 1, 1) - new DateTime(firstYear, 1, 1)).Days)
                    .Select(d => new DateTime(firstYear, 1, 1).AddDays(d).AddHours(hour))
                    .Where(day => day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                    .Select(day => (IBar)Bar(day, 100, 100, 100, 100)).ToList();

            // One full middle year is enough, and a time of day on the bars is ignored.
            Assert.Equal(261, Seasonal.SeasonalIndex(Weekdays(2020, 3, 0)).Length);
            Assert.Equal(261, Seasonal.SeasonalIndex(Weekdays(2019, 4, 9)).Length);
        }

        [Fact]
        public void Heikin_ashi_bars()
        {
            var ha = Heikinashi.TransformIntoHABars(new List<IBar> {
                Bar(Start, 10, 14, 8, 12),
                Bar(Start.AddDays(1), 12, 15, 11, 14),
            });

            Assert.Equal((10f, 11f), (ha[0].Open, ha[0].Close));
            Assert.Equal((10.5f, 15f, 10.5f, 13f), (ha[1].Open, ha[1].High, ha[1].Low, ha[1].Close));
        }

        [Fact]
        public void Sector_flow_relative_strength_chains_each_bar_on_the_last()
        {
            var fund = new[] { 8f, 10, 15 }.Select((c, i) => (IBar)Bar(Start.AddDays(i), c, c, c, c)).ToList();
            var index = new[] { 100f, 200, 200 }.Select((c, i) => (IBar)Bar(Start.AddDays(i), c, c, c, c)).ToList();

            Assert.Equal(new[] { 100f, 62.5f, 93.75f }, SectorFlow.SectorFlowIndicator("SectorFlowRS", 1, fund, index, 1));
        }

        [Fact]
        public void Gravestone_doji_predicts_bearish_and_dragonfly_doji_bullish()
        {
            Assert.Equal(CandlestickPatternPrediction.Bearish, CandlestickPatterns.GetPatternPrediction(CandlestickPatternType.GravestoneDoji));
            Assert.Equal(CandlestickPatternPrediction.Bullish, CandlestickPatterns.GetPatternPrediction(CandlestickPatternType.DragonflyDoji));
        }

        [Fact]
        public void Candlestick_patterns_find_a_bullish_engulfing()
        {
            var bars = Enumerable.Range(0, 10).Select(i => (IBar)Bar(Start.AddDays(i), 101 - 2 * i, 102 - 2 * i, 99 - 2 * i, 100 - 2 * i)).ToList();
            bars.Add(Bar(Start.AddDays(10), 80.5f, 81, 79.8f, 80));
            bars.Add(Bar(Start.AddDays(11), 79.5f, 82, 79, 81.5f));

            var found = CandlestickPatterns.FindPatterns(bars, new CandlestickPatterns.Parameters {
                Periods = 5, SelectionCriteria = type => true, ConfidenceLevelCriteria = pattern => true });

            var patterns = found[bars[11].StartTime].PatternList;
            Assert.Contains(patterns, p => p.PatternType == CandlestickPatternType.Engulfing && p.Bullish == true);
        }

        [Fact]
        public void Candlestick_patterns_find_a_rising_window()
        {
            var bars = Enumerable.Range(0, 10).Select(i => (IBar)Bar(Start.AddDays(i), 100 + 2 * i, 102 + 2 * i, 99 + 2 * i, 101 + 2 * i)).ToList();
            bars.Add(Bar(Start.AddDays(10), 123, 125, 122, 124));

            var found = CandlestickPatterns.FindPatterns(bars, new CandlestickPatterns.Parameters {
                Periods = 5, SelectionCriteria = type => true, ConfidenceLevelCriteria = pattern => true });

            Assert.Contains(found[bars[10].StartTime].PatternList, p => p.PatternType == CandlestickPatternType.RisingWindow && p.Bullish == true);
        }
    }
}
