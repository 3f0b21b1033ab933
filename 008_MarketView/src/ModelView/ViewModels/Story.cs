/*
 * Plain story data. GetHash derives an identity from the date and the joined part texts, which
 * AnnouncementData compares against read hashes.
 */
using System;
using System.Linq;
using Utility.Helpers;

namespace ModelView.ViewModels
{
    public class Story
    {
        public static readonly string DefaultLink = "https://pathfinder.dev/news/";

        public DateTime DateUtc { get; set; }

        public Uri ContentLink { get; set; }

        public ContentPart[] Content { get; set; }

        public string[] Permissions { get; set; }

        /// <summary>
        /// Null Content hashes as the date alone. ContentLink and Permissions are not hashed, so
        /// changing them keeps the read state.
        /// </summary>
        public string GetHash() =>
            string.Concat(
                DateUtc,
                Content.EmptyIfNull().Select(part => part.Text).Join(" ")
            ).Md5Hash();
    }
}
