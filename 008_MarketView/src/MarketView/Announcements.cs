/*
 * Turns a sequence of announcements into one HTML string built from resource-string fragments.
 * Build walks the list and writes two rows per item: a header row carrying its encoded license
 * names, then a text row. Both rows go through WriteRow, which adds the date and hands the body to
 * WriteText. Part text is HTML-encoded, then run through the escape and token tables before it is
 * placed inside anchors or styled spans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ModelView.ViewModels;

namespace MarketView
{
    internal sealed class AnnouncementFormatter {

        public static class Tokens {
            public static readonly string Key = ResourceStrings.Lookup(203351);
        }

        static readonly string _tagHtmlParPostEnd = ResourceStrings.Lookup(74559);
        static readonly string _tagHtmlIsStarted = ResourceStrings.Lookup(74674);
        static readonly string _tagHtmlIsFinished = ResourceStrings.Lookup(79666);
        static readonly string _tagHtmlStyleNewsText = ResourceStrings.Lookup(92088);
        static readonly string _tagHtmlHeaderStart = ResourceStrings.Lookup(92183);
        static readonly string _tagHtmlRowEnd = ResourceStrings.Lookup(92286);
        static readonly string _tagHtmlStyleNews = ResourceStrings.Lookup(92313);
        static readonly string _tagHtmlDateStart = ResourceStrings.Lookup(92348);
        static readonly string _tagHtmlAnchorIsStarted = ResourceStrings.Lookup(92478);
        static readonly string _tagHtmlAnchorIsFinished = ResourceStrings.Lookup(92577);
        static readonly string _tagHtmlAnchorText = ResourceStrings.Lookup(92602);
        
        /// <summary>
        /// Result is set only after the loop finishes. An empty list still yields the opening and
        /// closing tags, and Result stays null until Build has run.
        /// </summary>
        public void Build(IEnumerable<Announcement> list) {
            var sb = new StringBuilder(_tagHtmlIsStarted);
            foreach (var item in list) {
                // Each license name is HTML-encoded before joining, so a null Licenses array makes
                // Select throw.
                var licenses = string.Join(ResourceStrings.Lookup(1125), item.Licenses.Select(l => WebUtility.HtmlEncode(l)));
                // The header row puts the license list in front of the row, so each announcement
                // produces two rows that share the same date and text.
                WriteHeader(sb, item, _tagHtmlHeaderStart + ResourceStrings.Lookup(74493) + licenses + ResourceStrings.Lookup(74502));
                WriteRow(sb, item, _tagHtmlStyleNewsText);
            }
            sb.Append(_tagHtmlIsFinished);
            Result = sb.ToString();
        }
        public string Result { get; private set; }

        void WriteRow(StringBuilder sb, Announcement item, string rowStart) {
            sb.Append(rowStart);
            var dateFormat = _tagHtmlDateStart;
            var textStyle = ResourceStrings.Lookup(74509);
            // ToUniversalTime leaves a Utc-kind value unchanged but treats an Unspecified kind as
            // local time and shifts it.
            var date = item.DateUtc.ToUniversalTime();
            // The date format string takes the text style as argument 0 and the formatted date as
            // argument 1.
            var dateTag = string.Format(dateFormat, textStyle, date.ToString(ResourceStrings.Lookup(74534)));
            sb.Append(dateTag).AppendFormat(_tagHtmlStyleNews, ResourceStrings.Lookup(3682));
            WriteText(sb, item);
            sb.Append(_tagHtmlRowEnd);
        }
        void WriteHeader(StringBuilder sb, Announcement item, string header) {
            WriteRow(sb, item, header);
        }

        /// <summary>
        /// Unescaping first keeps sequences that are already escaped from being escaped a second
        /// time.
        /// </summary>
        public static string Escape(string text) {
            var result = Unescape(text);
            foreach (var pair in pairsEscapes) {
                result = result.Replace(pair.Key, pair.Value);
            }
            return result;
        }
        public static string Unescape(string text) {
            var result = text;
            foreach (var pair in pairsEscapes) {
                result = result.Replace(pair.Value, pair.Key);
            }
            return result;
        }
        /// <summary>
        /// Expects HTML-encoded input. It applies the escape table, then swaps the internal tokens,
        /// one of which is removed entirely.
        /// </summary>
        static string EncodeAll(string text) {
            var result = Escape(text);
            foreach (var pair in pairsInternal) {
                result = result.Replace(pair.Key, pair.Value);
            }
            return result;
        }
        static void WriteText(StringBuilder sb, Announcement item) {
            var linkHref = WebUtility.HtmlEncode(item.ContentLink.ToString());
            var parts = item.Content;
            // If at least one part is a Link, every part is written separately in order; otherwise
            // the whole content becomes a single anchor.
            var hasLinked = parts.Any(p => p.Style == PartStyle.Link);
            if (hasLinked) {
                PartStyle? partPrevStyle = null;
                foreach (var block in item.Content) {
                    var partStyle = block.Style;
                    var partText = EncodeAll(WebUtility.HtmlEncode(block.Text));
                    if (block.Style == PartStyle.Link) {
                        // Every Link part anchors to the same item-level ContentLink.
                        sb.AppendFormat(_tagHtmlAnchorIsStarted, linkHref).AppendFormat(_tagHtmlAnchorText, partText).Append(_tagHtmlAnchorIsFinished);
                    }
                    else {
                        sb.AppendFormat(_tagHtmlStyleNews, partText);
                    }
                    // A paragraph end follows a part only when that part repeats the previous
                    // part's style, for example two plain parts in a row; the first part never
                    // gets one.
                    if (partPrevStyle != null) {
                        if (block.Style == partPrevStyle) {
                            sb.Append(_tagHtmlParPostEnd);
                        }
                    }
                    partPrevStyle = partStyle;
                }
                return;
            }
            // The content is flattened to plain text by StoryEx.AsText, then encoded the same way
            // as individual parts.
            var caption = EncodeAll(WebUtility.HtmlEncode(StoryEx.AsText(item.Content)));
            sb.AppendFormat(_tagHtmlAnchorIsStarted, linkHref).AppendFormat(_tagHtmlAnchorText, caption).Append(_tagHtmlAnchorIsFinished);
        }

        /// <summary>
        /// ToDictionary throws on duplicate keys, so each source string must appear once, although
        /// several sources share one replacement.
        /// </summary>
        static Dictionary<string, string> pairsEscapes = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>(ResourceStrings.Lookup(74584), ResourceStrings.Lookup(74587)),
            new KeyValuePair<string, string>(ResourceStrings.Lookup(7396), ResourceStrings.Lookup(74598)),
            new KeyValuePair<string, string>(ResourceStrings.Lookup(74611), ResourceStrings.Lookup(74614)),
            new KeyValuePair<string, string>(ResourceStrings.Lookup(74623), ResourceStrings.Lookup(74626)),
            new KeyValuePair<string, string>(ResourceStrings.Lookup(4963), ResourceStrings.Lookup(74635)),
            new KeyValuePair<string, string>(ResourceStrings.Lookup(74646), ResourceStrings.Lookup(74635)),
            new KeyValuePair<string, string>(ResourceStrings.Lookup(74649), ResourceStrings.Lookup(74635)),
        }.ToDictionary(pair => pair.Key, pair => pair.Value);
        /// <summary>
        /// Applied only by EncodeAll, after Escape.
        /// </summary>
        static Dictionary<string, string> pairsInternal = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>(ResourceStrings.Lookup(74652), string.Empty),
            new KeyValuePair<string, string>(Tokens.Key, ResourceStrings.Lookup(74655)),
        }.ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    internal sealed class LicenseEntry
    {
        public String Name { set; get; }
        public String Abbreviation { set; get; }
    }
}
