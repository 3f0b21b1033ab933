using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Xml.Linq;
using DataModel;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using ModelView.Models;
using ModelView.ViewModels;
using Utility.Helpers;
using Utility.Logging;

namespace MarketView
{
    /// <summary>
    /// All members are static and work only on the presenter passed in; the marker strings are the
    /// only state held.
    /// </summary>
    internal static class ViewFieldBuilder
    {
        /// <summary>
        /// A field reference stored as filter text reads PrefixMarker + name + SuffixMarker, e.g.
        /// "[-]Price[+]"; IsMatchingString, ResolveOperand and AttachFieldsToConditions all check
        /// for this wrapping.
        /// </summary>
        internal static readonly string SuffixMarker = "[+]";
        internal static readonly string PrefixMarker = "[-]";
        /// <summary>
        /// Wraps both ends of a reference that is matched by field Name only, never by qualified
        /// name, e.g. ".IDSymbol.ID" resolves to the field named "Symbol".
        /// </summary>
        private static readonly string IdMarker = ".ID";

        internal static void BuildIndicatorFields(IEnumerable<ViewIndicatorItem> items, XamDataPresenter xamDataPresenter, string caption, ViewKind viewKind)
        {
            // Ends any open filter-cell edit before PopulateWork clears the fields that cell
            // belongs to.
            RefreshFilterCell(xamDataPresenter);
            // Only the IntelliScan view gets operator drop-down lists, combo operands, per-change
            // filter evaluation and the 54-unit minimum cell width; fields for other views are
            // built without these settings.
            var useColors = viewKind == ViewKind.IntelliScan;
            PopulateWork(items, xamDataPresenter, caption, viewKind, useColors);
        }

        internal static void ScheduleFieldRebuild(XamDataPresenter xamDataPresenter, IEnumerable<ViewIndicatorItem> ccs, ViewKind viewKind)
        {
            // Dispatcher.Invoke runs the work on the presenter's UI thread and the calling thread
            // waits until it has finished.
            xamDataPresenter.Dispatcher.Invoke(() => SetColumnVisibility(xamDataPresenter, ccs, viewKind));
        }

