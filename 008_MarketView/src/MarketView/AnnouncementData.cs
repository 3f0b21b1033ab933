/*
 * Turns a Story into the display model for one announcement. Create marks the item new when the
 * story's hash is not among the read hashes, converts the date to local time, and splits the
 * flattened content text into a one-line header and an optional tail. MarkAsRead flips that flag,
 * then has the start page update its read state and refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelView.ViewModels;
using Utility.Helpers;

namespace MarketView
{
    using static AnnouncementConstants;

    sealed class AnnouncementData : ObservableViewModel
    {
        private Story story;
        private string contentLink;
        private bool isNew;
        private string header;
        private string tail;
        private string image;
        private DateTime dateUtc;
        private string[] permissions;

        private AnnouncementData() { }

        /// <summary>
        /// readHashes must not be null. Content arrives through AsText, so separate parts are
        /// already joined by ". " before ParseContent splits them on periods again.
        /// </summary>
        public static AnnouncementData Create(Story story, IEnumerable<string> readHashes)
        {
            var item = new AnnouncementData { story = story };
            item.IsNew = !readHashes.Contains(story.GetHash());

            item.DateUtc = story.DateUtc.ToLocalTime();
            item.ContentLink = story.ContentLink.AsUrl();
            item.Permissions = story.Permissions ?? new string[] { };
            ParseContent(story.Content.AsText(), out var headerText, out var tailText, out var withDate);

            // Only the text before the first newline is kept, so a multi-line header is cut to its
            // first line before trimming.
            if (headerText.Contains("\n"))
                headerText = headerText.Substring(0, headerText.IndexOf('\n'));
            item.Header = headerText.Trim();

            // With no tail the method returns early and Tail stays null rather than empty.
            if (tailText == "")
                return item;

            // The tail gets a local-date prefix unless ParseContent saw two leading spaces after
            // the first period.
            if (withDate)
            {
                var date = story.DateUtc.ToLocalTime().GetDateStringWithUnits();
                item.Tail = date + ", description - " + tailText;
            }
            else
                item.Tail = tailText;

            return item;
        }

        static void ParseContent(
            string text,
            out string header,
            out string tail,
            out bool withDate
            )
        {
            // Example: "Update. New build. - see notes" gives header "Update.  New build" and tail
            // "- see notes". The kept part keeps its leading space, and the third part starts with
            // '-' rather than a letter or digit.
            var parts = text.Split('.');
            header = parts.First();
            tail = "";
            withDate = true;
            var rest = parts.Skip(1).ToArray();

            for (var i = 0; i < rest.Length; i++)
            {
                var part = rest[i];

                // Only the first part after the header is checked: two leading spaces there turn
                // the date prefix off, whether or not that part later joins the header.
                if (i == 0 && part.FirstOrDefault() == ' ' && part.Skip(1).FirstOrDefault() == ' ')
                    withDate = false;

                var trimmed = part.Trim();

                if (trimmed.Length > 0 && (char.IsLetter(trimmed[0]) || char.IsDigit(trimmed[0])))
                {
                    header += ". " + part;
                }
                else
                {
                    // Everything from the first part that does not start with a letter or digit
                    // goes into the tail, rejoined with ". ". This includes later parts that do
                    // start with letters.
                    tail = string.Join(". ", rest.Skip(i)).Trim();
                    break;
                }
            }
        }

        /// <summary>
        /// The read list is updated before the announcements are refreshed. Passing false marks the
        /// item new again.
        /// </summary>
        public void MarkAsRead(bool read = true)
        {
            IsNew = !read;
            Tally(ResourceStrings.LookupText(94846));
            StartPageViewModel.Instance.UpdateReadAnnouncements();
            StartPageViewModel.Instance.RefreshAnnouncements();
        }

        public string GetStoryHash() => story?.GetHash();

        /// <summary>
        /// Counts a user action in the log.
        /// </summary>
        private static void Tally(string action) => Utility.Logging.Log.Info("Tally {0}", action);

        /// <summary>
        /// A click on the announcement's badge: it is marked read, and the data service is asked
        /// whether a newer version of the program exists, which the upgrade popup then offers
        /// (ApplicationServices' upgrade check). The service has no pre-release channel, so both
        /// kinds of click ask the same.
        /// </summary>
        internal void CheckForNewVersion(bool includePrerelease)
        {
            MarkAsRead();
            ModelView.ApplicationServices.Instance.ShowPopupIfUpgradeIsAvailable();
        }

        public string ContentLink { get => contentLink; private set => contentLink = value; }

        public bool IsNew { get => isNew; private set => isNew = value; }

        public string Header { get => header; private set => header = value; }

        public string Tail { get => tail; private set => tail = value; }

        public string Image { get => image; private set => image = value; }

        public DateTime DateUtc { get => dateUtc; private set => dateUtc = value; }

        public bool HasDate => DateUtc.Year > 2017;

        public string[] Permissions { get => permissions; private set => permissions = value; }
    }
}
