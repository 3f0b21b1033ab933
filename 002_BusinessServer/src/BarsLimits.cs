/*
 * Carries a bar query and its outcome: BarsRequest fixes a symbol, market, bar duration and
 * optional range with look-back count, and BarsResult reports the window, the oldest and newest
 * bar times, the bar data or an exception, built only through its static factories.
 */
using System;
using System.Linq;


namespace BusinessServer
{
    public class BarsRequest
    {
        public BarsRequest(DataModel.Symbol symbol, DataModel.ComplexMarket market, 
                            Shared.BarDuration duration, Shared.BarRange range, int lookBackPeriods)
        {
            Symbol = symbol;
            Market = market;
            Duration = duration;
            Range = range;
            LookBackPeriods = lookBackPeriods;
        }
        /// <summary>
        /// Without a range, Range is None and LookBackPeriods is 0, so AllData reports true.
        /// </summary>
        public BarsRequest(DataModel.Symbol symbol, DataModel.ComplexMarket market,
                            Shared.BarDuration duration)
        {
            Symbol = symbol;
            Market = market;
            Duration = duration;
            Range = Shared.BarRange.None;
            LookBackPeriods = 0;
        }

        public DataModel.Symbol Symbol { get; }
        public DataModel.ComplexMarket Market { get; }
        public Shared.BarDuration Duration { get; }
        public Shared.BarRange Range { get; }
        public int LookBackPeriods { get; }

        /// <summary>
        /// True whenever Range is None, whichever constructor set it.
        /// </summary>
        public bool AllData { get{ return Range == Shared.BarRange.None; } }
    }

    public class BarsResult
    {
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        public DateTime Oldest { get; private set; }
        public DateTime Newest { get; private set; }
        public DateTime PrimaryDurationNewest { get; private set; }
        public Exception ExceptionInfo { get; private set; }
        public Shared.BarsData Data { get; private set; }

        /// <summary>
        /// Protected, so outside derived types results come only from the factories below.
        /// </summary>
        protected BarsResult()
        { }

        /// <summary>
        /// Empty result: every date is DateTime.MinValue, Data is a new empty BarsData and
        /// ExceptionInfo is null; the exception factories build on it.
        /// </summary>
        public static BarsResult Nothing()
        { 
            return new BarsResult() { Oldest = DateTime.MinValue, Newest = DateTime.MinValue,
                 PrimaryDurationNewest = DateTime.MinValue, Start = DateTime.MinValue, End = DateTime.MinValue,
                    Data = new Shared.BarsData(), ExceptionInfo = null }; 
        }
        public static BarsResult FromException(Exception ex)
        {
            var brs = Nothing();
            brs.ExceptionInfo = ex;
            return brs;
        }
        /// <summary>
        /// Keeps the requested Start and End so a failure can still report its window.
        /// </summary>
        public static BarsResult FromException(DateTime start, DateTime end, Exception ex)
        {
            var brs = Nothing();
            brs.Start = start;
            brs.End = end;
            brs.ExceptionInfo = ex;
            return brs;
        }
        public static BarsResult FromBarsData(DateTime start, DateTime end,
            DateTime oldest, DateTime newest, DateTime primaryNewest, Shared.BarsData data) =>
           new BarsResult() { Start = start, End = end, Data = data, Oldest = oldest, Newest = newest,
               PrimaryDurationNewest = primaryNewest};
        /// <summary>
        /// Oldest is the first bar's StartTime and Newest the last bar's, each MinValue when there
        /// are no bars; PrimaryDurationNewest is always MinValue here.
        /// </summary>
        public static BarsResult FromBarsData(DateTime start, DateTime end, Shared.BarsData data)
            => FromBarsData(start, end, data.Bars.FirstOrDefault()?.StartTime ?? DateTime.MinValue,
                data.Bars.LastOrDefault()?.StartTime ?? DateTime.MinValue, DateTime.MinValue, data);


    }
}
