/*
 * Narrows, sorts and trims a set of indicator rows according to a form filter. ApplyFilter is the
 * only public entry point and runs three stages in a fixed order: group-based filtering,
 * multi-column sorting, then a first-N or last-N cut, each stage taking the previous stage's list.
 * Filtering evaluates each filter item group against every row through GetFilteredIndices_,
 * combining items by AND or OR inside a group and groups the opposite way, then keeps rows whose
 * Symbol.Id survives. Sorting builds one comparer per order entry with GetComparer and chains them
 * with ThenBy.
 */
using ModelView.Models;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace MarketView
{
    /// <summary>
    /// Stateless; every method works only on its arguments.
    /// </summary>
    static class ResultFilter
    {
        /// <summary>
        /// Always returns a new list, even when the filter is null or empty, so the caller's
        /// sequence is never reordered or trimmed in place. Limiting runs last: with 50 rows, 12
        /// passing the groups and FirstNRows set to 5, the result is the first 5 of those 12 in
        /// sorted order.
        /// </summary>
        public static List<IndicatorRow> ApplyFilter(IEnumerable<IndicatorRow> rows, FormFilter filter)
        {
            var filteredRows = rows.ToList<IndicatorRow>();

            if (filter is null || filter.IsEmpty)
                return filteredRows;

            // With no groups, every row passes on to sorting.
            if (filter.FilterGroups != null)
                filteredRows = ApplyFilterItemGroups(rows: filteredRows, filter: filter);

            if (filter.OrderResults.IsAny<ResultOrder>())
                filteredRows = ApplyResultOrders(rows: filteredRows, filter: filter);

            filteredRows = ApplyResultLimitation(rows: filteredRows, filter: filter);

            return filteredRows;
        }


        // private
        private static List<IndicatorRow> ApplyResultLimitation(List<IndicatorRow> rows, FormFilter filter)
        {
            // Any other LimitResults value leaves the rows untouched. Take and TakeLast return
            // every row when LimitResultValue exceeds the count, and none when it is zero or
            // negative.
            switch (filter.LimitResults)
            {
                case ResultLimitation.FirstNRows:
                    rows = rows.Take(filter.LimitResultValue).ToList<IndicatorRow>();
                    break;
                case ResultLimitation.LastNRows:
                    rows = rows.TakeLast(filter.LimitResultValue).ToList<IndicatorRow>();
                    break;
            }

            return rows;
        }


        // private
        private static List<IndicatorRow> ApplyResultOrders(List<IndicatorRow> rows, FormFilter filter)
        {
            var firstResultOrder = filter.OrderResults.First();

            // The key is the whole row, so all comparison happens in the comparer, which reads the
            // named column. OrderBy and ThenBy are stable, so rows equal on every order column
            // keep their filtered order.
            var orderedRows = rows.OrderBy(
                keySelector: row => row,
                comparer: GetComparer(rowIndex: firstResultOrder.IndicatorItemAbbreviation, firstResultOrder.IsDescending)
                );

            // Each further order entry only breaks ties left by the earlier ones.
            foreach (var resultOrder in filter.OrderResults.Skip(1)) 
                orderedRows = orderedRows.ThenBy(
                    keySelector: row => row,
                    comparer: GetComparer(rowIndex: resultOrder.IndicatorItemAbbreviation, resultOrder.IsDescending)
                    );

            rows = orderedRows.ToList<IndicatorRow>();

            return rows;
        }


        // private
        private static List<IndicatorRow> ApplyFilterItemGroups(List<IndicatorRow> rows, FormFilter filter)
        {
            try
            {
                // fill HashSet
                var resultRows = new HashSet<long>();

                // Wraps each row once so GetFilteredIndices_ can walk the same list for every
                // group.
                var _Symbols_Strings_Singles_Arrays = rows.Select(row => new FilterRow
                {
                    row = row,
                    numericValue = null,
                    textValue = null,
                }).ToList();

                var filterItems = filter.FilterGroups.SelectMany(filterItemGroup => filterItemGroup).ToList();


                // Row identity is the Symbol.Id, so rows sharing an id are kept or dropped
                // together. Here a row survives only if each group has at least one matching item:
                // every id starts in the set, and each group, evaluated with OR and inverted,
                // returns the ids matching none of its items, which are removed.
                if (filter.CombineGroupOperator == CombineGroupOperator.GroupsByAndConditionsByOr)
                {
                    resultRows = new HashSet<long>(rows.Select<IndicatorRow, long>(row => row.Symbol.Id));

                    foreach (var filterItemGroup in filter.FilterGroups)
                        foreach (var rowIndex in GetFilteredIndices_(rows, _Symbols_Strings_Singles_Arrays, filterItemGroup, isAccumulating: false, inverted: true))
                            resultRows.Remove(rowIndex);
                }
                else if (filter.CombineGroupOperator == CombineGroupOperator.GroupsByOrConditionsByAnd)
                {
                    // Here a row is kept if any group matches it on all of its items: each group,
                    // evaluated with AND, returns the ids it fully matches, which are added to the
                    // empty set. If CombineGroupOperator is neither value, the set stays empty and
                    // no rows are returned.
                    resultRows = new();

                    foreach (var filterItemGroup in filter.FilterGroups)
                        foreach (var rowIndex in GetFilteredIndices_(rows, _Symbols_Strings_Singles_Arrays, filterItemGroup, isAccumulating: true, inverted: false))
                            resultRows.Add(rowIndex);
                }

                // return remaining rows
                return rows.Where(row => resultRows.Contains(row.Symbol.Id)).ToList();
            }
            catch (Exception ex)
            {
                // Any exception during filtering is logged and the rows come back unfiltered, so
                // sorting and limiting still run.
                Utility.Logging.Log.Error(ex);
                return rows;
            }
        }


        // private
        private static List<long> GetFilteredIndices_(
            List<IndicatorRow> rows,
            List<FilterRow> _Symbols_Strings_Singles_Array,
            FormFilterItemGroup filterItemGroup,
            bool isAccumulating,
            bool inverted
            )
        {
            List<long> filteredIndices = new();

            foreach (var _Symbols_Strings_Singles_Arrays in _Symbols_Strings_Singles_Array)
            {
                // The starting value is the neutral element of the combination: true for AND,
                // false for OR. So an empty group matches every row under AND and no row under OR;
                // with inverted set, an empty OR group puts every id on the removal list.
                bool thisRowIsACatch = isAccumulating;

                foreach (var filterItem in filterItemGroup)
                {
                    Single? rowValue = null;
                    string rowText = null;

                    // Reads the row's cell in the item's column; rowValue is set only for numeric
                    // cells and rowText only for text cells.
                    GetRowValues(
                        rows,
                        _Symbols_Strings_Singles_Arrays.row,
                        filterItem.IndicatorItemAbbreviation,
                        out rowValue,
                        out rowText
                        );


                    bool filterItemIsRelevant = false;
                    string[]? filterStrings = null;
                    float[] filterRange = null;

                    Single? filterValue = null;
                    string? filterText = null;

                    switch (filterItem.ValueType)
                    {
                        // Here Value names a second column, and its numeric value from the same
                        // row is the comparison value.
                        case FormFilterValueType.DoubleStrings:

                            GetRowValues(
                                rows,
                                _Symbols_Strings_Singles_Arrays.row,
                                filterItem.Value,
                                out filterValue,
                                out filterText
                                );

                            filterItemIsRelevant = true;

                            break;

                        case FormFilterValueType.NumberList:

                            // The whole Value must parse as one number. Otherwise the item is
                            // treated as not relevant.
                            filterValue = GetSingleFromString(value: filterItem.Value);
                            filterItemIsRelevant = filterValue.HasValue;
                            break;

                        case FormFilterValueType.StringList:

                            // Parts are not trimmed, so for the text comparison "a, b" yields "a"
                            // and " b".
                            var filterListItems = filterItem.Value?.Split(',');
                            filterItemIsRelevant = filterListItems.IsAny<string>();

                            // possibility to limit number items depending on the selected FilterItemOperator
                            // because they are not needed for comparison
                            if (filterItemIsRelevant && filterItem.Operator.In(
                                FormFilterOperator.SingleValueInRange,
                                FormFilterOperator.NumberIsNotInRange
                                )
                            )
                            {
                                // Only the range operators need numbers. Each part is parsed under
                                // the current culture, and the item counts only with exactly two
                                // parts that both parse, such as "10,20" or "10, 20"; "10,20,30"
                                // or "10,x" make it irrelevant.
                                var filterListNumbers = filterListItems.Select(item => GetSingleFromString(value: item)).ToList();
                                filterItemIsRelevant = filterListItems.Length == 2 && filterListNumbers.All(item => item.HasValue);
                                if (filterItemIsRelevant)
                                    filterRange = filterListNumbers.Select(single => (float)single).ToArray();
                            }
                            else
                                filterStrings = filterListItems;
                            break;
                    }


                    // An item that cannot be evaluated counts as a non-match. Under AND it fails
                    // the row for the whole group, since later items only AND into false; under OR
                    // the earlier items were already false, so it changes nothing.
                    if (!filterItemIsRelevant)
                    {
                        thisRowIsACatch = false;
                        continue; // next filterItem
                    }


                    // Starts false, so an operator whose inputs are missing, such as a StringList
                    // item with NumberIsLessOrEqual or a row without a numeric cell, is a
                    // non-match.
                    var filterItemIsAMatch = false;

                    // one "equal" "greater than", "less than" etc. criterion
                    switch (filterItem.Operator)
                    {
                        // Uses the list when the value came from StringList, otherwise compares
                        // the numeric filter value, from NumberList or the second column, with the
                        // row value.
                        case FormFilterOperator.StringInListIsEqual:           // 0
                            if (filterStrings != null)
                                filterItemIsAMatch = filterStrings.Contains(rowText);
                            else if (filterValue.HasValue && rowValue.HasValue)
                                filterItemIsAMatch = filterValue == rowValue;
                            break;
                        // With a list, a row whose cell is not text has a null rowText, which is
                        // never in the list, so it matches.
                        case FormFilterOperator.StringInListIsNotEqual:        // 1
                            if (filterStrings != null)
                                filterItemIsAMatch = !filterStrings.Contains(rowText);
                            else if (filterValue.HasValue && rowValue.HasValue)
                                filterItemIsAMatch = filterValue != rowValue;
                            break;
                        // Matches when the filter value is at most the row value; with filter 5, a
                        // row of 7 matches and 3 does not.
                        case FormFilterOperator.NumberIsLessOrEqual:           // 2
                            if (filterValue.HasValue && rowValue.HasValue)
                                filterItemIsAMatch = filterValue <= rowValue;
                            break;
                        // The mirror case: matches when the row value is at most the filter value.
                        case FormFilterOperator.NumberIsGreaterOrEqual:        // 3
                            if (filterValue.HasValue && rowValue.HasValue)
                                filterItemIsAMatch = filterValue >= rowValue;
                            break;
                        // Bounds are used in the order given, lower first; with "10,20" a row of
                        // 15 matches and 25 does not.
                        case FormFilterOperator.SingleValueInRange:            // 4
                            if (filterRange != null && rowValue.HasValue)
                                filterItemIsAMatch = filterRange[0] <= rowValue && rowValue <= filterRange[1];
                            break;
                        case FormFilterOperator.NumberIsNotInRange:            // 5
                            if (filterRange != null && rowValue.HasValue)
                            {
                                // Sorting the bounds first lets "20,10" act like "10,20": a row of
                                // 5 or 25 matches, 15 does not.
                                filterRange = filterRange.OrderBy(item => item).ToArray();
                                filterItemIsAMatch = rowValue < filterRange[0] || rowValue > filterRange[1];
                            }
                            break;
                    }

                    // Folds the item result into the row result; the breaks below stop checking
                    // items for this row once the outcome is settled.
                    if (isAccumulating)
                        thisRowIsACatch &= filterItemIsAMatch;
                    else
                        thisRowIsACatch |= filterItemIsAMatch;

                    // shortcut out
                    if (isAccumulating && !thisRowIsACatch)
                        break; // next filterItemGroup

                    // shortcut out
                    if (!isAccumulating & thisRowIsACatch)
                        break; // hit!
                }

                // Parsed as (!thisRowIsACatch) == inverted, so the id is collected when the row
                // matched and inverted is false, or when it did not match and inverted is true.
                if (!thisRowIsACatch == inverted)
                    filteredIndices.Add(_Symbols_Strings_Singles_Arrays.row.Symbol.Id);
            }

            return filteredIndices;
        }

        /// <summary>
        /// Returns null rather than throwing when the text is null or not a number in the current
        /// culture.
        /// </summary>
        private static Single? GetSingleFromString(string value) => Single.TryParse(value, out var number) ? number : null;


        private static void GetRowValues(List<IndicatorRow> rows, IndicatorRow row, string filterItemValueColumn, out Single? value, out string? text)
        {
            value = null;
            text = null;
            // The column name indexes the row's values directly; both outputs stay null when the
            // cell is neither number nor text.
            var computedValueHolder = row.Values[filterItemValueColumn];
            if (computedValueHolder.IsNumber)
                value = computedValueHolder.NumericValue;
            if (computedValueHolder.IsText)
                text = (string)computedValueHolder.Value;
        }


        //private
        private static Comparer<IndicatorRow> GetComparer(string rowIndex, bool descending)
        {
            // If either cell is text, both are compared as strings, culture-sensitively, with a
            // null value as the empty string; a number then compares by its text, so 5 against
            // "abc" compares "5" with "abc".
            return Comparer<IndicatorRow>.Create((rowX, rowY) =>
            {
                var computedValueHolderX = rowX.Values[rowIndex];
                var computedValueHolderY = rowY.Values[rowIndex];

                // Comparing strings
                if (computedValueHolderX.IsText || computedValueHolderY.IsText)
                {
                    string valueX = computedValueHolderX?.Value?.ToString() ?? "";
                    string valueY = computedValueHolderY?.Value?.ToString() ?? "";
                    return string.Compare(valueX, valueY) * (descending ? -1 : 1);
                }

                // else comparing numbers
                var valueX_ = computedValueHolderX?.Value as Single?;
                // A boxed float is used as is, a boxed int is widened, and anything else,
                // including null, becomes NaN to mark a missing number.
                var valueX__ = valueX_ != null ? (float) valueX_ : ((computedValueHolderX?.Value as int?) != null ? (float)(int) computedValueHolderX.Value : Single.NaN);

                var valueY_ = computedValueHolderY?.Value as Single?;
                var valueY__ = valueY_ != null ? (float) valueY_ : ((computedValueHolderY?.Value as int?) != null ? (float)(int) computedValueHolderY.Value : Single.NaN);

                // Missing numbers sort first ascending and last descending: ascending [3, missing,
                // 1] gives [missing, 1, 3], descending gives [3, 1, missing].
                if (float.IsNaN(valueX__) && float.IsNaN(valueY__))
                    return 0;

                if (float.IsNaN(valueX__))
                    return descending ? 1 : -1;

                if (float.IsNaN(valueY__))
                    return descending ? -1 : 1;

                // The sign of the difference gives -1, 0 or 1, and the descending flag flips it.
                return Math.Sign(valueX__ - valueY__) * (descending ? -1 : 1);
            });
        }


        /// <summary>
        /// Per-row entry for the group pass, holding the row whose cells are looked up.
        /// </summary>
        private sealed class FilterRow
        {
            public IndicatorRow row;
            public Single? numericValue;
            public string textValue;
        }
    }
}
