/*
 * Groups view symbols by the market id of their parent, builds multi-line label text from
 * localized resource entries chosen by count values, and copies a data presenter's sort order into
 * a grid view model. The label builders take plain counts and return a fresh string each call. The
 * sorting helper reads the presenter's first field layout, turns its sorted fields into ranked
 * column descriptors and hands that list to the view model.
 */
namespace MarketView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Threading;

    using Infragistics.Windows.DataPresenter;

    using ModelView.Models;
    using ModelView.ViewModels;

    /// <summary>Grouping and label helpers for view symbols.</summary>
    internal static class SymbolGrouping
    {
        /// <summary>Group by market for given ViewSymbols.</summary>
        /// <param name="symbols">The ViewSymbols to group.</param>
        /// <returns>The grouped symbols</returns>
        public static IEnumerable<IGrouping<ViewMarket, ViewSymbol>> GroupByMarket(
            this IEnumerable<ViewSymbol> symbols)
        {
            // The comparer puts distinct market instances that share a MarketId into one group, so
            // the group key is whichever matching market the grouping meets first.
            return symbols.GroupBy(f => f.Parent as ViewMarket, new MarketIdComparer());
        }

        /// <summary>
        ///     Builds the label text for the given counts.
        /// </summary>
        /// <param name="week">The first count.</param>
        /// <param name="dayOfWeek">The second count.</param>
        /// <param name="fullWeek">Not used.</param>
        /// <returns>The label text.</returns>
        public static string BuildCountLabel(int week, int dayOfWeek, bool fullWeek)
        {
            // The joining entry is appended only when both counts are positive, so a label with
            // one count never gets a dangling joiner.
            var hasBoth = week > 0 && dayOfWeek > 0;
            var builder = new StringBuilder(ResourceStrings.LookupText(193882));
            // Counts of one and of more than one pick different entries, and the plural one is
            // formatted with the count; zero or negative appends nothing. For example, week 3 and
            // dayOfWeek 0 appends only the week entry formatted with 3 before the fixed tail.
            if (week == 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193899));
            }

            if (week > 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193916), week);
            }

            if (hasBoth)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193939));
            }

            if (dayOfWeek == 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193950));
            }

            if (dayOfWeek > 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193965), dayOfWeek);
            }

            // The tail entries and line breaks are appended whatever the counts are.
            builder.AppendFormat(ResourceStrings.LookupText(193986));
            builder.AppendLine();
            builder.AppendFormat(ResourceStrings.LookupText(194033));
            builder.AppendFormat(ResourceStrings.LookupText(194167));
            builder.AppendLine();
            return builder.ToString();
        }

        /// <summary>
        ///     Builds the label text for the given counts, headed by the first count.
        /// </summary>
        /// <param name="week">The count shown in the heading.</param>
        /// <param name="dayOfWeek">The second count.</param>
        /// <param name="hourOfDay">The third count.</param>
        /// <param name="fullWeek">Not used.</param>
        /// <returns>The label text.</returns>
        public static string BuildCountLabel(int week, int dayOfWeek, int hourOfDay, bool fullWeek)
        {
            // This overload's joiner depends on the second and third counts, because the first
            // count only fills the heading.
            var hasBoth = dayOfWeek > 0 && hourOfDay > 0;
            // The heading is formatted with week even when it is zero, unlike the conditional
            // pieces below.
            var builder = new StringBuilder(string.Format(ResourceStrings.LookupText(194264), week));
            if (dayOfWeek == 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193899));
            }

            if (dayOfWeek > 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193916), dayOfWeek);
            }

            if (hasBoth)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193939));
            }

            if (hourOfDay == 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193950));
            }

            if (hourOfDay > 1)
            {
                builder.AppendFormat(ResourceStrings.LookupText(193965), hourOfDay);
            }

            builder.AppendFormat(ResourceStrings.LookupText(193986));
            builder.AppendLine();
            builder.AppendFormat(ResourceStrings.LookupText(194033));
            // The tail uses different entries from the three-argument overload after the shared
            // entry.
            builder.AppendFormat(ResourceStrings.LookupText(194398));
            builder.AppendFormat(ResourceStrings.LookupText(194546));
            builder.AppendLine();
            return builder.ToString();
        }

        /// <summary>Builds the label text shown when there is nothing to count.</summary>
        /// <returns>The label text.</returns>
        public static string BuildEmptyLabel()
        {
            // Three entries joined by line breaks, with no trailing line break, unlike the count
            // labels.
            var builder = new StringBuilder(ResourceStrings.LookupText(194651));
            builder.AppendLine("");
            builder.Append(ResourceStrings.LookupText(194742));
            builder.Append("");
            builder.AppendLine();
            builder.Append(ResourceStrings.LookupText(194789));
            return builder.ToString();
        }

        /// <summary>Compares markets by their market id.</summary>
        private sealed class MarketIdComparer : IEqualityComparer<ViewMarket>
        {
            public bool Equals(ViewMarket x, ViewMarket y)
            {
                // Returns false when either side is null, including when both are.
                if (x != null && y != null)
                {
                    return y.MarketId == x.MarketId;
                }

                return false;
            }

            public int GetHashCode(ViewMarket obj)
            {
                // The hash uses only MarketId, matching Equals, so markets with equal ids land in
                // the same bucket.
                return obj.MarketId.GetHashCode();
            }
        }
    }

    internal static class SortColumnUpdater
    {
        public static void ApplyGridSorting(GridViewModel gridViewModel, XamDataPresenter dataPresenter)
        {
            if (dataPresenter == null)
            {
                throw new ArgumentNullException(nameof(dataPresenter));
            }

            // Only the first field layout's sorting is read; a presenter with no layout leaves the
            // view model untouched.
            var fieldLayout = dataPresenter.FieldLayouts.FirstOrDefault();
            if (fieldLayout == null)
            {
                return;
            }

            var sortedFields = fieldLayout.SortedFields;
            if (sortedFields == null)
            {
                return;
            }

            // The Select index becomes the priority, so the first sorted field gets 0, the second
            // 1, and so on.
            var sortList = sortedFields
                .Select((f, nPriority) => new ColumnDescriptor(f.Direction, f.FieldName, nPriority)).ToList();
            // A null view model is tolerated, whereas a null data presenter throws above.
            if (gridViewModel != null)
            {
                gridViewModel.UpdateSortColumns(sortList);
            }
        }
    }
}
