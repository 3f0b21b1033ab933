/*
 * Holds the permission strings that announcement visibility compares against. DefaultPermissions
 * is one shared empty list, used wherever no permissions are supplied.
 */
using System.Collections.Generic;

namespace MarketView
{
    static class AnnouncementConstants
    {
        public static readonly List<string> DefaultPermissions = new List<string>();
        public static readonly string NonePermission = "Admin";
        public static readonly string SecondaryPermission = "AdvancedUser";
        public static readonly string FallbackPermission = "Staff";
        public static readonly string LinkPermission = "NormalUser";
    }
}
