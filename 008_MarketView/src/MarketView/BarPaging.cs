using System;
using BusinessServer;
using DataModel;
using Shared;

namespace MarketView
{
    /// <summary>
    /// The bar-time steps the grid views page with, on BarHelper's calendar: the start of the bar that
    /// holds a time, the bars before and after it, a range's ends.
    /// </summary>
    internal static class BarDurationExtensions
    {
        /// <summary>
        /// The start of the bar that holds the time.
        /// </summary>
        public static DateTime Margin(this BarDuration duration, DateTime time) => BarHelper.GetDurationStart(duration, time);

        public static DateTime Subtract(this BarDuration duration, DateTime time) => BarHelper.GetPreviousStartTime(duration, time);

        public static DateTime Next(this BarDuration duration, DateTime time) => BarHelper.GetNextStartTime(duration, time);

        /// <summary>
        /// The end of the range that starts at the time.
        /// </summary>
        public static DateTime Advance(this BarDuration duration, BarRange range, DateTime start) => BarHelper.GetRangeEndTime(duration, range, start);

        public static DateTime GetRangeStart(this BarDuration duration, BarRange range, DateTime? start, DateTime end) => BarHelper.GetRangeStartTime(duration, range, start, end);

        /// <summary>
        /// The duration the bars of this one are built from (minute, hour or day).
        /// </summary>
        public static BarDuration BaseDuration(this BarDuration duration) => BarHelper.GetPrimaryDuration(duration);

        public static bool IsIntraDay(this BarDuration duration) => !BarHelper.IsDayDuration(duration);

        public static bool IsIntraday(this BarDuration duration) => duration.IsIntraDay();
    }

    /// <summary>
    /// Bar-time steps by name (Forward, Backward) and the date format of a duration.
    /// </summary>
    internal static class Computer
    {
        public static DateTime Forward(BarDuration duration, DateTime start) => BarHelper.GetNextStartTime(duration, start);

        public static DateTime Backward(BarDuration duration, DateTime start) => BarHelper.GetPreviousStartTime(duration, start);

        /// <summary>
        /// The start of the range that ends at the end time.
        /// </summary>
        public static DateTime Backward(BarDuration duration, BarRange range, DateTime? start, DateTime end) => BarHelper.GetRangeStartTime(duration, range, start, end);

        public static string GetFormat(BarDuration duration) => BarHelper.GetDateFormat(duration);
    }

    /// <summary>
    /// A market's exchange and trading session, from the exchange cache.
    /// </summary>
    internal static class MarketSessionExtensions
    {
        public static long GetExchange(this ComplexMarket market) => market.ExchangeId;

        /// <summary>
        /// The exchange's time zone, from its offset to GMT.
        /// </summary>
        public static TimeZoneInfo GetTimeZone(this ComplexMarket market)
        {
            var exchange = DataMgr.Instance.Exchange(market.ExchangeId);
            if (exchange == null)
                return TimeZoneInfo.Local;
            var id = "GMT" + exchange.GMTOffset.ToString("+0.##;-0.##;+0", System.Globalization.CultureInfo.InvariantCulture);
            return TimeZoneInfo.CreateCustomTimeZone(id, TimeSpan.FromHours(exchange.GMTOffset), exchange.Name ?? id, exchange.Name ?? id);
        }

        /// <summary>
        /// A market that does not trade every day has sessions on its exchange's calendar.
        /// </summary>
        public static bool SessionizesOnExchangeTimezone(this ComplexMarket market) => !market.EverydayTrading;

        /// <summary>
        /// The start of the bar that holds the time, moved to the exchange's next working session.
        /// </summary>
        public static DateTime ToSessionTime(this DateTime time, BarDuration duration, IExchange exchange, bool sessionized) =>
            BarHelper.GetNextWorkingDate(BarHelper.GetDurationStart(duration, time), duration, exchange, !sessionized);

        /// <summary>
        /// The time moved forward while it falls on a day the exchange does not trade.
        /// </summary>
        public static DateTime ForwardWhile(this DateTime time, BarDuration duration, IExchange exchange, TimeZoneInfo timeZone) =>
            BarHelper.GetNextWorkingDate(time, duration, exchange, false);
    }

    /// <summary>
    /// The bar requests of the grid views, answered by BusinessMgr's bars (cache completed from the
    /// data service): a preset range ending now or a custom range, each with the request's look-back
    /// bars before it.
    /// </summary>
    internal static class BusinessMgrBars
    {
        public static BarsResult BarsGet(this BusinessMgr manager, BarsRequest request)
        {
            var end = DateTime.Now;
            return manager.BarsGetCustomRange(request, BarHelper.GetRangeStartTime(request.Duration, request.Range, null, end), end);
        }

        public static BarsResult BarsGetCustomRange(this BusinessMgr manager, BarsRequest request, DateTime from, DateTime to)
        {
            var start = request.LookBackPeriods > 0
                ? manager.GetLookbackStart(from, request.Duration, request.Market.ExchangeId, request.LookBackPeriods, request.Market.SessionizesOnExchangeTimezone())
                : from;
            return manager.GetBarsForDates(request.Symbol, request.Duration, start, to);
        }

        public static Exchange GetExchange(this BusinessMgr manager, long exchangeId)
        {
            var exchange = DataMgr.Instance.Exchange(exchangeId);
            exchange?.SetHolidays(DataMgr.Exchanges.GetHolidaysByExchangeId(exchangeId));
            return exchange;
        }

        /// <summary>
        /// The first page: the range that starts at the oldest bar.
        /// </summary>
        public static void GetPageRange(this BusinessMgr manager, BarDuration duration, BarRange range, DateTime oldest, ref DateTime start, ref DateTime end)
        {
            start = BarHelper.GetDurationStart(duration, oldest);
            end = BarHelper.GetRangeEndTime(duration, range, start);
        }

        /// <summary>
        /// The start of the look-back bars before the start, on the exchange's calendar.
        /// </summary>
        public static DateTime GetLookbackStart(this BusinessMgr manager, DateTime start, BarDuration duration, long exchangeId, int lookbackPeriods, bool sessionized) =>
            BarHelper.GetLookbackDate(start, duration, lookbackPeriods, manager.GetExchange(exchangeId), !sessionized);

        /// <summary>
        /// Where the look-back bars of an intraday page begin.
        /// </summary>
        public static DateTime ForwardIntraDayFinish(this BusinessMgr manager, DateTime start, BarDuration duration, long exchangeId, int lookbackPeriods, TimeZoneInfo timeZone) =>
            manager.GetLookbackStart(start, duration, exchangeId, lookbackPeriods, true);
    }

    /// <summary>
    /// Whether a market's bars carry volume: index and currency quotes have none.
    /// </summary>
    internal static class MarketVolume
    {
        public static bool IsVolumeSupported(Symbol symbol, ComplexMarket market) =>
            market == null || !(market.MarketType == MarketType.Index || market.MarketType == MarketType.Currency);
    }

    /// <summary>
    /// Copies of a bar for the history and the look-forward series of a grid.
    /// </summary>
    internal static class BarCopies
    {
        public static IBar Clone(this IBar bar)
        {
            var copy = bar.New();
            copy.Copy(bar);
            return copy;
        }

        /// <summary>
        /// A copy that keeps its prices only for a look-forward bar, so the series shows the bars
        /// ahead alone.
        /// </summary>
        public static IBar FutureClone(this IBar bar)
        {
            var copy = bar.Clone();
            if (!bar.IsLookForward)
                copy.OpenPrice = copy.HighPrice = copy.LowPrice = copy.ClosePrice = float.NaN;
            return copy;
        }
    }
}
