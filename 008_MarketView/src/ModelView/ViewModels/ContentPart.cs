/*
 * Plain data for one piece of story content: text, style, header flag and optional link.
 */
using System;

namespace ModelView.ViewModels
{
    public class ContentPart
    {
        public bool IsHeader { get;  set; }

        public PartStyle Style { get; set; }

        public string Text { get; set; }

        public Uri HrefUri { get; set; }
    }
}
