/*
 * PriceGainComparer measures a symbol's percent gain against the average gain of the index symbols
 * named in an indicator formula. It works over a window of weeks ending at the symbol's last bar
 * and uses only dates on which every series has a price. ShapeUtils adds 2D line helpers:
 * intersection of two segments and the y value of a line at a given x.
 */
using DataModel;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utility.Helpers;
using Utility.Logging;

namespace BusinessServer
{
    public class PriceGainComparer
    {
        /// <summary>
        /// Holds one bar's open and close, keyed by date per symbol in Calculate.
        /// </summary>
        private class OpenClosePrice
        {
            public float Open { get; set; }
            public float Close { get; set; }
        }

        /// <summary>
        /// Returns three arrays of equal length: [1] the average index gain, [2] the symbol's gain,
        /// and [0] their difference. Returns null for empty bars or on any exception, which is
        /// logged first.
        /// </summary>
        public static float[][] Calculate(IList<IBar> bars, Symbol symbol, Indicator indicator)
        {
            try
            {
                if (bars.IsNone())
                    return null;

                var parameters = GetIndicatorParameters(indicator);
                int periodCount = parameters.periods;
                var indexSymbolIds = parameters.symbolIds;

                if (indexSymbolIds.IsNone())
                {
                    throw new Exception("No symbols found in indicator formula");
                }

                // The window is 7 × periods days back from the last bar's start, e.g. 4 periods →
                // 28 days.
                DateTime endDate = bars.Last().StartTime;
                DateTime startDate = endDate.AddDays(-7 * periodCount);

                var relevantBars = bars.Where(b => b.StartTime >= startDate).ToList();

                if (relevantBars.IsNone())
                {
                    throw new Exception("Symbol has no bars in the desired date range");
                }


                var indexSymbols = DataMgr.Instance.GetSymbolsBySymbolIds(indexSymbolIds).ToList();

                var symbolsPricesByDate = new Dictionary<long, Dictionary<DateTime, OpenClosePrice>>();

                AddPrices(symbol.Id, relevantBars, symbolsPricesByDate);

                indexSymbols.ForEach(s =>
                {
                    // Daily bars for each index cover the same window. An index with no bars
                    // throws, and the catch turns that into a null result.
                    var barsForDates = BusinessMgr.Instance.GetBarsForDates(s, BarDuration.Day, startDate, endDate);
                    var indexBars = barsForDates?.Data?.Bars;
                    if (indexBars.IsNone())
                    {
                        throw new Exception($"Index symbol {s.Id} has no bars");
                    }

                    AddPrices(s.Id, indexBars, symbolsPricesByDate);
                });

                var symbolPrices = symbol.Id.AsArray().Union(indexSymbolIds)
                    .ToDictionary(
                        sid => sid,
                        sid => new List<OpenClosePrice>()
                    );


                // Walks the symbol's dates and keeps a date only when the symbol and every index
                // have a price for it. This keeps all lists the same length, which the averaging
                // and the Zip below rely on.
                relevantBars.ForEach(b =>
                {
                    var barDate = b.StartTime;

                    if (!symbolsPricesByDate[symbol.Id].ContainsKey(barDate))
                        return;

                    if (indexSymbolIds.Any(sid => !symbolsPricesByDate[sid].ContainsKey(barDate)))
                        return;

                    symbolPrices[symbol.Id].Add(symbolsPricesByDate[symbol.Id][barDate]);
                    indexSymbolIds.ForEach(sid =>
                    {
                        symbolPrices[sid].Add(symbolsPricesByDate[sid][barDate]);
                    });
                });


                var index = new float[3][];
                index[1] = GetArraysAverage(indexSymbolIds.Select(sid => GetPctGainEx(symbolPrices[sid])));
                index[2] = GetPctGainEx(symbolPrices[symbol.Id]).ToArray();
                // Symbol gain minus index gain per date, e.g. 5% − 3% → 2.
                index[0] = index[1].Zip(index[2], (indexGain, symbolGain) => symbolGain - indexGain).ToArray();


                return index;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Every value is measured from the first entry's Open: element 0 is 0, and later ones are
        /// 100 × (Close − firstOpen) / firstOpen, e.g. open 50, close 55 → 10. An empty list throws
        /// on price[0].
        /// </summary>
        private static float[] GetPctGainEx(List<OpenClosePrice> price)
        {
            float firstPrice = price[0].Open;
            return price.Select((p, i) =>
            {
                return i == 0
                    ? 0
                    : 100 * (price[i].Close - firstPrice) / firstPrice;
            }).ToArray();
        }

        /// <summary>
        /// The first formula parameter name, converted by To with 0 as the fallback, is the period
        /// count. Each remaining name is looked up on the indicator as a long symbol id, with 0 as
        /// the default.
        /// </summary>
        private static (int periods, List<long> symbolIds) GetIndicatorParameters(Indicator indicator)
        {
            var values = FastMathHelper.ParseFormula(indicator.TranslatedFormula);
            var parameterNames = values.Item2;

            List<long> symbolIds = parameterNames.Skip(1).Select(x => x.Trim()).ToArray().Select(s => indicator.GetParameterValue(s, 0L)).ToList();
            DataMgr.Instance.GetSymbolsBySymbolIds(symbolIds);

            return (parameterNames.FirstOrDefault().To(0), symbolIds);
        }

        /// <summary>
        /// Replaces any earlier map for this symbol and keeps only bars whose Close passes
        /// IsNumber. A later bar with the same StartTime overwrites an earlier one.
        /// </summary>
        private static void AddPrices(long symbolId, List<IBar> symbolBars, Dictionary<long, Dictionary<DateTime, OpenClosePrice>> symbolsPricesByDate)
        {
            symbolsPricesByDate[symbolId] = new Dictionary<DateTime, OpenClosePrice>();
            symbolBars.ForEach(b =>
            {
                if (b.Close.IsNumber())
                {
                    symbolsPricesByDate[symbolId][b.StartTime] = new OpenClosePrice
                    {
                        Close = b.Close,
                        Open = b.Open,
                    };
                }
            });
        }

        /// <summary>
        /// Element-wise mean sized by the first array, e.g. [0,2,4] and [0,4,8] → [0,3,6]. Returns
        /// null when there are no arrays.
        /// </summary>
        private static float[] GetArraysAverage(IEnumerable<float[]> arrays)
        {
            var count = arrays.Count();

            if (count == 0)
                return null;

            var result = new float[arrays.First().Length];
            for (int i = 0; i < arrays.First().Length; i++)
            {
                result[i] = arrays.Select(arr => arr[i]).Average();
            }

            return result;
        }
    }

    public class ShapeUtils
    {
        /// <summary>
        /// Segments run from left to right points. With direction (a, b) and cross product d, a
        /// zero d means the segments are parallel or degenerate. offset is the position along
        /// segment 2 and t the position along segment 1; both must lie in [0,1], ends included.
        /// Example: (0,0)-(2,2) and (0,2)-(2,0) give d = −8, offset = t = 0.5, point (1,1).
        /// </summary>
        public static bool CalculateIntersectionPoint(Point left1, Point right1, Point left2, Point right2, out Point? intersectionPoint)
        {
            intersectionPoint = null;

            double a1 = right1.X - left1.X;
            double a2 = right2.X - left2.X;

            double b1 = right1.Y - left1.Y;
            double b2 = right2.Y - left2.Y;

            var d = -a2 * b1 + a1 * b2;
            var detA = -a2 * b1 + a1 * b2;

            if (d == 0 || detA == 0)
            {
                return false;
            }

            var offset = (-b1 * (left1.X - left2.X) + a1 * (left1.Y - left2.Y)) / d;
            var t = (a2 * (left1.Y - left2.Y) - b2 * (left1.X - left2.X)) / detA;

            if ((offset >= 0 && offset <= 1) && (t >= 0 && t <= 1))
            {
                intersectionPoint = new Point
                {
                    X = left1.X + t * a1,
                    Y = left1.Y + t * b1
                };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns NaN unless x2 &gt; x1. Otherwise it extends the line through both points, e.g.
        /// (0,1),(2,5) has slope 2 and intercept 1, so x = 3 gives 7.
        /// </summary>
        public static double GetLineValueAtX(double x1, double y1, double x2, double y2, double x)
        {
            if (x2 <= x1) return double.NaN;

            var lineSlope = (y1 - y2) / (x1 - x2);
            var lineYIntercept = y1 - (lineSlope * x1);
            return (lineSlope * x) + lineYIntercept;
        }
    }
}
