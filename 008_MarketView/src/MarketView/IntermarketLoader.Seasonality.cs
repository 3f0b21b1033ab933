/*
 * Builds the data behind a seasonality chart and the market's labels. BuildSeasonality reads a
 * SeasonalityData and turns each dated item into a PricePoint in ReferenceYear. It picks a best
 * buy and best sell point, derives two strength series and the axis ranges from those points, and
 * fills the callout and text properties. TrySetSeasonalPriceChange turns the two best points into
 * the price-change texts. Shared state is the seasonality properties plus market2, contractType
 * and ReferenceYear; the rest of the file starts correlation loading, raises a batch of property
 * notifications and formats market and contract labels.
 */
using DataModel;
using ModelView.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Utility;
using Utility.Helpers;
using Shared;

namespace MarketView
{
    internal sealed partial class IntermarketLoader : ViewModelBase
    {
        /// <summary>
        /// Rebuilds every seasonality property from scratch, so stale points from an earlier symbol
        /// never mix in. Items whose month or day is zero carry encoded best dates rather than
        /// prices. Every other item becomes a point, and the chart series is bracketed by a leading
        /// and a trailing point outside ReferenceYear.
        /// </summary>
        private void BuildSeasonality(Shared.TODataService.SeasonalityData data, Symbol symbol)
        {
            SeasonallitySymbolText = SlotIndigoBeacon.Invoke(market2.Name, ResourceStrings.Lookup(4498), SymbolNameFormatter.Call(symbol), ResourceStrings.Lookup(4503));
            SeasonalityPrice = InstanceHolder1122.Invoke();
            SeasonalityStrength = InstanceHolder1122.Invoke();
            SeasonalityStrengthDaily = InstanceHolder1122.Invoke();
            SeasonalityBestPoints = BestPointsListFactory.Invoke();
            SeasonalityCalloutsBuy = SharedHolder045.Invoke();
            SeasonalityCalloutsSell = SharedHolder045.Invoke();
            SeasonalityCalloutsToday = SharedHolder045.Invoke();
            // Minimums start at float.MaxValue and maximums at float.MinValue, the usual seed for
            // accumulation through ExtendSeasonalityAxis and ExtendConfidenceAxis. If no dated
            // item arrives, they stay inverted.
            SeasonalityAxisMin = float.MaxValue;
            SeasonalityAxisMax = float.MinValue;
            ConfidenceAxisMin = float.MaxValue;
            ConfidenceAxisMax = float.MinValue;
            // Stays 0 unless some dated point falls on today's month and day.
            float todayReturn = 0f;
            DateTime today = InstanceHolder0512.Invoke();
            // Inclusive count of years, so a span read as 10 through 29 gives 20.
            int yearCount = SingletonHolder0223.Call(data) - Holder0492.Call(data) + 1;
            // Leading point dated 27 December of the year before ReferenceYear; it is the point at
            // index 0 that the strength loop below starts from.
            Holder1093.Call(SeasonalityPrice, new PricePoint(new DateTime(ReferenceYear - 1, 12, 27), yearCount));
            DateTime endDate = default(DateTime);
            if (Utility.Helpers.LinqHelper.IsAny<Shared.TODataService.SeasonalityDataItem>(SingletonHolder1282.Call(data)))
            {
                PricePoint bestBuy = null;
                PricePoint bestSell = null;
                int buyMonth = 0;
                int buyDay = 0;
                int sellMonth = 0;
                int sellDay = 0;
                float minSeasonality = float.MaxValue;
                float maxSeasonality = float.MinValue;
                // When an encoded entry arrives after some dated items, the points before it have
                // already been chosen by rank. After it, only exact date matches replace them.
                foreach (var item in SingletonHolder1282.Call(data))
                {
                    // A zero month or day marks the entry that encodes the best buy and sell
                    // dates. It is decoded only when both encoded values are numbers.
                    if (SingletonHolder1111.Call(item) == 0 || SingletonHolder563.Call(item) == 0)
                    {
                        if (SingletonHolder473.Call(item).IsNumber())
                        {
                            if (SingletonMarker025.Call(item).IsNumber())
                            {
                                // Encoded as month times 100 plus day, so 315 decodes to month 3,
                                // day 15.
                                buyMonth = (int)(SingletonHolder473.Call(item) / 100f);
                                buyDay = (int)(SingletonHolder473.Call(item) % 100f);
                                sellMonth = (int)(SingletonMarker025.Call(item) / 100f);
                                sellDay = (int)(SingletonMarker025.Call(item) % 100f);
                                // A 29 February best date is moved to the 28th. Dated 29 February
                                // items are skipped below, so a 29th could never be matched.
                                if (buyMonth == 2 && buyDay == 29)
                                {
                                    buyMonth = 2;
                                    buyDay = 28;
                                }
                                if (sellMonth == 2 && sellDay == 29)
                                {
                                    sellMonth = 2;
                                    sellDay = 28;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Skipping 29 February means the DateTime below can be built whether or
                        // not ReferenceYear is a leap year.
                        if (SingletonHolder1111.Call(item) == 2
                            && SingletonHolder563.Call(item) == 29)
                        {
                            continue;
                        }
                        PricePoint point = new PricePoint(
                            new DateTime(ReferenceYear, SingletonHolder1111.Call(item), SingletonHolder563.Call(item)),
                            yearCount,
                            InstanceHolder532.Call(item),
                            SingletonMarker062.Call(item),
                            ItemRankReader.Call(item),
                            SingletonHolder473.Call(item),
                            SingletonMarker025.Call(item));
                        Holder1093.Call(SeasonalityPrice, point);
                        // Exact month-and-day matching applies only once an encoded entry has set
                        // both buy values. The sell fields are checked under that same condition.
                        if (buyMonth != 0 && buyDay != 0)
                        {
                            if (SingletonHolder1111.Call(item) == buyMonth)
                            {
                                if (SingletonHolder563.Call(item) == buyDay)
                                {
                                    bestBuy = point;
                                }
                            }
                            if (SingletonHolder1111.Call(item) == sellMonth)
                            {
                                if (SingletonHolder563.Call(item) == sellDay)
                                {
                                    bestSell = point;
                                }
                            }
                        }
                        else
                        {
                            // Without encoded dates, the highest BuyRank and SellRank win. The
                            // comparison is strict, so on a tie the earlier point is kept.
                            if (bestBuy == null || bestBuy.BuyRank < point.BuyRank)
                            {
                                bestBuy = point;
                            }
                            if (bestSell == null || bestSell.SellRank < point.SellRank)
                            {
                                bestSell = point;
                            }
                        }
                        DateTime pointDate = point.Date;
                        DateTime pointMonthDate = point.Date;
                        // Compares day and month only, because the point's year is ReferenceYear
                        // rather than today's year.
                        if (DateDayReader.Invoke(ref pointDate) == DateDayReader.Invoke(ref today)
                            && ModuleResolver.Invoke(ref pointMonthDate) == ModuleResolver.Invoke(ref today))
                        {
                            todayReturn = point.AvgReturn;
                        }
                        if (point.AvgSeasonality < minSeasonality)
                        {
                            minSeasonality = point.AvgSeasonality;
                        }
                        if (point.AvgSeasonality > maxSeasonality)
                        {
                            maxSeasonality = point.AvgSeasonality;
                        }
                        // The seasonality axis is widened by AvgReturn alone, passed as both low
                        // and high. The confidence axis takes the 95% band.
                        ExtendSeasonalityAxis(point.AvgReturn, point.AvgReturn);
                        ExtendConfidenceAxis(point.MinConfidence95, point.MaxConfidence95);
                    }
                }
                // One baseline, scaled by 0.2, is shared by every strength point.
                float strengthBase = Rivet.Invoke(SingletonHolder1253.Invoke(maxSeasonality), SingletonHolder1253.Invoke(minSeasonality)) * 0.2f;
                float stepMax = float.MinValue;
                // The coarse strength series emits one point per two price points, holding the
                // value folded from them. The daily series gets one point per price point.
                int step = 2;
                var firstStrength = new SeasonalityStrengthPoint(SlotDeltaDock.Call(SeasonalityPrice, 0).Date, 0, float.NaN, strengthBase);
                Holder1093.Call(SeasonalityStrength, firstStrength);
                Holder1093.Call(SeasonalityStrengthDaily, firstStrength);
                // Starts at 1 because index 0 is the leading placeholder, already covered by
                // firstStrength.
                for (int index = 1; index < SingletonMarker047.Call(SeasonalityPrice); index++)
                {
                    float seasonality = ((PricePoint)SlotDeltaDock.Call(SeasonalityPrice, index)).AvgSeasonality;
                    stepMax = SingletonMarker067.Invoke(stepMax, seasonality);
                    // Emits at even indices and then resets the accumulator. Indices 1 and 2 form
                    // one group, 3 and 4 the next.
                    if (index % step == 0)
                    {
                        int strengthIndex = SingletonMarker047.Call(SeasonalityStrength);
                        var strength = new SeasonalityStrengthPoint(SlotDeltaDock.Call(SeasonalityPrice, index).Date, strengthIndex, stepMax, strengthBase);
                        Holder1093.Call(SeasonalityStrength, strength);
                        stepMax = float.MinValue;
                    }
                    Holder1093.Call(SeasonalityStrengthDaily, new SeasonalityStrengthPoint(SlotDeltaDock.Call(SeasonalityPrice, index).Date, SingletonMarker047.Call(SeasonalityStrengthDaily), seasonality, strengthBase));
                }
                // An odd last index means its group never reached an emit. For indices 1 through
                // 5, points come out at 2 and 4, and this adds the leftover from 5.
                int lastIndex = SingletonMarker047.Call(SeasonalityPrice) - 1;
                if (lastIndex % step != 0)
                {
                    int lastStrengthIndex = SingletonMarker047.Call(SeasonalityStrength);
                    var lastStrength = new SeasonalityStrengthPoint(SlotDeltaDock.Call(SeasonalityPrice, lastIndex).Date, lastStrengthIndex, stepMax, strengthBase);
                    Holder1093.Call(SeasonalityStrength, lastStrength);
                }
                // Confidence comes from the first item's rank and stays 0 when that rank is not a
                // number.
                int confidence = 0;
                if (ItemRankReader.Call(SingletonHolder1282.Call(data)[0]).IsNumber())
                {
                    confidence = (int)BrushFactory.Invoke(ItemRankReader.Call(SingletonHolder1282.Call(data)[0]));
                }
                // Callouts, the disclaimer and the best points are filled only when both ends
                // exist. Otherwise those collections stay as reset at the top.
                if (bestSell != null && bestBuy != null)
                {
                    bestBuy.BestBuyAvgReturn = bestBuy.AvgReturn;
                    bestSell.BestBuyAvgReturn = bestSell.AvgReturn;
                    TrySetSeasonalPriceChange(data, bestBuy, bestSell, confidence);
                    SeasonalityDisclaimer = string.Format(ResourceStrings.Lookup(116294), Holder0492.Call(data), SingletonHolder0223.Call(data));
                    SingletonHolder135.Call(SeasonalityBestPoints, bestBuy);
                    SingletonHolder135.Call(SeasonalityBestPoints, bestSell);
                    SlotCedarMantle.Call(SeasonalityCalloutsBuy, new SeasonalityCallout(bestBuy, string.Format(ResourceStrings.Lookup(116446), bestBuy.Date)));
                    SlotCedarMantle.Call(SeasonalityCalloutsSell, new SeasonalityCallout(bestSell, string.Format(ResourceStrings.Lookup(116446), bestSell.Date)));
                }
            }
            // The trailing point, built from year ReferenceYear + 1, is appended whether or not
            // any items were present. It also closes the strength series with NaN values.
            SharedHolder0232.Invoke(ref endDate, ReferenceYear + 1, 1, 5);
            Holder1093.Call(SeasonalityPrice, new PricePoint(endDate, yearCount));
            Holder1093.Call(SeasonalityStrength, new SeasonalityStrengthPoint(endDate, SingletonMarker047.Call(SeasonalityStrength), float.NaN, float.NaN));
            // A count of two is what the best buy and sell block above produces, so the today
            // marker appears only alongside those points.
            if (InstanceHolder1292.Call(SeasonalityBestPoints) == 2)
            {
                var firstDate = GridStyles.Call(SeasonalityBestPoints, 0).Date;
                int year = Holder1033.Invoke(ref firstDate);
                // The today point is placed in the best points' year so it shares their axis.
                // Math.Min clamps the day, so today on 29 February becomes the 28th in a non-leap
                // year.
                var todayPoint = new PricePoint(new DateTime(year, ModuleResolver.Invoke(ref today), Math.Min(DateDayReader.Invoke(ref today), DateTime.DaysInMonth(year, ModuleResolver.Invoke(ref today)))), yearCount, todayReturn);
                SingletonHolder135.Call(SeasonalityBestPoints, todayPoint);
                SlotCedarMantle.Call(SeasonalityCalloutsToday, new SeasonalityCallout(todayPoint, ResourceStrings.Lookup(116467)));
            }
        }
        /// <summary>
        /// Returns false and leaves the price-change texts untouched when confidence is outside 0
        /// to 100 or when neither date test holds.
        /// </summary>
        private bool TrySetSeasonalPriceChange(Shared.TODataService.SeasonalityData data, PricePoint from, PricePoint to, int confidence)
        {
            if (confidence < 0 || confidence > 100)
            {
                return false;
            }
            float change;
            // Straight difference between the two points: a 'to' value of 7 and a 'from' value of
            // 3 give 4.
            if (DateEqualityCheck.Invoke(from.Date, to.Date))
            {
                change = to.AvgReturn - from.AvgReturn;
            }
            else if (SingletonHolder1112.Invoke(from.Date, to.Date))
            {
                // Adds the final item's InstanceHolder532 reading before applying the two ends. A
                // final reading of 8, a 'from' of 5 and a 'to' of 2 give 5.
                change = InstanceHolder532.Call(SingletonHolder1282.Call(data)[SingletonHolder1282.Call(data).Length - 1]) - from.AvgReturn + to.AvgReturn;
            }
            else
            {
                return false;
            }
            SeasonalPriceChangeConfidenceText = ConfidenceTextFormatter.Format(confidence);
            // The change is divided by 100 before formatting, so 4 is passed as 0.04.
            SeasonalPriceChangeText = string.Format(ResourceStrings.Lookup(116478), (change / 100f));
            SeasonalPriceChangeDateFromText = string.Format(ResourceStrings.Lookup(116446), from.Date);
            SeasonalPriceChangeDateToText = string.Format(ResourceStrings.Lookup(116489), to.Date);
            return true;
        }
        /// <summary>
        /// Starts the struct state machine in place and returns the task that its builder holds.
        /// </summary>
        [AsyncStateMachine(typeof(CorrelationLoadStateMachine))]
        private Task<List<CorrelationEntry>> LoadCorrelationsAsync(long marketId, ModelView.Features.Correlation.CorrelationPeriod period)
        {
            var stateMachine = default(CorrelationLoadStateMachine);
            stateMachine.Builder = AsyncMethodBuilderFactory.Invoke();
            stateMachine.Owner = this;
            stateMachine.MarketId = marketId;
            stateMachine.Period = period;
            // -1 marks a machine that has not run yet. Builder.Start then runs it on the caller's
            // thread until its first pending await.
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            // The builder is read by ref because it lives inside the struct that Start has just
            // advanced.
            return InstanceHolder1083.Invoke(ref stateMachine.Builder);
        }
        /// <summary>
        /// Raises a single notification covering every name passed, each looked up through
        /// ResourceStrings.
        /// </summary>
        private void RaiseSeasonalityPropertiesChanged()
        {
            OnPropertyChangedEx(ResourceStrings.Lookup(116512), ResourceStrings.Lookup(99168), ResourceStrings.Lookup(116547), ResourceStrings.Lookup(116576), ResourceStrings.Lookup(116607), ResourceStrings.Lookup(116630), ResourceStrings.Lookup(116653), ResourceStrings.Lookup(116672), ResourceStrings.Lookup(116717), ResourceStrings.Lookup(102251), ResourceStrings.Lookup(96532), ResourceStrings.Lookup(116742), ResourceStrings.Lookup(116759), ResourceStrings.Lookup(116784), ResourceStrings.Lookup(116819), ResourceStrings.Lookup(116862), ResourceStrings.Lookup(116895), ResourceStrings.Lookup(116920), ResourceStrings.Lookup(116943), ResourceStrings.Lookup(116962), ResourceStrings.Lookup(116991), ResourceStrings.Lookup(117030), ResourceStrings.Lookup(117047), ResourceStrings.Lookup(117068), ResourceStrings.Lookup(117087), ResourceStrings.Lookup(117114), ResourceStrings.Lookup(117143), ResourceStrings.Lookup(117172), ResourceStrings.Lookup(117203), ResourceStrings.Lookup(117238), ResourceStrings.Lookup(117271), ResourceStrings.Lookup(117296));
        }
        /// <summary>
        /// Starts from two parts of market2.ComplexMarket joined by a looked-up separator, then
        /// appends category names.
        /// </summary>
        private string BuildMarketLabel()
        {
            var context = new IntermarketLoader.CategoryLabelContext();
            context.Builder = SymbolLabelFormatter.Invoke(string.Concat(ViewRules.Call(market2.ComplexMarket), ResourceStrings.Lookup(111736), MarketCodeReader.Call(market2.ComplexMarket)));
            if (Utility.Helpers.LinqHelper.IsAny<DataModel.IdName>(market2.ExtraCategories))
            {
                string categoryName = market2.Symbols.FirstOrDefault()?.CategoryName;
                // The first symbol's category is appended only when both checks are false; the
                // second check compares it with the text built so far.
                if (!Holder0462.Invoke(categoryName) &&
                !SingletonHolder593.Call(BuilderTextExtractor.Call(context.Builder), categoryName))
                {
                    InstanceHolder0252.Call(context.Builder, string.Concat(ResourceStrings.Lookup(94001), categoryName));
                }
                // AppendName runs once per extra category and writes into the same Builder through
                // the shared context.
                Utility.Helpers.LinqHelper.ForEach<DataModel.IdName>(market2.ExtraCategories, new Action<DataModel.IdName>(context.AppendName));
            }
            return BuilderTextExtractor.Call(context.Builder);
        }
        /// <summary>
        /// Maps contractType to a looked-up label; any value not listed falls to the default label.
        /// </summary>
        private string GetContractTypeName()
        {
            switch (contractType)
            {
                case ContractType.Futures:
                    return ResourceStrings.Lookup(117514);
                case ContractType.Cash:
                    return ResourceStrings.Lookup(117527);
                case ContractType.Stocks:
                // Stocks, indices and crypto share one label.
                case ContractType.Indices:
                case ContractType.Crypto:
                    return ResourceStrings.Lookup(96532);
                default:
                    return ResourceStrings.Lookup(117538);
            }
        }
    }
}
