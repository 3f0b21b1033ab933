/*
 * Holds announcements and filters which ones are shown. Editors see items matching the permissions
 * given to SetUserPermissions. In admin-only mode only items tagged NonePermission show. Otherwise
 * untagged items always show, and tagged ones show when a tag other than NonePermission is shared
 * with the client permissions.
 */
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;
using CleanMachine = ModelView.Properties.Settings;
using AppContext = ModelView.Models.ApplicationContext;
namespace MarketView
{
    using static AnnouncementConstants;

    sealed class AnnouncementList : ObservableViewModel
    {
        private readonly List<AnnouncementData> items;
        private List<string> userPermissions = new List<string>();

        public AnnouncementList(IEnumerable<AnnouncementData> announcements) =>
            items = announcements.ToList();

        public IEnumerable<AnnouncementData> AllItems => items;

        /// <summary>
        /// With includeRead false only items still marked new remain. The result is copied to a
        /// list, so later changes to read flags need a new call.
        /// </summary>
        public IEnumerable<AnnouncementData> GetVisibleItems(bool includeRead = true) =>
            items
                .Where(item => IsVisible(item) && (item.IsNew | includeRead))
                .ToList();

        public IEnumerable<AnnouncementData> ShownClientItems =>
            GetVisibleItems(CleanMachine.Default.AnnouncementReadOptionSelected == ResourceStrings.LookupText(94826));

        public void SetUserPermissions(IEnumerable<string> permissions)
        {
            // A null argument falls back to the shared DefaultPermissions list instead of a new
            // one.
            userPermissions = permissions?.ToList() ?? DefaultPermissions;
            OnPropertyChangedEx(new[] { nameof(ShownClientItems) });
        }

        private bool IsVisible(AnnouncementData announcement)
        {
            if (AppContext.Instance.UserCanEditAnnouncements)
                return MatchesUserPermissions(announcement);

            if (SecurityUtility.IsAdminOnlyAnnouncement())
                return announcement.Permissions.Contains(NonePermission);

            // Example: an item tagged Admin and Staff gives the server list Staff. A client
            // holding Staff shares it, so the item shows.
            var serverPermissions = announcement.Permissions.Where(p => p != NonePermission).ToList();
            var clientPermissions = StartPageViewModel.Instance?.ClientAnnouncementPermissions ?? DefaultPermissions;
            return !announcement.Permissions.IsNone() ? clientPermissions.Intersect(serverPermissions).IsAny() : true;
        }

        private bool MatchesUserPermissions(AnnouncementData announcement)
        {
            // A user with no permissions sees only announcements that carry none.
            if (userPermissions.IsNone())
                return announcement.Permissions.IsNone();
            return userPermissions.Intersect(announcement.Permissions).IsAny();
        }

    }
}
