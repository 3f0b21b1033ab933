/*
 * Turns a XAML string into Story objects. Read picks the FlowDocument elements whose x:Key is
 * "OldFeed" or "NewFeed", depending on the legacy flag, and yields one Story per document.
 * ParseFlowDocument fills each Story in three parts: permissions from a leading comment, a date
 * from paragraph values, and content as an ordered list of Normal and Link parts. Text builds up
 * in one StringBuilder, and Append turns it into a part and resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ModelView.ViewModels
{
    public class StartPageReader
    {
        private readonly string _xaml;

        public StartPageReader(string xaml)
        {
            _xaml = xaml;
        }

        /// <summary>
        /// This is an iterator, so the XAML is parsed only when the result is enumerated, and
        /// parsed again on each new enumeration.
        /// </summary>
        public IEnumerable<Story> Read(bool legacy)
        {
            var xdoc = XDocument.Parse(_xaml);
            var resource = xdoc.Descendants("{http://schemas.microsoft.com/winfx/2006/xaml/presentation}FlowDocument").
                                Where(x => x.Attribute(XName.Get("{http://schemas.microsoft.com/winfx/2006/xaml}Key"))?.Value == (legacy ? "OldFeed" : "NewFeed"));
            foreach (var flowdocument in resource)
            {
                Story story = new Story();
                ParseFlowDocument(story, flowdocument);

                yield return story;
            }
        }

        static void ParseFlowDocument(Story story, XElement flowDocument)
        {
            // These are the defaults a Story keeps when no paragraph gives a date and no hyperlink
            // is found.
            story.DateUtc = DateTime.UtcNow;
            story.ContentLink = new Uri(Story.DefaultLink);

            // Permissions are read only when the FlowDocument's first node is a comment. For
            // example, "a###b" yields ["a","b"], and any other case yields an empty array.
            story.Permissions = ParsePermissions(flowDocument.FirstNode as XComment).ToArray();

            StringBuilder buffer = new StringBuilder();
            List<ContentPart> parts = new List<ContentPart>();
            foreach (var descendant in flowDocument.Descendants())
            {
                if (descendant.Name == XName.Get("{http://schemas.microsoft.com/winfx/2006/xaml/presentation}Paragraph"))
                {
                    // A "date" attribute takes priority over the paragraph's text. Every value
                    // that parses replaces DateUtc, so the last parsable paragraph decides the
                    // date.
                    var date = descendant.Attribute(XName.Get("date"))?.Value ?? descendant.Value;
                    if (DateTime.TryParse(date, out var created))
                    {
                        story.DateUtc = created.ToUniversalTime();
                    }
                    else
                    {
                        // Text that isn't a date becomes content. The literal "current" can also
                        // take its date from an "updated" attribute.
                        buffer.Append(date);
                        if (string.Equals(date, "current"))
                        {
                            var attribute = descendant.Attribute(XName.Get("updated"));
                            if (attribute != null)
                            {
                                if (DateTime.TryParse(attribute.Value, out var updated))
                                {
                                    story.DateUtc = updated.ToUniversalTime();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Before each non-paragraph element, any pending text is saved as a Normal
                    // part. This keeps text and hyperlinks in document order.
                    buffer = Append(parts, buffer.ToString(), PartStyle.Normal);

                    if (descendant.Name == XName.Get("{http://schemas.microsoft.com/winfx/2006/xaml/presentation}Hyperlink"))
                    {
                        string text = ParseHyperlink(story, descendant);

                        buffer = Append(parts, text, PartStyle.Link);
                    }
                }
            }
            // Saves whatever text is left after the last element.
            buffer = Append(parts, buffer.ToString(), PartStyle.Normal);

            story.Content = parts.ToArray();
        }

        static IEnumerable<string> ParsePermissions(XComment value)
        {
            return value?.Value?.Split(new[] { "###" }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
        }

        /// <summary>
        /// Adds a part only when the text is not empty. It always returns a new builder, so callers
        /// reset their buffer by assigning the result.
        /// </summary>
        static StringBuilder Append(List<ContentPart> parts, string value, PartStyle style)
        {
            if (value.Length > 0)
            {
                parts.Add(new ContentPart { Style = style, Text = value });
            }
            return new StringBuilder();
        }

        /// <summary>
        /// Each call overwrites ContentLink, so the last hyperlink in the document sets the link.
        /// The link text joins the "date" attributes of the paragraphs inside the hyperlink.
        /// </summary>
        static string ParseHyperlink(Story story, XElement hyperlink)
        {
            try
            {
                story.ContentLink = new Uri(hyperlink.Attribute(XName.Get("NavigateUri")).Value);
            }
            catch (UriFormatException)
            {
                story.ContentLink = new Uri(Story.DefaultLink);
            }

            var text = new StringBuilder();
            foreach (var element in hyperlink.Descendants(XName.Get("{http://schemas.microsoft.com/winfx/2006/xaml/presentation}Paragraph")))
            {
                var value = element.Attribute(XName.Get("date")).Value;
                text.Append(value);
            }
            return text.ToString();
        }
    }
}
