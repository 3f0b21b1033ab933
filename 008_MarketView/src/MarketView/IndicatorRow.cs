/*
 * Builds one grid row of computed indicator values for a symbol and tracks its load state. The
 * long constructor walks the view's indicators alongside rowResults, one float array per indicator
 * in the same order, and fills the inherited Values map keyed by each item's AbbreviationHash.
 * Most indicators copy one slot per item, while the TMi, TLi, NTL, NTM, NTnm and NTn kinds decode
 * a block of value/tag pairs followed by tooltip data. ApplyResult later receives bar data or a
 * failure, storing the bars and invoking the calculator on success. Errors surface through
 * IDataErrorInfo: Error comes from ValidateRowDate and the indexer from the last exception
 * message.
 */
using ModelView.Models;
using Shared;
using Slps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Utility;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class IndicatorRow : CalculatedRow, IDataErrorInfo
    {
        /// <summary>
        /// Set once by the constructor; ApplyResult hands this row to its Calculate method after
        /// bars arrive without an exception.
        /// </summary>
        public ICalculator Calculator { get; }

        public string Error { get; private set; }

        /// <summary>
        /// Holds the base exception message from the last failed ApplyResult; the indexer ignores
        /// columnName and returns it, so every cell of a failed row reports the same text. Null
        /// until a failure occurs.
        /// </summary>
        private string _Item;
        public string this[string columnName] => _Item;

        /// <summary>
        /// Set only by the long constructor from a DLY indicator's first slot; stays null when that
        /// slot truncates to 0 or no DLY indicator is present.
        /// </summary>
        public DateTime? RowDateTime { get; private set; }

        /// <summary>
        /// Clears Error when no row date was recorded; whenever RowDateTime has a value, Error
        /// receives a message naming that date in general date/time format.
        /// </summary>
        internal void ValidateRowDate()
        {
            if (RowDateTime == null)
            {
                Error = null;
                return;
            }
            Error = string.Format("This indicator returned a data/time value of {0:G}, which is outside of the range of supported values", RowDateTime.Value);
        }

        public IList<IBar> RowBars { get; private set; }

        public bool IsFaulted { get; private set; }

        internal Guid RowId { get; private set; }

        /// <summary>
        /// On success stores the bars and runs the calculator against this row. On failure records
        /// the message for the indexer, logs it, and keeps the bars only for missing-data failures,
        /// without calculating.
        /// </summary>
        internal void ApplyResult(List<IBar> v, Exception exception)
        {
            if (exception == null)
            {
                RowBars = v;

                Calculator.Calculate(this);
                return;
            }
            // A BarDataMissingException is treated as a soft failure (IsFaulted false); any other
            // exception type marks the row faulted.
            IsFaulted = !(exception is BarDataMissingException);
            _Item = exception.GetBaseException().Message;
            ErrorLogger.Log(exception, "IsFaulted: {0}", IsFaulted);
            if (!IsFaulted)
            {
                // Missing-data case: the partial bars are kept for display, but Calculate is not
                // called, so computed values remain as before.
                RowBars = v;
            }
        }

        /// <summary>
        /// Each row gets a fresh Guid, so two rows built for the same symbol and calculator are
        /// still distinguishable.
        /// </summary>
        internal IndicatorRow(ICalculator c, ViewSymbol vs)
        : base(vs)
        {
            Calculator = c;
            RowId = Guid.NewGuid();
        }

        /// <summary>
        /// rowResults is indexed by the position of each indicator in vieHolder, so it must hold at
        /// least as many arrays as vieHolder yields, in the same order.
        /// </summary>
        internal IndicatorRow(ICalculator c, ViewSymbol vs,
            IEnumerable<ViewIndicator> vieHolder, float[][] rowResults, DateTime dateRequested) : this(c, vs)
        {
            var i = 0;
            // Evaluated once per row; when true, the LST, ADJRBT and FDECAY slot remaps below are
            // skipped and each item keeps its own SeriesIndex.
            var appIsVantgePlus3 = ApplicationContext.Instance.IsZalveFenPlus &&
                                  !ApplicationContext.Instance.TwoStateNeuralIndex;
            foreach (var vie in vieHolder)
            {
                if (vie.Indicator.Name != null)
                {
                    // Writes into the shared ViewIndicator, so the copy label is generated only
                    // the first time and reused by later rows.
                    if (vie.Indicator.ExtendedName == null)
                    {
                        vie.Indicator.ExtendedName =
                            ViewIndicator.GetIndicatorCopyLabel(vie.IndicatorId, vie.Indicator.Name);
                    }
                }

                var series = rowResults[i];

                if (vie.BaseAbbreviation == "DLY")
                {
                    // The float is truncated to int before conversion; with several DLY indicators
                    // the last one processed decides RowDateTime.
                    RowDateTime = (int)series[0] != 0 ? ((int)series[0]).YearAndDayToDateTime() : (DateTime?)null;
                }

                // Only items flagged IsIntelliscan receive values; every other item of the
                // indicator is left out of Values.
                var pvi = vie.IndicatorItems.Where(it => it.IsIntelliscan).ToList();

                // These six kinds pack a variable number of tagged values into one array and are
                // decoded by dedicated handlers; every other kind reads one slot per item.
                if (vie.BaseAbbreviation == "TMi")
                {
                    HandleTMi(pvi, series, dateRequested);

                }
                else if (vie.BaseAbbreviation == "TLi")
                {
                    HandleTLi(pvi, series, dateRequested);
                }
                else if (vie.BaseAbbreviation == "NTL")
                {
                    HandleNTL(pvi, series, dateRequested);
                }
                else if (vie.BaseAbbreviation == "NTM")
                {
                    HandleNTMi(pvi, series, dateRequested);
                }
                else if (vie.BaseAbbreviation == "NTnm")
                {
                    HandleNTMm(pvi, series, dateRequested);
                }
                else if (vie.BaseAbbreviation == "NTn")
                {
                    HandleNTm(pvi, series, dateRequested);
                }
                else
                {
                    foreach (var indicatorItem in pvi)
                    {
                        // Starts from the item's configured slot; the remaps below and the gauge
                        // adjustment may replace it.
                        var seriesIndex = indicatorItem.SeriesIndex;
                        if (appIsVantgePlus3==false)
                        {
                            // For LST, ADJLBT reads slot 2 and ADJTA reads slot 3 regardless of
                            // their configured indexes.
                            if (vie.BaseAbbreviation == "LST")
                            {
                                if (indicatorItem.BaseAbbreviation == "ADJLBT")
                                {
                                    seriesIndex = 2;
                                }

                                if (indicatorItem.BaseAbbreviation == "ADJTA")
                                {
                                    seriesIndex = 3;
                                }
                            }

                            // For ADJRBT, the ADJRBT item reads slot 3 and ADJTA reads slot 4.
                            if (vie.BaseAbbreviation == "ADJRBT")
                            {
                                if (indicatorItem.BaseAbbreviation == "ADJRBT")
                                {
                                    seriesIndex = 3;
                                }
                                if (indicatorItem.BaseAbbreviation == "ADJTA")
                                {
                                    seriesIndex = 4;
                                }
                            }

                            if (vie.BaseAbbreviation == "FDECAY")
                            {
                                if (indicatorItem.BaseAbbreviation == "FDECAY")
                                {
                                    // The FDECAY remap to slot 14 applies only when the array has
                                    // at least 15 slots; shorter arrays keep the configured index.
                                    if (series.Length > 14)
                                    {
                                        seriesIndex = 14;
                                    }
                                }                                
                            }
                        }

                        // May rewrite seriesIndex through ref and returns a second index, which is
                        // used only for the gauge's FinalValue.
                        var newSeriesIndex =
                            ModelView.ViewModels.GridViewModel.ModifySeriesIndexForGauges(vie, ref seriesIndex);
                        var itemIndex = indicatorItem;
                        // ElementAtOrDefault yields 0 for an index beyond the array, so a short
                        // result shows 0 instead of throwing.
                        var value = series.ElementAtOrDefault(seriesIndex);
                        var values = new ComputedValueHolder(dateRequested, indicatorItem.ConvertValue(value));
                        if (vie.HasGauge())
                        {
                            values["ShowArrows"] = vie.ShowArrows;
                            values["ViewIndicator"] = vie;
                            if (vie.HasGauge())
                            {
                                values["FinalValue"] = series.ElementAtOrDefault(newSeriesIndex);
                            }
                            if (series != null && series.Length >= 6)
                            {
                                // Records which of the first six slots are not NaN; for example
                                // [1, NaN, 2, NaN, NaN, NaN, ...] gives Chi2Failure "0,2". Nothing
                                // is stored when all six are NaN.
                                var entries = new List<int>();
                                for (var index = 0; index < 6; index++)
                                {
                                    if (!float.IsNaN(series[index]))
                                    {
                                        entries.Add(index);
                                    }
                                }

                                if (entries.IsAny())
                                {
                                    values["Chi2Failure"] = string.Join(",", entries);
                                }
                            }
                        }
                        // Items sharing an AbbreviationHash overwrite one another; the last one
                        // processed wins.
                        Values[itemIndex.AbbreviationHash] = values;
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// Layout: (value, day-year tag) pairs up to the first NaN, one more slot, then for each
        /// matched pair a count followed by that many label/value pairs used for the tooltip.
        /// </summary>
        private void HandleNTm(List<ViewIndicatorItem> pvi, float[] series, DateTime dateRequested)
        {
            // Two floats per pair, so a NaN at position 6 or 7 gives 3 pairs in slots 0 to 5.
            var numberOfSeries = series.IndexOf(float.NaN)/2;

            // Skips the pair block plus two slots; with 3 pairs the tooltip data starts at slot 8.
            int index = numberOfSeries * 2 + 2;

            for (var seriesIndex = 0; seriesIndex < numberOfSeries; seriesIndex++)
            {
                var value = series.ElementAtOrDefault(seriesIndex * 2);
                var valueTag = series.ElementAtOrDefault(seriesIndex * 2 + 1);
                // A zero tag marks an unused pair, which is skipped without consuming any tooltip
                // data.
                if (valueTag != 0)
                {
                    var tag = (int)valueTag;
                    var targetDate = tag.DayAndYearToDateTime();
                    // Picks the first intelliscan item whose Tag is a DateTime equal to the
                    // decoded date; items with other Tag types never match.
                    var chosenSource = pvi.FirstOrDefault(x =>
                    {
                        var indicatorTag = x.Tag as DateTime?;
                        if (indicatorTag.HasValue == false)
                        {
                            return false;
                        }

                        return indicatorTag.Value == targetDate;
                    });
                    if (chosenSource != null)
                    {
                        // Tooltip blocks are consumed in order, and only for matched pairs, so an
                        // unmatched pair does not shift the read position.
                        var valueCount = (int)series.ElementAtOrDefault(index++);
                        var values = series.Skip(index).Take(valueCount * 2);
                        index += valueCount * 2;
                        // Even positions are labels and the following odd positions their values;
                        // a block [1, 5, 2, 7] becomes "1: 5" and "2: 7" on separate lines.
                        var toolTip = values.Where((x,xx) => xx % 2 == 0).Select((x, xx) => $"{x}: {values.ElementAtOrDefault(xx * 2 + 1)}").Join(Environment.NewLine);
                        var computedValueHolder = new ComputedValueHolder(dateRequested, chosenSource.ConvertValue(value), toolTip);
                        Values[chosenSource.AbbreviationHash] = computedValueHolder;
                    }
                }
            }
        }

        /// <summary>
        /// Same pair block as the other handlers, followed by five header values and then two extra
        /// floats per pair position for the tooltip; also fills the MLOE and MLOEM items.
        /// </summary>
        private void HandleNTMm(List<ViewIndicatorItem> pvi, float[] series, DateTime dateRequested)
        {
            var numberOfSeries = series.IndexOf(float.NaN) / 2;
            if (numberOfSeries == -1)
            {
                numberOfSeries = series.Length / 2; 
            }

            int index = numberOfSeries * 2 + 2;

            // Header order is fixed: an unlabelled header value, NL, the MNLT date, NT and the MNT
            // date, each converted from a year-and-day number; index ends five slots further on.
            var headerValue = series.ElementAtOrDefault(index++);
            var nl = series.ElementAtOrDefault(index++);
            var mNLT = series.ElementAtOrDefault(index++).YearAndDayToDateTime();
            var nt = series.ElementAtOrDefault(index++);
            var mNT = series.ElementAtOrDefault(index++).YearAndDayToDateTime();

            ComputedValueHolder mloeHolder = null;
            ComputedValueHolder mloemHolder = null;

            for (var seriesIndex = 0; seriesIndex < numberOfSeries; seriesIndex++)
            {
                var value = series.ElementAtOrDefault(seriesIndex * 2);
                var valueTag = series.ElementAtOrDefault(seriesIndex * 2 + 1);
                if (valueTag != 0)
                {
                    var tag = (int)valueTag;
                    var targetDate = tag.DayAndYearToDateTime();
                    var chosenSource = pvi.FirstOrDefault(x =>
                    {
                        var indicatorTag = x.Tag as DateTime?;
                        if (indicatorTag.HasValue == false)
                        {
                            return false;
                        }

                        return indicatorTag.Value == targetDate;
                    });

                    if (chosenSource != null)
                    {
                        //MNL
                        var maxNewLunarCount = series.Skip(index + seriesIndex * 2).FirstOrDefault();
                        // Extras are located by pair position rather than by match count, so pair
                        // 2 always reads slots index+4 and index+5 even if earlier pairs were
                        // skipped.
                        var secondValue = series.Skip(index + seriesIndex * 2 + 1).FirstOrDefault();

                        // MNLC, NL and NT are multiplied by 100 for display; the trailing two
                        // fields are the header value and the pair's second extra.
                        var tooltip = string.Format("MNLC: {0} NL: {1} MNLT: {2} NT: {3} MNT: {4} {5} {6}",
                            maxNewLunarCount * 100,
                            nl*100, mNLT, nt*100, mNT, headerValue, secondValue);

                        var holder = new ComputedValueHolder(dateRequested, chosenSource.ConvertValue(value), tooltip);

                        Values[chosenSource.AbbreviationHash] = holder;

                        // MLOE takes the holder of the first matched pair.
                        if (mloeHolder == null)
                        {
                            mloeHolder = holder;
                        }

                        // MLOEM takes the holder of the last matched pair whose date passes the
                        // validity check.
                        if (IsValidDatePostLunarNew(targetDate))
                        {
                            mloemHolder = holder;
                        }
                    }
                }

                //Add MLOE
                var mloeItem = pvi.FirstOrDefault(it => it.BaseAbbreviation == "MLOE");
                // This assignment runs on every pass, so the stored entry reflects the latest
                // state and is null until a pair has matched; with no pairs it never runs.
                if (mloeItem != null)
                {
                    Values[mloeItem.AbbreviationHash] = mloeHolder;
                }

                //Add MLOEM
                var mloemItem = pvi.FirstOrDefault(it => it.BaseAbbreviation == "MLOEM");
                if (mloemItem != null)
                {
                    Values[mloemItem.AbbreviationHash] = mloemHolder;
                }
            }
        }

        /// <summary>
        /// Reads the pair block, then for each matched pair a two-float tooltip "first: second" at
        /// slots index+2i and index+2i+1, where i is the pair's position.
        /// </summary>
        private void HandleNTL(List<ViewIndicatorItem> pvi, float[] series, DateTime dateRequested)
        {
            var nanIndex = series.IndexOf(float.NaN);
            var numberOfSeries = nanIndex / 2;
            // Without a NaN marker the whole array is treated as pairs, so a 9-slot array gives 4
            // pairs and the extras fall past the end, reading as 0.
            if (nanIndex == -1)
            {
                numberOfSeries = series.Length / 2;
            }

            int index = numberOfSeries * 2 + 2;

            for (var seriesIndex = 0; seriesIndex < numberOfSeries; seriesIndex++)
            {
                var value = series.ElementAtOrDefault(seriesIndex * 2);
                var valueTag = series.ElementAtOrDefault(seriesIndex * 2 + 1);
                if (valueTag != 0)
                {
                    var tag = (int)valueTag;
                    var targetDate = tag.DayAndYearToDateTime();
                    var chosenSource = pvi.FirstOrDefault(x =>
                    {
                        var indicatorTag = x.Tag as DateTime?;
                        if (indicatorTag.HasValue == false)
                        {
                            return false;
                        }

                        return indicatorTag.Value == targetDate;
                    });
                    if (chosenSource != null)
                    {
                        // Skip past the end makes FirstOrDefault return 0, so missing extras show
                        // as "0: 0".
                        var firstValue = series.Skip(index + seriesIndex * 2).FirstOrDefault();
                        var secondValue = series.Skip(index + seriesIndex * 2 + 1).FirstOrDefault();
                        var toolTip = string.Format("{0}: {1}", firstValue, secondValue);
                        var computedValueHolder = new ComputedValueHolder(dateRequested, chosenSource.ConvertValue(value), toolTip);
                        Values[chosenSource.AbbreviationHash] = computedValueHolder;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the same layout as HandleNTL: pairs up to the first NaN, then two tooltip floats
        /// per pair position.
        /// </summary>
        private void HandleNTMi(List<ViewIndicatorItem> pvi, float[] series, DateTime dateRequested)
        {
            var nanIndex = series.IndexOf(float.NaN);
            var numberOfSeries = nanIndex / 2;
            if (nanIndex == -1)
            {
                numberOfSeries = series.Length / 2;
            }

            int index = numberOfSeries * 2 + 2 ;

            for (var seriesIndex = 0; seriesIndex < numberOfSeries; seriesIndex++)
            {
                var value = series.ElementAtOrDefault(seriesIndex * 2);
                var valueTag = series.ElementAtOrDefault(seriesIndex * 2 + 1);
                if (valueTag != 0)
                {
                    var tag = (int)valueTag;
                    var targetDate = tag.DayAndYearToDateTime();
                    var chosenSource = pvi.FirstOrDefault(x =>
                    {
                        var indicatorTag = x.Tag as DateTime?;
                        if (indicatorTag.HasValue == false)
                        {
                            return false;
                        }

                        return indicatorTag.Value == targetDate;
                    });

                    if (chosenSource != null)
                    {
                        var firstValue = series.Skip(index + seriesIndex * 2).FirstOrDefault();
                        var secondValue = series.Skip(index + seriesIndex * 2 + 1).FirstOrDefault();

                        var tooltip = string.Format("{0}: {1}", firstValue, secondValue);

                        var computedValueHolder = new ComputedValueHolder(dateRequested, chosenSource.ConvertValue(value), tooltip);

                        Values[chosenSource.AbbreviationHash] = computedValueHolder;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the IsValid date extension; used only to choose the MLOEM holder.
        /// </summary>
        private bool IsValidDatePostLunarNew(DateTime dateTime)
        {
            return dateTime.IsValid();
        }

        /// <summary>
        /// Pair block followed by four header values (NL, MNLT date, NT, MNT date) and then one
        /// extra float per pair position for the MNLC field.
        /// </summary>
        private void HandleTLi(List<ViewIndicatorItem> pvi, float[] series, DateTime dateRequested)
        {
            var numberOfSeries = series.IndexOf(float.NaN) / 2;
            if (numberOfSeries == -1)
            {
                numberOfSeries = series.Length / 2;
            }

            int index = numberOfSeries * 2 + 2;

            // Header values are read in this fixed order; index then points at the per-pair
            // extras.
            var nl = series.ElementAtOrDefault(index++);
            var mNLT = series.ElementAtOrDefault(index++).YearAndDayToDateTime();
            var nt = series.ElementAtOrDefault(index++);
            var mNT = series.ElementAtOrDefault(index++).YearAndDayToDateTime();

            for (var seriesIndex = 0; seriesIndex < numberOfSeries; seriesIndex ++)
            {
                var value = series.ElementAtOrDefault(seriesIndex * 2);
                var valueTag = series.ElementAtOrDefault(seriesIndex * 2 + 1);
                if (valueTag != 0)
                {
                    var tag = (int)valueTag;
                    var targetDate = tag.DayAndYearToDateTime();
                    var chosenSource = pvi.FirstOrDefault(x =>
                    {
                        var indicatorTag = x.Tag as DateTime?;
                        if (indicatorTag.HasValue == false)
                        {
                            return false;
                        }

                        return indicatorTag.Value == targetDate;
                    });
                    if (chosenSource != null)
                    {
                        //MNL
                        var maxNewLunarCount = series.Skip(index + seriesIndex).FirstOrDefault();

                        // Extras here use a stride of one, so pair i reads slot index+i; MNLC, NL
                        // and NT are shown multiplied by 100.
                        var tooltip = string.Format("MNLC: {0} NL: {1} MNLT: {2} NT: {3} MNT: {4}", maxNewLunarCount * 100, 
                            nl*100, mNLT, nt*100, mNT);

                        var computedValueHolder = new ComputedValueHolder(dateRequested, chosenSource.ConvertValue(value), tooltip);

                        Values[chosenSource.AbbreviationHash] = computedValueHolder;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the same layout as HandleNTm: pairs up to the first NaN, then a counted block of
        /// label/value pairs for each matched pair, read in sequence.
        /// </summary>
        private void HandleTMi(List<ViewIndicatorItem> pvi, float[] series, DateTime dateRequested)
        {
            var numberOfSeries = series.IndexOf(float.NaN)/2;

            int index = numberOfSeries * 2 + 2;

            for (var seriesIndex = 0; seriesIndex < numberOfSeries; seriesIndex++)
            {
                var value = series.ElementAtOrDefault(seriesIndex * 2);
                var valueTag = series.ElementAtOrDefault(seriesIndex * 2 + 1);
                if (valueTag != 0)
                {
                    var tag = (int) valueTag;
                    var targetDate = tag.DayAndYearToDateTime();
                    var chosenSource = pvi.FirstOrDefault(x => {
                        var indicatorTag = x.Tag as DateTime?;
                        if (indicatorTag.HasValue == false)
                        {
                            return false;
                        }

                        return indicatorTag.Value == targetDate;
                    });
                    if (chosenSource != null)
                    {
                        // The count is read and index advances past it and its 2×count floats, so
                        // the next matched pair reads the following block.
                        var valueCount = (int)series.ElementAtOrDefault(index++);
                        var values = series.Skip(index).Take(valueCount * 2);
                        index += valueCount * 2;
                        var toolTip = values.Where((x,xx) => xx%2==0).Select((x, xx) => $"{x}: {values.ElementAtOrDefault(xx * 2 + 1)}").Join(Environment.NewLine);
                        var computedValueHolder = new ComputedValueHolder(dateRequested, chosenSource.ConvertValue(value),toolTip);
                        Values[chosenSource.AbbreviationHash] = computedValueHolder;
                    }
                    
                }
            }
        }
    }
}