        /// <summary>
        /// For each item valid for the view that has both a field with the same name and a Column
        /// model, removes every record filter on that field and then restores the filter stored in
        /// Column.Filter, if any. Items with no matching field or no Column model are skipped.
        /// </summary>
        private static void SetColumnVisibility(XamDataPresenter xamDataPresenter, IEnumerable<ViewIndicatorItem> ccs, ViewKind viewKind)
        {
            RefreshFilterCell(xamDataPresenter);
            // The finally block ends this batch even when restoring a filter throws, e.g. on
            // malformed filter XML or an operator name that Enum.Parse rejects.
            xamDataPresenter.FieldLayouts[0].Fields.BeginUpdate();
            try
            {
                foreach (var vi in ccs.Where(x => x.IsValidFor(viewKind)))
                {
                    // 1 - column
                    var label = vi.GetFullAbbreviation();
                    // CreateField set each field's Name to the item's full abbreviation, so the
                    // match is on that string.
                    var field = xamDataPresenter.FieldLayouts[0].Fields.FirstOrDefault(x => x.Name == label);
                    if (field != null)
                    {
                        var column = vi.ViewModelObject as Column;
                        if (column != null)
                        {
                            // A column hidden in the grid loses its stored filter here. The stored
                            // filter step then finds it empty and adds no filter, so the field ends up
                            // unfiltered.
                            if (!column.IsVisible)
                            {
                                column.Filter = string.Empty;
                            }
                            // 2 - filters
                            {
                                // Copied with ToList first so RecordFilters is not changed while
                                // it is still being enumerated.
                                var toRemove = xamDataPresenter.FieldLayouts[0].RecordFilters.Where(x => x.Field == field).ToList();
                                toRemove.ForEach(x => { _ = xamDataPresenter.FieldLayouts[0].RecordFilters.Remove(x); });
                            }
                            // 3 - stored filter
                            {
                                // The column keeps its serialized filter XML as its Filter; an empty
                                // value means there is no filter to restore.
                                var serializedFilter = column.Filter;
                                if (!string.IsNullOrEmpty(serializedFilter))
                                {
                                    xamDataPresenter.FieldLayouts[0].Fields.BeginUpdate();
                                    // Conditions whose operands cannot be resolved are left out of
                                    // the rebuilt filter, so it can hold fewer conditions than
                                    // were saved.
                                    var filter = DeserializeFilter(xamDataPresenter, serializedFilter, field);
                                    xamDataPresenter.FieldLayouts[0].RecordFilters.Add(filter);
                                    xamDataPresenter.FieldLayouts[0].Fields.EndUpdate();
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                xamDataPresenter.FieldLayouts[0].Fields.EndUpdate();
            }
        }

        internal static void ScheduleIndicatorSnapshot(XamDataPresenter xamDataPresenter, IEnumerable<ViewIndicatorItem> items, ViewKind viewKind)
        {
            // Only columns with a SortOrder other than -1 take part. They are ordered by SortOrder
            // so the first entry becomes the primary sort key.
            var vis = items
                .Where(x => x.ViewModelObject is Column column && column.SortOrder != -1)
                .OrderBy(x => ((Column)x.ViewModelObject).SortOrder)
                .Select(x => new IndicatorRow2<string, int, long, bool>(
                    IndicatorHelpers.GetItemTitle(x.Parent, x.IndicatorItem),
                    ((Column)x.ViewModelObject).SortOrder,
                    x.Flags,
                    ((Column)x.ViewModelObject).IsDescending))
                .ToList();
            // When no column has a SortOrder set, the sorted fields the grid already has are left
            // unchanged.
            if (vis.IsAny())
            {
                xamDataPresenter.Dispatcher.Invoke(() =>
                {
                    RefreshFilterCell(xamDataPresenter);
                    xamDataPresenter.FieldLayouts[0].Fields.BeginUpdate();
                    try
                    {
                        // Cleared first so that afterwards the grid holds exactly the listed
                        // sorts, with the lowest SortOrder as the primary key; e.g. SortOrder 2
                        // descending and 0 ascending become sort 0 ascending, then 2 descending.
                        xamDataPresenter.FieldLayouts[0].SortedFields.Clear();
                        foreach (var vi in vis)
                        {
                            // ViewKind is tested as a bit mask against the item's Flags; e.g.
                            // Flags 6 passes for a kind of value 2 or 4 but not for 1.
                            if ((vi.Flags & (int)viewKind) > 0)
                            {
                                // The title from GetItemTitle, held in the row's first slot and
                                // read back as FullAbbreviation, is matched against field names;
                                // an item without a matching field gets no sort entry.
                                var field = xamDataPresenter.FieldLayouts[0].Fields.FirstOrDefault(x => x.Name == vi.FullAbbreviation);
                                if (field != null)
                                {
                                    var sortDescription = new FieldSortDescription();
                                    sortDescription.FieldName = vi.FullAbbreviation;
                                    sortDescription.Direction = vi.IsDescending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                                    // Each field that gets a sort entry is set so that clicking
                                    // its label sorts by that field alone.
                                    field.Settings.LabelClickAction = LabelClickAction.SortByOneFieldOnly;
                                    xamDataPresenter.FieldLayouts[0].SortedFields.Add(sortDescription);
                                }
                            }
                        }
                    }
                    finally
                    {
                        xamDataPresenter.FieldLayouts[0].Fields.EndUpdate();
                    }
                }, DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Hides every field and empties its filter conditions. Fields stay in the collection and
        /// in their groups, so RemoveEmptyGroups afterwards removes only groups that were already
        /// empty.
        /// </summary>
        internal static void ScheduleFieldCollapse(XamDataPresenter xamDataPresenter)
        {
            xamDataPresenter.Dispatcher.Invoke(() =>
            {
                xamDataPresenter.FieldLayouts[0].Fields.BeginUpdate();
                for (var i = xamDataPresenter.FieldLayouts[0].Fields.Count - 1; i >= 0; i--)
                {
                    // The RecordFilters indexer takes the field itself. Column.Filter is not
                    // touched here, unlike ClearRecordFilter, so the stored filter text survives
                    // the collapse.
                    xamDataPresenter.FieldLayouts[0].RecordFilters[xamDataPresenter.FieldLayouts[0].Fields[i]].Clear();
                    xamDataPresenter.FieldLayouts[0].Fields[i].Visibility = Visibility.Collapsed;
                }
                xamDataPresenter.FieldLayouts[0].Fields.EndUpdate();
                RemoveEmptyGroups(xamDataPresenter);
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Removes every FieldGroup with no children. The empty groups are first copied to a list
        /// because removing them changes FieldItems.
        /// </summary>
        private static void RemoveEmptyGroups(XamDataPresenter xamDataPresenter)
        {
            xamDataPresenter.FieldLayouts[0].FieldItems.BeginUpdate();
            var emptyGroups = xamDataPresenter.FieldLayouts[0].FieldItems.OfType<FieldGroup>().Where(x => x.Children.Count == 0).ToList();
            foreach (var group in emptyGroups)
            {
                xamDataPresenter.FieldLayouts[0].FieldItems.Remove(group);
            }
            xamDataPresenter.FieldLayouts[0].FieldItems.EndUpdate();
        }

        internal static void SchedulePresenterReset(XamDataPresenter xamDataPresenter)
        {
            xamDataPresenter.Dispatcher.Invoke(() =>
            {
                xamDataPresenter.FieldLayouts[0].Fields.BeginUpdate();
                try
                {
                    // Any exception from ClearCustomizations is swallowed so that the fields below
                    // are still cleared.
                    xamDataPresenter.ClearCustomizations(CustomizationType.All);
                }
                catch
                {
                }
                xamDataPresenter.FieldLayouts[0].Fields.Clear();
                xamDataPresenter.FieldLayouts[0].Fields.EndUpdate();
                RemoveEmptyGroups(xamDataPresenter);
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// For each item of one indicator valid for the view, removes the sort entry and the field
        /// whose name equals the item's title. An index of -1 means there is no match, and that
        /// part is skipped.
        /// </summary>
        internal static void ScheduleIndicatorRefresh(XamDataPresenter xamDataPresenter, ViewIndicator indicator, ViewKind viewKind)
        {
            xamDataPresenter.Dispatcher.Invoke(() =>
            {
                xamDataPresenter.FieldLayouts[0].Fields.BeginUpdate();
                foreach (var item in indicator.IndicatorItems.Where(x => x.IsValidFor(viewKind)))
                {
                    // Called once per item; inside this dispatcher callback its own Invoke runs at
                    // once on the same UI thread.
                    RefreshFilterCell(xamDataPresenter);
                    var title = IndicatorHelpers.GetItemTitle(indicator, item.IndicatorItem);
                    var index = xamDataPresenter.FieldLayouts[0].SortedFields.IndexOf(title, default(bool?));
                    if (index >= 0)
                    {
                        xamDataPresenter.FieldLayouts[0].SortedFields.RemoveAt(index);
                    }
                    index = xamDataPresenter.FieldLayouts[0].Fields.IndexOf(title);
                    if (index >= 0)
                    {
                        xamDataPresenter.FieldLayouts[0].Fields.RemoveAt(index);
                    }
                }
                xamDataPresenter.FieldLayouts[0].Fields.EndUpdate();
                RemoveEmptyGroups(xamDataPresenter);
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Returns false when no field has the given name. Otherwise it clears the filters owned by
        /// the field, then the filters of other fields whose comparisons use this field as an
        /// operand. It returns true if either kind was found, even if their conditions were already
        /// empty.
        /// </summary>
        internal static bool TryClearFieldFilters(XamDataPresenter xamDataPresenter, string fieldName)
        {
            var field = xamDataPresenter.FieldLayouts[0].Fields.FirstOrDefault(x => x.Name == fieldName);
            if (field == null)
            {
                return false;
            }
            var directFilters = xamDataPresenter.FieldLayouts[0].RecordFilters.Where(x => x.Field == field).ToList();
            foreach (var filter in directFilters)
            {
                ClearRecordFilter(filter);
            }
            // Built after the first loop, so filters emptied there no longer reference the field
            // and are not cleared a second time.
            var nestedFilters = xamDataPresenter.FieldLayouts[0].RecordFilters.Where(x => ReferencesField(x, field)).ToList();
            foreach (var filter in nestedFilters)
            {
                ClearRecordFilter(filter);
            }
            return directFilters.IsAny() || nestedFilters.IsAny();
        }

        /// <summary>
        /// Empties the filter's conditions and the stored Column.Filter of the filter's own field,
        /// so SetColumnVisibility has nothing left to restore. For a filter found because it
        /// references another field, that is the column of the filter's own field, not of the
        /// referenced one.
        /// </summary>
        private static void ClearRecordFilter(RecordFilter recordFilter)
        {
            recordFilter.Conditions.Clear();
            if (recordFilter.Field.Tag is ViewIndicatorItem item)
            {
                if (item.ViewModelObject is Column column)
                {
                    column.Filter = "";
                }
            }
        }

        private static bool ReferencesField(RecordFilter recordFilter, Field field)
        {
            // Only comparisons directly in the filter's condition list are checked; comparisons
            // inside nested condition groups are not seen.
            return recordFilter.Conditions.OfType<ComparisonCondition>()
                .Select(x => x.Value)
                .OfType<FieldFilterOperand>()
                .IsAny(x => x.Field == field);
        }

        internal static string SerializeRecordFilter(RecordFilter recordFilter)
        {
            // An empty string is returned when there are no conditions; SetColumnVisibility reads
            // empty text as no filter and never parses it.
            if (recordFilter.Conditions.IsNone())
            {
                return string.Empty;
            }
            var document = new XDocument(new XElement(ResourceStrings.Lookup(195044)));
            // A single comparison or single category is written directly under the root. Every
            // other case, including a single nested group, is written as one group element
            // wrapping the whole condition list with its logical operator.
            if (recordFilter.Conditions.Count == 1 && recordFilter.Conditions[0] is ComparisonCondition comparison)
            {
                document.Root.Add(SerializeComparison(comparison));
            }
            else if (recordFilter.Conditions.Count == 1 && recordFilter.Conditions[0] is CategoryCondition category)
            {
                document.Root.Add(SerializeCategory(category));
            }
            else
            {
                document.Root.Add(SerializeGroup(recordFilter.Conditions));
            }
            return document.ToString();
        }

        /// <summary>
        /// Recurses through nested groups, keeping the same nesting in the XML. Conditions that are
        /// not a group, comparison or category are not written.
        /// </summary>
        private static XElement SerializeGroup(ConditionGroup group)
        {
            // The logical operator is written as its enum name, which the parsers read back with
            // Enum.TryParse.
            var element = new XElement(ResourceStrings.Lookup(117527), new XAttribute(ResourceStrings.Lookup(195059), group.LogicalOperator));
            foreach (var condition in group)
            {
                if (condition is ConditionGroup childGroup)
                {
                    element.Add(SerializeGroup(childGroup));
                }
                else if (condition is ComparisonCondition comparison)
                {
                    element.Add(SerializeComparison(comparison));
                }
                else if (condition is CategoryCondition category)
                {
                    element.Add(SerializeCategory(category));
                }
            }
            return element;
        }

        private static bool IsComparisonConditionWithStringOperand(ComparisonCondition cc)
        {
            // Only a string value can match; any other value, a FieldFilterOperand included, gives
            // false.
            switch (cc.Value)
            {
                case string targetValue:
                    return IsMatchingString(targetValue);
                default:
                    return false;
            }
        }

        private static bool IsMatchingString(string targetValue)
        {
            // Text must pass IsDefined and carry both markers, e.g. "[-]Price[+]"; "[-]Price"
            // alone gives false.
            if (targetValue.IsDefined())
            {
                if (targetValue.StartsWith(PrefixMarker))
                {
                    return targetValue.EndsWith(SuffixMarker);
                }
            }
            return false;
        }

        private static XElement SerializeComparison(ComparisonCondition condition)
        {
            // The element name is the operator's enum name, e.g. GreaterThan, and ParseComparison
            // reads it back with Enum.Parse.
            var name = condition.Operator.ToString();
            object value = condition.Value;
            // A field operand is written as its SerializationName and a special operand by its
            // Name. Any other value becomes the element's text content.
            if (condition.Value is FieldFilterOperand fieldOperand)
            {
                value = fieldOperand.SerializationName;
            }
            else if (condition.Value is SpecialFilterOperandBase specialOperand)
            {
                value = specialOperand.Name;
            }
            return new XElement(name, value);
        }

        private static XElement SerializeCategory(CategoryCondition condition)
        {
            // A category is stored as an Equals element holding the category name. On reading,
            // only the one field name checked in DeserializeFilter turns elements back into
            // categories; there the element name is ignored and only the text is used.
            var name = ComparisonOperator.Equals.ToString();
            var value = condition.CategoryName;
            return new XElement(name, value);
        }

        internal static RecordFilter DeserializeFilter(XamDataPresenter xamDataPresenter, string serializedFilter, Field field)
        {
            // Reverses SerializeRecordFilter: only the root's children are read, and the root's
            // own name is not checked. A group element gives the filter its logical operator and
            // its child conditions; if there are several, the last operator wins. Any other
            // element becomes one condition. Malformed XML throws from XDocument.Parse.
            var filter = new RecordFilter(field);
            foreach (var element in XDocument.Parse(serializedFilter).Root.Elements())
            {
                if (element.Name.LocalName == ResourceStrings.Lookup(117527))
                {
                    // An operator name that does not parse falls back to Or.
                    if (Enum.TryParse<LogicalOperator>(element.Attribute(ResourceStrings.Lookup(195059)).Value, out var logicalOperator))
                    {
                        filter.Conditions.LogicalOperator = logicalOperator;
                    }
                    else
                    {
                        filter.Conditions.LogicalOperator = LogicalOperator.Or;
                    }
                    // For the one field name looked up here, every child, nested groups included,
                    // becomes a CategoryCondition built from its text. For other fields
                    // ParseConditions keeps the nesting.
                    var conditions = field.Name == ResourceStrings.Lookup(184201)
                        ? element.Elements().Select(x => (ICondition)new CategoryCondition(x.Value))
                        : ParseConditions(xamDataPresenter, element);
                    foreach (var condition in conditions)
                    {
                        filter.Conditions.Add(condition);
                    }
                    // Skips the single-element handling below, which does not apply to group
                    // elements.
                    continue;
                }
                if (field.Name == ResourceStrings.Lookup(184201))
                {
                    filter.Conditions.Add(new CategoryCondition(element.Value));
                }
                else
                {
                    // A null result means the operand could not be resolved, so the condition is
                    // dropped.
                    var comparison = ParseComparison(xamDataPresenter, element);
                    if (comparison != null)
                    {
                        filter.Conditions.Add(comparison);
                    }
                }
            }
            return filter;
        }

        private static ComparisonCondition ParseComparison(XamDataPresenter xamDataPresenter, XElement element)
        {
            // An element name that is not a ComparisonOperator name throws ArgumentException.
            var comparisonOperator = (ComparisonOperator)Enum.Parse(typeof(ComparisonOperator), element.Name.LocalName);
            // The first non-null wins: a registered special operand with that name, then
            // FilterValueParser's result, then ResolveOperand.
            object value = SpecialFilterOperands.GetRegisteredOperand(element.Value)
                ?? FilterValueParser.Parse(element.Value)
                ?? ResolveOperand(xamDataPresenter, element.Value);
            // At the end of the chain, only ResolveOperand can give null, and it does so only for
            // marker-wrapped text that has no single matching field.
            if (value == null)
            {
                return null;
            }
            return new ComparisonCondition(comparisonOperator, value);
        }

        /// <summary>
        /// Removes prefixLength characters from the start and suffixLength from the end; e.g.
        /// "[-]Price[+]" (11 characters) with 3 and 3 gives Substring(3, 5) = "Price". The text
        /// must be at least prefixLength + suffixLength long, or Substring throws.
        /// </summary>
        private static string TrimMarkers(string text, int prefixLength, int suffixLength)
        {
            return text.Substring(prefixLength, text.Length - (prefixLength + suffixLength));
        }

        /// <summary>
        /// Text without markers is returned unchanged and used as a plain string operand. Marked
        /// text becomes a FieldFilterOperand; e.g. "[-]Price[+]" tries fields named "Price" and
        /// then fields whose qualified name is "Price".
        /// </summary>
        private static object ResolveOperand(XamDataPresenter xamDataPresenter, string text)
        {
            var fields = xamDataPresenter.FieldLayouts[0].Fields;
            var isMarked = text.StartsWith(PrefixMarker) && text.EndsWith(SuffixMarker);
            var isId = text.StartsWith(IdMarker) && text.EndsWith(IdMarker);
            // Non-bitwise OR, so both flags are always evaluated. A marked reference is resolved
            // only when exactly one field has that name, a marked one by its qualified name when
            // no field has that name; otherwise null is returned and the condition is dropped.
            if (isMarked | isId)
            {
                var selectedName = isId
                    ? TrimMarkers(text, IdMarker.Length, IdMarker.Length)
                    : TrimMarkers(text, PrefixMarker.Length, SuffixMarker.Length);
                // Two or more fields with the same name count as no match, and null is returned.
                var matches = fields.Where(x => x.Name == selectedName).ToList();
                if (matches.Count == 0 && !isId)
                {
                    matches = fields.Where(x => GetQualifiedFieldName(x) == selectedName).ToList();
                }
                if (matches.Count == 1)
                {
                    return new FieldFilterOperand(matches[0]);
                }
                return null;
            }
            return text;
        }

        private static IEnumerable<ICondition> ParseConditions(XamDataPresenter xamDataPresenter, XElement source)
        {
            foreach (var element in source.Elements())
            {
                if (element.Name.LocalName == ResourceStrings.Lookup(117527))
                {
                    var group = new ConditionGroup();
                    if (Enum.TryParse<LogicalOperator>(element.Attribute(ResourceStrings.Lookup(195059)).Value, out var logicalOperator))
                    {
                        group.LogicalOperator = logicalOperator;
                    }
                    else
                    {
                        group.LogicalOperator = LogicalOperator.Or;
                    }
                    foreach (var condition in ParseConditions(xamDataPresenter, element))
                    {
                        group.Add(condition);
                    }
                    yield return group;
                }
                else
                {
                    var comparison = ParseComparison(xamDataPresenter, element);
                    if (comparison != null)
                    {
                        yield return comparison;
                    }
                }
            }
        }

        /// <summary>
        /// Sets each visible FieldGroup's width to the width of its label, which replaces any total
        /// width PopulateWork gave the group.
        /// </summary>
        internal static void ApplyFieldGroupWidths(XamDataPresenter xamDataPresenter)
        {
            var fields = xamDataPresenter.FieldLayouts[0].FieldItems.OfType<FieldGroup>().Where(x => x.Visibility == Visibility.Visible);
            foreach (var field in fields)
            {
                field.Width = new FieldLength(field.DefaultLabelWidth);
            }
        }

        /// <summary>
        /// Copies each visible, scrollable field's label width into its Column model, cut to an
        /// int. Fields fixed to the near edge are not included.
        /// </summary>
        internal static void ApplyFieldPositions(XamDataPresenter xamDataPresenter)
        {
            var fields = xamDataPresenter.FieldLayouts[0].Fields.OfType<Field>().Where(x => x.Visibility == Visibility.Visible && x.FixedLocation == FixedFieldLocation.Scrollable);
            foreach (var field in fields)
            {
                if (field.Tag is ViewIndicatorItem item)
                {
                    if (item.ViewModelObject is Column column)
                    {
                        // A width of -1 stands for auto width; such columns keep -1, so
                        // CreateField keeps giving them an auto width.
                        if (column.Width != -1)
                        {
                            column.Width = (int)field.DefaultLabelWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the indicator is non-null, has more than one item valid for the view, and
        /// has GroupColumns set. PopulateWork builds a FieldGroup only in this case.
        /// </summary>
        internal static bool HasMultipleGroupableItems(ViewIndicator indicator, ViewKind viewKind)
        {
            if (indicator == null)
            {
                return false;
            }
            if (indicator.IndicatorItems.Count(x => x.IsValidFor(viewKind)) > 1)
            {
                return indicator.GroupColumns;
            }
            return false;
        }

        internal static string GetQualifiedFieldName(FieldItem field)
        {
            // A label that is not a string counts as "". A field in a group with a string label
            // gets the group label, a looked-up separator and its own label; otherwise it gets its
            // label alone.
            var label = field.Label as string ?? "";
            var groupLabel = field.ParentFieldGroup?.Label as string;
            if (groupLabel != null)
            {
                return groupLabel + ResourceStrings.Lookup(93664) + label;
            }
            return label;
        }

        /// <summary>
        /// Replaces each run of whitespace with one space and keeps all other characters. Leading
        /// and trailing runs are kept as a single space, e.g. "  a \t\n b" gives " a b".
        /// </summary>
        internal static string CollapseWhitespace(string text)
        {
            var builder = new StringBuilder();
            var inWhitespace = false;
            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                if (char.IsWhiteSpace(ch))
                {
                    if (!inWhitespace)
                    {
                        inWhitespace = true;
                        builder.Append(' ');
                    }
                }
                else
                {
                    inWhitespace = false;
                    builder.Append(ch);
                }
            }
            return builder.ToString();
        }

        private static void PopulateWork(IEnumerable<ViewIndicatorItem> items, XamDataPresenter xamDataPresenter, string caption, ViewKind viewKind, bool useColors)
        {
            // Both update batches stay open while the layout is torn down and rebuilt, and the
            // finally block closes them in reverse order.
            xamDataPresenter.FieldLayouts[0].Fields.BeginUpdate();
            xamDataPresenter.FieldLayouts[0].FieldItems.BeginUpdate();
            try
            {
                // clear the old layout
                foreach (var oldGroup in xamDataPresenter.FieldLayouts[0].FieldItems.OfType<FieldGroup>())
                {
                    // Group children are emptied before FieldItems and Fields are cleared, so no
                    // field from the old layout is still held by an old group.
                    oldGroup.Children.Clear();
                }
                xamDataPresenter.FieldLayouts[0].FieldItems.Clear();
                xamDataPresenter.FieldLayouts[0].Fields.Clear();

                // A non-Column item or a Column with Ordinal -1 gets items.Count() as its index;
                // e.g. with 8 items, an unplaced column sorts at 8.
                int GetColumnIndex(ViewIndicatorItem x)
                {
                    var column = x.ViewModelObject as Column;
                    var index = column == null ? -1 : column.Ordinal;
                    if (index == -1)
                    {
                        index = items.Count();
                    }
                    return index;
                }

                var visibleIndicatorItems = items.Where(x => x.IsValidFor(viewKind) && IsViewFlagSet(x)).ToList();
                // Marked items are those that pass IsViewFlagSet. With marked ordinals 2 and 5,
                // maxOrder is 5 and offset is 5 + 2 = 7.
                var maxOrder = visibleIndicatorItems.MaxOrDefault(GetColumnIndex);
                var offset = maxOrder + visibleIndicatorItems.Count;
                // Marked items sort by their index, and the rest by index + offset + 1. In the
                // example above, an unmarked ordinal 1 sorts at 9, after the marked 5, so marked
                // items come first for non-negative ordinals.
                var displayableIndicatorItems = items.Where(x => x.IsValidFor(viewKind))
                    .OrderBy(x => IsViewFlagSet(x) ? GetColumnIndex(x) : GetColumnIndex(x) + offset + 1)
                    .ToList();

                // This copy of Fields is empty after the clear above. New fields are collected in
                // it and reach the layout through FieldItems, either directly or inside a
                // FieldGroup.
                var fields = xamDataPresenter.FieldLayouts[0].Fields.ToList();
                foreach (var vi in displayableIndicatorItems)
                {
                    // The highest ordinal among the displayable columns is given to an unplaced
                    // column, so it may tie with that column; NumberFields below makes all
                    // ordinals distinct.
                    if (vi.ViewModelObject is Column { Ordinal: -1 } c)
                    {
                        c.Ordinal = displayableIndicatorItems.Select(x => x.ViewModelObject).OfType<Column>().MaxOrDefault(x => x.Ordinal);
                    }

                    var abbreviation = vi.GetFullAbbreviation();
                    var key = vi.GetIndicatorItemKey();
                    var pathFormat = caption;
                    // Default operator set for the drop-down: the comparisons plus the top, bottom
                    // and percentile choices.
                    var operators = ComparisonOperatorFlags.Equals | ComparisonOperatorFlags.NotEquals
                        | ComparisonOperatorFlags.LessThan | ComparisonOperatorFlags.LessThanOrEqualsTo
                        | ComparisonOperatorFlags.GreaterThan | ComparisonOperatorFlags.GreaterThanOrEqualsTo
                        | ComparisonOperatorFlags.Top | ComparisonOperatorFlags.Bottom
                        | ComparisonOperatorFlags.TopPercentile | ComparisonOperatorFlags.BottomPercentile;
                    var operandUiType = FilterOperandUIType.Combo;
                    // Items with this abbreviation get the plain comparisons only, and in the
                    // IntelliScan view also the int filter evaluator and the nullable int sort
                    // comparer.
                    if (vi.Abbreviation == ResourceStrings.Lookup(133469))
                    {
                        operators = ComparisonOperatorFlags.Equals | ComparisonOperatorFlags.NotEquals
                            | ComparisonOperatorFlags.LessThan | ComparisonOperatorFlags.LessThanOrEqualsTo
                            | ComparisonOperatorFlags.GreaterThan | ComparisonOperatorFlags.GreaterThanOrEqualsTo;
                    }
                    else if (vi.EditAsType.IsDefined())
                    {
                        // EditAsType holds a full type name, compared with strings such as
                        // typeof(DateTime).ToString(). Date items bind through a looked-up path
                        // format and get Equals and the ordering comparisons, without NotEquals.
                        if (typeof(DateTime).ToString() == vi.EditAsType)
                        {
                            pathFormat = ResourceStrings.Lookup(195090);
                            operators = ComparisonOperatorFlags.Equals
                                | ComparisonOperatorFlags.LessThan | ComparisonOperatorFlags.LessThanOrEqualsTo
                                | ComparisonOperatorFlags.GreaterThan | ComparisonOperatorFlags.GreaterThanOrEqualsTo;
                        }
                        else if (typeof(string).ToString() == vi.EditAsType)
                        {
                            // String items get the text operators, and four looked-up names also
                            // get their own binding path formats.
                            operators = ComparisonOperatorFlags.Equals | ComparisonOperatorFlags.Contains
                                | ComparisonOperatorFlags.StartsWith | ComparisonOperatorFlags.In;
                            if (vi.Name == ResourceStrings.Lookup(96549))
                            {
                                pathFormat = ResourceStrings.Lookup(195133);
                            }
                            else if (vi.Name == ResourceStrings.Lookup(96562))
                            {
                                pathFormat = ResourceStrings.Lookup(195168);
                            }
                            else if (vi.Name == ResourceStrings.Lookup(96532))
                            {
                                pathFormat = ResourceStrings.Lookup(195191);
                            }
                            else if (vi.Name == ResourceStrings.Lookup(195238))
                            {
                                pathFormat = ResourceStrings.Lookup(195249);
                            }
                            else
                            {
                                // Any other string item keeps the caption as its path format and
                                // can be filtered by StartsWith only.
                                operators = ComparisonOperatorFlags.StartsWith;
                            }
                        }
                    }

                    // A missing style is only traced; the field is still created, with a null
                    // style.
                    var cellStyle = ResourceLookup.GetStyleOrDefault(xamDataPresenter, key);
                    if (cellStyle == null)
                    {
                        Trace.WriteLine(ResourceStrings.Lookup(195282) + key + ResourceStrings.Lookup(195313));
                    }
                    var labelStyle = ResourceLookup.GetNamedStyle(xamDataPresenter, key);
                    if (labelStyle == null)
                    {
                        Trace.WriteLine(ResourceStrings.Lookup(195344) + key + ResourceStrings.Lookup(195313));
                    }

                    // Null means the item has no Column model or building the field failed; such
                    // items get no field.
                    var newField = CreateField(vi, abbreviation, cellStyle, labelStyle, pathFormat);
                    if (newField != null)
                    {
                        fields.Add(newField);
                        if (useColors)
                        {
                            newField.Settings.FilterOperatorDropDownItems = operators;
                            newField.Settings.FilterOperandUIType = operandUiType;
                            newField.Settings.FilterEvaluationTrigger = FilterEvaluationTrigger.OnCellValueChange;
                            if (vi.Abbreviation == ResourceStrings.Lookup(133469))
                            {
                                newField.Settings.FilterEvaluator = new ParsedIntFilterEvaluator();
                                newField.Settings.SortComparer = new NullableIntComparer();
                            }
                            newField.Settings.CellMinWidth = 54d;
                        }
                    }
                }

                // Renumbers the new fields 1..n in their list order and writes each number back
                // into Column.Ordinal, which removes the -1 values and the ties from above.
                NumberFields(fields);
                // Sorting by the new numbers first means groups appear in the order of their first
                // field. Grouping uses the owning indicator's Abbreviation, and each field's Tag
                // is the item set in CreateField.
                var groups = fields.OrderBy(x => x.Column).GroupBy(x => ((ViewIndicatorItem)x.Tag).GetViewIndicator().Abbreviation);
                foreach (var g in groups)
                {
                    var groupIndicator = ((ViewIndicatorItem)g.First().Tag).GetViewIndicator();
                    // Indicators with one valid item, or with GroupColumns off, take the else
                    // branch, and their fields are added without a group.
                    if (HasMultipleGroupableItems(groupIndicator, viewKind))
                    {
                        FieldGroup fg;
                        fg = new FieldGroup();
                        fg.Label = groupIndicator.Label;
                        fg.Description = groupIndicator.Label;
                        fg.Tag = groupIndicator;
                        fg.TextWrapping = TextWrapping.WrapWithOverflow;
                        // The group's Visibility binds to the path IsActive.Visibility through
                        // InvertToVisibility, so only a false value collapses it; a failed binding
                        // falls back to Visible.
                        _ = BindingOperations.SetBinding(fg, FieldItem.VisibilityProperty, new Binding(nameof(ViewIndicatorItem.IsActive) + "." + nameof(Visibility)) { Converter = new DelegateConverter(InvertToVisibility, null), Mode = BindingMode.OneWay, FallbackValue = Visibility.Visible });
                        double total = 0;
                        foreach (var ccm in g.OrderBy(x => x.Column))
                        {
                            // For indicators whose base abbreviation is not one of the listed
                            // ones, member labels lose the group label. E.g. group "Volume" and
                            // item "Volume Ratio" give "Ratio"; an item named exactly "Volume"
                            // keeps its name.
                            if (groupIndicator.BaseAbbreviation is not (Character.ID or Character.A or Character.S or Character.F or Character.T or Character.U))
                            {
                                var label = (ccm.Tag as ViewIndicatorItem).Name;
                                var actualLabel = ccm.Tag as ViewIndicatorItem;
                                var forcedHeading = actualLabel?.GetForcedHeading();
                                if (label.StartsWith(groupIndicator.Label))
                                {
                                    if (label != groupIndicator.Label)
                                    {
                                        label = label.Replace(groupIndicator.Label, "").Trim();
                                    }
                                }
                                // Compares after a looked-up text replacement in the shown label.
                                // Only when they differ is the label set, and a forced heading
                                // takes precedence over the trimmed name.
                                var shownLabel = (ccm.Label as string)?.Replace(ResourceStrings.Lookup(74646), ResourceStrings.Lookup(3682));
                                if (shownLabel != label)
                                {
                                    ccm.Label = forcedHeading ?? label;
                                }
                            }

                            fg.Children.Add(ccm);
                            if (ccm.Tag is ViewIndicatorItem { ViewModelObject: Column mc } item)
                            {
                                // Only active members with a positive stored width count; e.g.
                                // active widths 60 and 80 plus an inactive 50 give 140. With a
                                // total of 0 the group keeps its default width.
                                if (mc.Width > 0)
                                {
                                    if (item.IsActive)
                                    {
                                        total += mc.Width;
                                    }
                                }
                            }
                        }
                        if (total > 0)
                        {
                            fg.Width = new FieldLength(total);
                        }

                        xamDataPresenter.FieldLayouts[0].FieldItems.Add(fg);
                    }
                    else
                    {
                        foreach (var ccm in g.OrderBy(x => x.Column))
                        {
                            var actualLabel = ccm.Tag as ViewIndicatorItem;
                            var forcedHeading = actualLabel?.GetForcedHeading() ?? actualLabel?.Name;
                            if (actualLabel is not null)
                            {
                                // When an indicator has several fields but no group, each label
                                // becomes the indicator label, a dot and the forced heading or
                                // name, e.g. "Volume.Ratio". A single field keeps the heading from
                                // CreateField.
                                if (g.Count() > 1)
                                {
                                    ccm.Label = ($"{groupIndicator.Label}.{forcedHeading}");
                                }
                            }
                            xamDataPresenter.FieldLayouts[0].FieldItems.Add(ccm);
                        }
                    }
                }
            }
            finally
            {
                xamDataPresenter.FieldLayouts[0].FieldItems.EndUpdate();
                xamDataPresenter.FieldLayouts[0].Fields.EndUpdate();
            }
        }

        private static bool IsViewFlagSet(ViewIndicatorItem ViewIndicatorItem)
        {
            // Tests bit 256 of Flags. Items with this bit set sort first in PopulateWork, are
            // fixed to the near edge in CreateField, and cannot be fixed by the user.
            return (ViewIndicatorItem.Flags & 256) != 0;
        }

        public static void AssignFieldOrder(FieldCollection items)
        {
            // Fields fixed to the near edge are keyed at int.MinValue + Column, so they come
            // before all scrollable fields and keep their own order; e.g. fixed 3 and scrollable 1
            // give fixed, then scrollable.
            var orderedFields = items.OrderBy(x => x.FixedLocation != FixedFieldLocation.FixedToNearEdge ? x.Column : int.MinValue + x.Column).ToList();
            NumberFields(orderedFields);
        }

        public static void ReorderRecords(XamDataPresenter xamDataPresenter)
        {
            // Starts at the top-level records; see WalkRecords for which nested records are
            // reached.
            WalkRecords(xamDataPresenter.Records);
        }

        /// <summary>
        /// Numbers from 1 upward in list order. Every field must carry a ViewIndicatorItem Tag
        /// whose ViewModelObject is a Column, or the casts throw.
        /// </summary>
        private static void NumberFields(List<Field> items)
        {
            var index = 0;

            foreach (var item in items)
            {
                index += 1;
                item.Column = index;
                ((Column)((ViewIndicatorItem)item.Tag).ViewModelObject).Ordinal = index;
            }
        }

        /// <summary>
        /// Builds a single field bound one-way to a property path. It returns null after logging
        /// when the item is null or not a Column, or when any exception is thrown while the field
        /// is built.
        /// </summary>
        private static Field CreateField(ViewIndicatorItem vi, string name, Style cellStyle, Style labelStyle, string pathFormat)
        {
            try
            {
                if (vi is null)
                {
                    Statics.LogMessage("no view");
                    return null;
                }

                if (vi.ViewModelObject is not Column column)
                {
                    Statics.LogMessage(string.Format("item is not a Column vi.ViewModelObject is {0}", vi.ViewModelObject?.GetType()));
                    return null;
                }

                // The path is pathFormat with the item's AbbreviationHash filled into {0}, so the
                // format chosen in PopulateWork decides which property each cell shows.
                var binding = new Binding { ValidatesOnNotifyDataErrors = false, Mode = BindingMode.OneWay, Path = new PropertyPath(string.Format(pathFormat, vi.AbbreviationHash)), };
                var width = new FieldLength(1d, FieldLengthUnitType.Auto);
                // -1 keeps an auto width; any other stored width becomes a fixed width.
                if (column.Width != -1) width = new FieldLength(column.Width);
                var isFlagged = IsViewFlagSet(vi);
                // Marked items and pinned columns are fixed to the near edge; all other fields
                // scroll.
                var field = new Field
                {
                    Label = vi.GetHeading(),
                    Column = column.Ordinal,
                    Name = name,
                    BindingType = BindingType.UseAlternateBinding,
                    AlternateBinding = binding,
                    AlternateBindingRetentionMode = BindingRetentionMode.Retain,
                    FixedLocation = isFlagged || column.IsPinned ? FixedFieldLocation.FixedToNearEdge : FixedFieldLocation.Scrollable,
                    Tag = vi,
                    Width = width,
                    TextWrapping = TextWrapping.WrapWithOverflow
                };
                field.Settings.AllowResize = true;
                // Operator precedence makes this (!isFlagged && IsPinned), so only unflagged
                // pinned columns can be fixed by the user.
                field.Settings.AllowFixing = !isFlagged && column.IsPinned ? AllowFieldFixing.Near : AllowFieldFixing.No;
                field.Settings.AllowRecordFiltering = true;
                field.Settings.CellValuePresenterStyle = cellStyle;
                field.Settings.LabelPresenterStyle = labelStyle;
                field.Settings.AllowSummaries = true;
                // The field's data type and edit type are taken from the type named in EditAsType.
                if (vi.EditAsType.IsDefined())
                {
                    field.DataType = Type.GetType(vi.EditAsType);
                    field.Settings.EditAsType = field.DataType;
                }
                _ = BindingOperations.SetBinding(field, FieldItem.VisibilityProperty, IndicatorHelpers.CreateBinding(vi));
                return field;
            }
            catch (Exception ex)
            {
                ex.Log("Create Unknown Field for ViewIndicator");
                return null;
            }
        }

        /// <summary>
        /// Ends edit mode on the active cell when it is a filter cell, at Send priority, and
        /// ignores any exception from that call.
        /// </summary>
        private static void RefreshFilterCell(XamDataPresenter xamDataPresenter)
        {
            xamDataPresenter.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (xamDataPresenter.ActiveCell is FilterCell filterCell)
                    {
                        _ = filterCell.EndEditMode();
                    }
                }
                catch
                {
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Runs auto-size on every field whose width is auto or exactly 0; fields with no width set
        /// are skipped.
        /// </summary>
        internal static void CollapseHiddenFields(XamDataPresenter xamDataPresenter)
        {
            var fields = xamDataPresenter.FieldLayouts[0].Fields.Where(x =>
                (x.Width.HasValue && x.Width.Value.UnitType == FieldLengthUnitType.Auto)
                || (x.Width.HasValue && x.Width.Value.Value == 0d));
            foreach (var field in fields)
            {
                field.PerformAutoSize();
            }
        }

        private static object InvertToVisibility(object value, CultureInfo culture)
        {
            // Only a false value gives Collapsed; true and null give Visible. A value that is
            // neither a bool nor null makes the cast throw.
            return ((bool?)value == false) ? Visibility.Collapsed : (object)Visibility.Visible;
        }

        internal static void AttachFieldsToConditions(XamDataPresenter xamDataPresenter, RecordFilter filter)
        {
            // Only top-level comparisons whose string value is marker-wrapped are handled; nested
            // groups are not searched.
            var comparisonConditions = filter.Conditions.OfType<ComparisonCondition>().Where(IsComparisonConditionWithStringOperand);
            foreach (var (QualifiedFieldName, cc) in comparisonConditions.Select(x => (x.Value as string, x)))
            {
                var qualifiedFieldName = TrimMarkers(QualifiedFieldName, PrefixMarker.Length, SuffixMarker.Length);
                // Unlike ResolveOperand, the match is only by qualified name and the first match
                // wins. A condition with no match keeps its string value.
                var fld = xamDataPresenter.FieldLayouts[0].Fields.FirstOrDefault(x => GetQualifiedFieldName(x) == qualifiedFieldName);
                if (fld != null)
                {
                    cc.Value = new FieldFilterOperand(fld);
                }
            }
        }

        /// <summary>
        /// Calls RefreshSortPosition on each data record it reaches. It goes into the children of
        /// expanded group-by, data and expandable-field records only, so records under collapsed
        /// parents are left where they are.
        /// </summary>
        internal static void WalkRecords(RecordCollectionBase rcb)
        {
            foreach (Record R in rcb)
            {
                if (R is GroupByRecord gr)
                {
                    if (gr.IsExpanded)
                    {
                        WalkRecords(gr.ChildRecords);
                    }
                }
                else if (R is DataRecord d)
                {
                    d.RefreshSortPosition();
                    if (d.IsExpanded)
                    {
                        WalkRecords(d.ChildRecords);
                    }
                }
                else if (R is ExpandableFieldRecord efr)
                {
                    if (efr.IsExpanded)
                    {
                        WalkRecords(efr.ChildRecords);
                    }
                }
            }
        }
    }
}
