/*
 * Helpers that sort chart indicators and their items by comparing abbreviations with looked-up
 * resource strings, parse and reorder composite indicator keys, build visibility bindings for
 * accuracy labels, and find indicators through the shared IndicatorCollectionViewModel singleton.
 * GetPrimaryValue and FormatParsedKey both parse keys through SplitIndicatorKey. The class keeps
 * no state of its own, so every indicator search reflects whatever the singleton collection holds
 * at call time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Utility;
using DataModel;
using ModelView;
using ModelView.Models;
using ModelView.ViewModels;

namespace MarketView
{
    internal static class IndicatorHelpers
    {
        /// <summary>
        /// Placed before both tag2 and the suffix when FormatParsedKey rebuilds a key.
        /// </summary>
        private const string TagPrefix = "`";
        /// <summary>
        /// Joins an item abbreviation to its parent indicator's tag in GetQualifiedAbbreviation.
        /// </summary>
        private const string TagDelimiter = ":";

        /// <summary>
        /// A chart has an active gauge while one of its gauge indicators shows an item's line.
        /// </summary>
        internal static bool HasActiveGauge(this DataModel.Chart chart)
        {
            // When GetLine returns null, the null-conditional makes the comparison with true
            // false, so an item without a line counts as not visible.
            return chart.GetIndicators().Where(i => i.HasGauge())
                .Any(i => i.GetIndicatorItems().Any(item => chart.GetLine(i.FullAbbreviation(item))?.IsVisible == true));
        }

        /// <summary>
        /// Returns tag1, the text before any ':' or '`'; for example "ABC:5`x" gives "ABC". Only a
        /// null input gives null.
        /// </summary>
        public static string GetPrimaryValue(this string s)
        {
            string tag1, tag2, suffix;
            return SplitIndicatorKey(s, out tag1, out tag2, out suffix) ? tag1 : null;
        }
        /// <summary>
        /// Splits "{tag1}:{tag2}`{suffix}" into its parts; tag2 and suffix are optional.
        /// </summary>
        public static bool SplitIndicatorKey(string instr, out string tag1, out string tag2, out string suffix)
        {
            const char iDelimiter = ':';
            const char tagPrefix = '`';
            bool aResult = false;
            suffix = null; tag1 = null; tag2 = null;
            if (instr != null)
            {
                string aString = instr;

                // The suffix is cut off first, so a ':' inside it stays in the suffix: "A:B`c:d"
                // yields suffix "c:d", tag2 "B" and tag1 "A".
                int aIndex = aString.IndexOf(tagPrefix);
                if (aIndex >= 0)
                {
                    suffix = aString.Substring(aIndex + 1);
                    aString = aString.Substring(0, aIndex);
                }
                aIndex = aString.IndexOf(iDelimiter);
                // Only the first ':' splits, so "A:B:C" gives tag2 "B:C". An index of 0 is
                // skipped, so ":B" leaves tag1 as ":B" and tag2 null.
                if (aIndex > 0)
                {
                    tag2 = aString.Substring(aIndex + 1);
                    aString = aString.Substring(0, aIndex);
                }
                tag1 = aString;

                // Any non-null input succeeds, and an empty string yields an empty tag1.
                aResult = true;
            }
            return aResult;
        }
        /// <summary>
        /// Moves the suffix ahead of tag2 and puts a backtick before each: "ABC:5`x" becomes
        /// "ABC`x`5". A null input comes back unchanged.
        /// </summary>
        public static string FormatParsedKey(string instr)
        {
            string tag1, tag2, suffix;
            string output = instr;
            if (SplitIndicatorKey(instr, out tag1, out tag2, out suffix))
            {
                string anOutputTag2 = tag2 == null ? "" : TagPrefix + tag2;
                string anOutputSuffix = suffix == null ? "" : TagPrefix + suffix;

                output = tag1 + anOutputSuffix + anOutputTag2;
            }
            return output;
        }
        public static string GetQualifiedAbbreviation(this ViewIndicatorItem vii)
        {
            string baseString = vii.Abbreviation;
            // Without a parent or a parent tag the plain abbreviation is returned; otherwise the
            // tag is appended after ':', so abbreviation "MA" with tag 3 gives "MA:3".
            if (vii.Parent == null || vii.Parent.Indicator.Tag == null)
            {
                return baseString;
            }
            return baseString + TagDelimiter + vii.Parent.Indicator.Tag.ToString();
        }

        /// <summary>
        /// Titles use the indicator's full abbreviation and labels its base abbreviation for the
        /// same item.
        /// </summary>
        internal static string GetItemTitle(ViewIndicator vi, IndicatorItem indicatorItem)
        {
            return vi.Indicator.FullAbbreviation(indicatorItem);
        }
        internal static string GetItemLabel(ViewIndicator vi, IndicatorItem indicatorItem)
        {
            return vi.Indicator.BaseAbbreviation(indicatorItem);
        }
        internal static string GetItemTitle(ViewIndicator vi, string key)
        {
            return vi.Indicator.FullAbbreviation(key);
        }

        internal static Binding CreateBinding(IChartIndicator vi)
        {
            // Binds one way to the indicator's ShowAccuracyLabel: true gives Visible and false
            // gives Collapsed.
            Binding ret = new Binding()
            {
                Path = new PropertyPath("ShowAccuracyLabel"),
                Converter = new BooleanToVisibilityConverter(),
                Mode = BindingMode.OneWay,
                Source = vi
            };
            return ret;
        }
        internal static Binding CreateConvertedBinding(IChartIndicator vi)
        {
            Binding ret = new Binding()
            {
                Path = new PropertyPath("ShowAccuracyLabel"),
                Converter = new Utility.Wpf.RuntimeConverter(new Func<object, CultureInfo, object>((value, culture) =>
                {
                    // Unlike CreateBinding, a null ShowAccuracyLabel is treated as true here, so
                    // the label stays Visible until the value is set.
                    bool? showLabel = (bool?)value;
                    return (showLabel.HasValue ? showLabel.GetValueOrDefault() : true)
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }), null),
                Mode = BindingMode.OneWay,
                Source = vi
            };
            return ret;
        }

        /// <summary>
        /// The ?. lets a null indicator be passed to these checks without throwing; each one
        /// compares BaseAbbreviation with one or two resource lookups.
        /// </summary>
        internal static bool IsPrimaryBase(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(106650); }
        internal static bool IsPrimaryOrSecondaryBase(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(195776) || vi?.BaseAbbreviation == ResourceStrings.Lookup(156281); }
        internal static bool IsTertiaryBase(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(195779); }
        internal static bool IsQuaternaryBase(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(195800); }

        public static bool IsBaseCodeOne(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(134869); }
        public static bool IsBaseCodeTwo(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(135829); }
        public static bool IsBaseCodeThree(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(145546); }
        public static bool IsBaseCodeFour(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(136783); }
        public static bool IsBaseCodeFive(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(195843); }
        public static bool IsBaseCodeSix(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(195868); }

        /// <summary>
        /// Same pattern as the indicator checks, but tests an item's BaseAbbreviation against
        /// either of two lookups.
        /// </summary>
        public static bool IsItemPrimaryOrSecondary(this ViewIndicatorItem vii) { return vii?.BaseAbbreviation == ResourceStrings.Lookup(155869) || vii?.BaseAbbreviation == ResourceStrings.Lookup(155920); }

        public static bool IsBaseCodeSeven(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(144698); }
        public static bool IsBaseCodeEight(this ViewIndicator vi) { return vi?.BaseAbbreviation == ResourceStrings.Lookup(195889); }

        /// <summary>
        /// Tests Abbreviation rather than BaseAbbreviation and returns true on an exact match with
        /// any of the three lookups. vi must not be null.
        /// </summary>
        internal static bool IsNotExcludedBase(ViewIndicator vi)
        {
            return string.Compare(ResourceStrings.Lookup(195896), vi.Abbreviation) == 0
                || string.Compare(ResourceStrings.Lookup(195901), vi.Abbreviation) == 0
                || string.Compare(ResourceStrings.Lookup(195930), vi.Abbreviation) == 0;
        }
        /// <summary>
        /// True only when BaseAbbreviation equals the single lookup.
        /// </summary>
        internal static bool IsNotSpecialBase(ViewIndicator vi)
        {
            return string.Compare(ResourceStrings.Lookup(195943), vi.BaseAbbreviation) == 0;
        }
        /// <summary>
        /// Abbreviation must be non-null, because StartsWith and Contains are called on it
        /// directly.
        /// </summary>
        internal static bool IsItemStartingAndNotContaining(ViewIndicatorItem vii)
        {
            return vii.Abbreviation.StartsWith(ResourceStrings.Lookup(73103))
                && !vii.Abbreviation.Contains(ResourceStrings.Lookup(160613));
        }
        /// <summary>
        /// Passes if the abbreviation contains either lookup string anywhere, not only as an exact
        /// match.
        /// </summary>
        internal static bool IsIndicatorAllowed(ViewIndicator vi)
        {
            return vi.Abbreviation.Contains(ResourceStrings.Lookup(165323))
                || vi.Abbreviation.Contains(ResourceStrings.Lookup(165278));
        }
        /// <summary>
        /// Same containment test as IsIndicatorAllowed, applied to an item.
        /// </summary>
        internal static bool IsItemAllowed(ViewIndicatorItem vii)
        {
            return vii.Abbreviation.Contains(ResourceStrings.Lookup(165323))
                || vii.Abbreviation.Contains(ResourceStrings.Lookup(165278));
        }
        internal static bool IsAiCoreItem(ViewIndicatorItem vii)
        {
            // Needs a non-null Parent and reports the parent's AI-core state, not the item's own.
            return vii.Parent.IsAICore();
        }
        internal static bool IsSupportedItemCode(ViewIndicatorItem vii)
        {
            string abbr = vii.Abbreviation;
            // A null abbreviation exits early, so items without one are never supported.
            if (abbr == null)
            {
                return false;
            }
            return abbr == ResourceStrings.Lookup(195970)
                || abbr == ResourceStrings.Lookup(195991)
                || abbr == ResourceStrings.Lookup(93674)
                || abbr == ResourceStrings.Lookup(196054)
                || abbr == ResourceStrings.Lookup(196012)
                || abbr == ResourceStrings.Lookup(196037)
                || abbr == ResourceStrings.Lookup(196069);
        }
        internal static bool IsSpecialItem(ViewIndicatorItem vii)
        {
            string abbr = vii.Abbreviation;
            if (abbr == ResourceStrings.Lookup(97933) || abbr == ResourceStrings.Lookup(196092))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An indicator with no items returns false.
        /// </summary>
        internal static bool HasItemOfKind(ViewIndicator vi, ViewKind kind)
        {
            return vi.IndicatorItems.Any(x => x.IsValidFor(kind));
        }

        internal static bool IsFirstIndicator(IChartIndicator ci)
        {
            // Unlike the other checks, this comparison ignores case and uses the invariant
            // culture. A null indicator returns false.
            return ci != null && string.Compare(ResourceStrings.Lookup(167015), ci.BaseAbbreviation, StringComparison.InvariantCultureIgnoreCase) == 0;
        }
        internal static bool IsSecondIndicator(IChartIndicator ci)
        {
            return ci != null && string.Compare(ResourceStrings.Lookup(167038), ci.BaseAbbreviation, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        internal static TreeViewIndicator GetTreeIndicator(string abbreviation)
        {
            return IndicatorCollectionViewModel.Instance.GetIndicatorByAbbreviation(abbreviation);
        }
        internal static void ReplaceTreeIndicator(IEnumerable<TreeViewIndicator> TreeViewIndicators, TreeViewIndicator treeViewIndicator)
        {
            // Only the first entry with the same Abbreviation is matched.
            TreeViewIndicator exist = TreeViewIndicators.FirstOrDefault(T => T.Abbreviation == treeViewIndicator.Abbreviation);

            // AcceptChanges runs on the incoming indicator before the match is checked, so it
            // happens even when nothing is replaced.
            treeViewIndicator.AcceptChanges();
            // An unmatched indicator is not added; the collection changes only when an existing
            // entry is overwritten through Copy and then saved.
            if (exist != null)
            {
                exist.Copy(treeViewIndicator);
                IndicatorTreeBuilder.SaveIndicator(exist, true);
            }
        }
        internal static ViewIndicatorItem GetIndicatorItem(string abbreviation)
        {
            // The combined abbreviation is split twice, once to find the owning indicator and once
            // to index its item. An unknown indicator returns null.
            TreeViewIndicator t = IndicatorCollectionViewModel.Instance.GetIndicatorByAbbreviation(abbreviation.AsFullIndicatorAbbreviation());
            return t?[abbreviation.AsIndicatorItemAbbreviation()];
        }
        internal static long GetPrimaryItemHash(ViewIndicator vii)
        {
            // Single throws unless exactly one item's abbreviation contains BaseAbbreviation
            // followed by the lookup suffix; the secondary, tertiary and quaternary versions below
            // follow the same rule with their own suffixes.
            return vii.IndicatorItems.Single(I => I.Abbreviation.Contains(vii.BaseAbbreviation + ResourceStrings.Lookup(195930))).AbbreviationHash;
        }
        internal static long GetSecondaryItemHash(ViewIndicator vii)
        {
            return vii.IndicatorItems.Single(I => I.Abbreviation.Contains(vii.BaseAbbreviation + ResourceStrings.Lookup(214005))).AbbreviationHash;
        }
        internal static long GetTertiaryItemHash(ViewIndicator vii)
        {
            return vii.IndicatorItems.Single(I => I.Abbreviation.Contains(vii.BaseAbbreviation + ResourceStrings.Lookup(224014))).AbbreviationHash;
        }
        internal static long GetQuaternaryItemHash(ViewIndicator vii)
        {
            return vii.IndicatorItems.Single(I => I.Abbreviation.Contains(vii.BaseAbbreviation + ResourceStrings.Lookup(224029))).AbbreviationHash;
        }

        /// <summary>
        /// Searches the singleton collection by owner id together with an item abbreviation.
        /// </summary>
        private static ViewIndicator FindIndicator(long ownerHash, string abbreviation)
        {
            return IndicatorCollectionViewModel.Instance.GetIndicatorById(ownerHash, abbreviation);
        }
        internal static ViewIndicator FindIndicatorFor(IndicatorItem indicatorItem)
        {
            return FindIndicator(indicatorItem.IndicatorId, indicatorItem.Abbreviation);
        }
        internal static string GetAbbreviationFor(IndicatorItem indicatorItem)
        {
            // Returns null when no indicator matches.
            return FindIndicator(indicatorItem.IndicatorId, indicatorItem.Abbreviation)?.Abbreviation;
        }
        internal static string GetItemTitle(IndicatorItem indicatorItem)
        {
            // Returns null when no indicator matches; otherwise it builds the same
            // full-abbreviation title as the ViewIndicator overload.
            return FindIndicator(indicatorItem.IndicatorId, indicatorItem.Abbreviation)?.Indicator.FullAbbreviation(indicatorItem);
        }
    }
}
