using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusinessServer;
using DataModel;
using ModelView.Models;
using Shared;
using Utility.Helpers;

namespace MarketView
{
    // The chart's bars: loaded per duration through the data layer (BusinessMgr, the bars provider
    // and its cache), kept in barsByDuration, and extended by look-forward bars.
    internal sealed partial class ChartViewModel2
    {
        private BarsData _chartData;

        /// <summary>
        /// All loaded bars of the chart's duration.
        /// </summary>
        public List<IBar> AllBars => GetBarsForDuration();

        /// <summary>
        /// The durations whose bars the chart and its indicators read: its own, the daily bars (Retry
        /// needs both) and the 5-minute (S300) bars that gauges and predicted ranges calculate on.
        /// </summary>
        private IEnumerable<BarDuration> RequiredDurations()
        {
            return new[] { Duration, BarDuration.Day, BarDuration.Minute5 }.Where(d => d != BarDuration.None).Distinct();
        }

        /// <summary>
        /// The bars of one duration for the chart's symbol, from the start of the chart's range (and
        /// the lookback its indicators need) to now; a failed request throws its error.
        /// </summary>
        private BarsData LoadBars(BarDuration duration)
        {
            var symbol = Symbol?.Symbol;
            if (symbol == null)
                return new BarsData();
            var end = DateTime.Now;
            var range = Range == Shared.BarRange.None ? Shared.BarRange.Year1 : Range;
            var start = range == Shared.BarRange.Custom && CustomDateFrom.HasValue ? CustomDateFrom.Value : BarHelper.GetRangeStartTime(duration, range, null, end);
            var lookback = Indicators.Select(i => i.LookbackPeriods).DefaultIfEmpty(0).Max();
            if (lookback > 0 && exchange != null)
                start = BarHelper.GetLookbackDate(start, duration, lookback, exchange, Symbol.Market?.EverydayTrading ?? false);
            var result = BusinessMgr.Instance.GetBarsForDates(symbol, duration, start, end);
            if (result.ExceptionInfo != null)
                throw result.ExceptionInfo;
            return result.Data;
        }

        private void StoreBars(BarDuration duration, BarsData data)
        {
            lock (barsLock)
                barsByDuration[duration] = data;
        }

        private Task LoadBarsDataAsync()
        {
            var durations = RequiredDurations().ToList();
            return Task.Run(() =>
            {
                foreach (var duration in durations)
                    StoreBars(duration, LoadBars(duration));
            });
        }

        private void LoadMissingBars()
        {
            foreach (var duration in RequiredDurations().Where(d => GetBarsData(d) == null).ToList())
                StoreBars(duration, LoadBars(duration));
        }

        private Task<BarsData> ReloadChartDataAsync(BarDuration duration) => Task.Run(() => LoadBars(duration));

        private void ApplyLoadedBars()
        {
            var data = DataBars;
            if (data != null)
                SetBars(Duration, data);
        }

        /// <summary>
        /// Takes the bars as the chart's bars of that duration, with their earnings and option data,
        /// and calculates the indicators again.
        /// </summary>
        private void SetBars(BarDuration duration, BarsData data)
        {
            StoreBars(duration, data);
            _chartData = data;
            var converter = new EarningItemConverter { Owner = this, Flag = ShowAIEarningsIndex };
            EarningsData = data.EarningsData.Select(converter.ConvertEarning).ToList();
            OptionData = data.OptionData;
            RefreshIndicators(false);
        }

        /// <summary>
        /// The look-forward bar after the given bar: the next bar time on the market's exchange,
        /// with no prices; it carries the given bar's predicted high and low, so the last bar's
        /// predictions reach every look-forward bar.
        /// </summary>
        private PBar CreateNextBar(IBar previous)
        {
            var start = exchange == null
                ? BarHelper.GetNextStartTime(Duration, previous.StartTime)
                : BarHelper.GetLookforwardDate(previous.StartTime, Duration, 1, exchange, Symbol?.Market?.EverydayTrading ?? false);
            return new LookForwardBar
            {
                StartTime = start,
                Duration = Duration,
                SymbolId = previous.SymbolId,
                Open = float.NaN,
                High = float.NaN,
                Low = float.NaN,
                Close = float.NaN,
                PHigh = previous.PHigh,
                PLow = previous.PLow
            };
        }

        /// <summary>
        /// The bars as Renko boxes of the bars' average true range: a box is added each time a
        /// close passes the last box's top or bottom by a whole box, dated by the bar of that close.
        /// </summary>
        private static List<IBar> ToRenkoBoxes(List<IBar> bars)
        {
            var box = bars.Skip(1).Select((bar, i) => FastMathHelper.GetTrueRange(bar, bars[i])).DefaultIfEmpty().Average();
            if (!(box > 0))
                return bars;
            var boxes = new List<IBar>();
            float top = bars[0].Close, bottom = top;
            foreach (var bar in bars)
            {
                for (; bar.Close >= top + box; bottom = top, top += box)
                    boxes.Add(new PBar { StartTime = bar.StartTime, Duration = bar.Duration, SymbolId = bar.SymbolId, Open = top, Low = top, High = top + box, Close = top + box });
                for (; bar.Close <= bottom - box; top = bottom, bottom -= box)
                    boxes.Add(new PBar { StartTime = bar.StartTime, Duration = bar.Duration, SymbolId = bar.SymbolId, Open = bottom, High = bottom, Low = bottom - box, Close = bottom - box });
            }
            return boxes;
        }

        private EarningsRecord ToEarningsRecord(EarningDataItem item, bool withAIEarningIndex)
        {
            return new EarningsRecord
            {
                Date = item.ReportDate,
                DateEnd = item.PeriodEndDate?.ToShortDateString(),
                HasReported = item.EPS.HasValue,
                Estimate = item.Estimate?.ToString("F2"),
                EPS = item.EPS?.ToString("F2"),
                Surprise = item.EPS.HasValue && item.Estimate.HasValue ? (item.EPS.Value - item.Estimate.Value).ToString("F2") : null,
                TimeOfDayCode = item.TimeOfDayCode,
                AIEarningIndex = withAIEarningIndex ? item.AIEarningIndex : null
            };
        }

        /// <summary>
        /// Applies the view context's duration, range, look-forward and custom dates to the chart
        /// where the chart holds none of its own, then reads them into the chart.
        /// </summary>
        private void InitializePeriods(ViewContext context)
        {
            var view = ChartModelView;
            if (view == null)
                return;
            if (view.Duration == BarDuration.None)
                view.Duration = context.Duration;
            if (view.Range == Shared.BarRange.None)
                view.Range = context.Range;
            if (view.LookForwardPeriods == null)
                view.LookForwardPeriods = context.LookForwardPeriods;
            if (view.CustomDateFrom == DateTime.MinValue)
                view.CustomDateFrom = context.CustomDateFrom;
            if (view.CustomDateTo == DateTime.MinValue)
                view.CustomDateTo = context.CustomDateTo;
            LoadViewSettings();
        }
    }
}
