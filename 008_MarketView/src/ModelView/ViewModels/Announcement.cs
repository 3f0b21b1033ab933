/*
 * Holds one announcement's timestamp, link, content parts, extended parts and license names for
 * formatting.
 */
using System;

namespace ModelView.ViewModels
{
    public class Announcement {
        
        public DateTime DateUtc { get; set; }
        public Uri ContentLink { get; set; }
        public ContentPart[] Content { get; set; }
        public ContentPart[] ExtendedContent { get; set; }
        public string[] Licenses { get; set; }
        
    }
}
