/*
 * Keeps process-wide caches of themes and of complex markets keyed by a short, each fetched once
 * from the non-volatile data store on first use and never reset in this class. Market lookups call
 * EnsureMarketsLoaded first, then either return a new name-sorted list for one key or scan all
 * keys for a group id. Two synthetic groups with negative ids are built fresh on each read, and
 * IsDefaultGroup compares against the first.
 */
using System.Collections.Generic;

using System.Linq;
using ModelView.Models;
using Utility.Helpers;

namespace MarketView
{
    internal static class MarketCatalog
    {
        private static List<DataModel.Theme> themes;
        /// <summary>
        /// Null until EnsureMarketsLoaded runs, so every reader must call it first.
        /// </summary>
        private static Dictionary<short, List<DataModel.ComplexMarket>> complexMarkets;
        internal static int DefaultGroupId = -2;
        internal static string PrimaryGroupName = ResourceStrings.Lookup(121591);
        internal static string SecondaryGroupName = ResourceStrings.Lookup(121604);

        internal static DataModel.Group BasicGroup
        {
            get
            {
                // A new Group is built on each read, so edits to one instance never reach later
                // reads.
                DataModel.Group basicGroup = new DataModel.Group();
                basicGroup.Id = DefaultGroupId;
                basicGroup.Name = PrimaryGroupName;
                basicGroup.Description = SecondaryGroupName;
                basicGroup.GroupType = Shared.GroupType.Generic;
                return basicGroup;
            }
        }

        internal static int ThemeGroupId = -3;

        /// <summary>
        /// The group the market themes are listed under (ThemeCategoryType); like BasicGroup, a
        /// group of its own, built on every read.
        /// </summary>
        internal static DataModel.Group ThemeCategoryName
        {
            get
            {
                DataModel.Group themeGroup = new DataModel.Group();
                themeGroup.Id = ThemeGroupId;
                themeGroup.GroupType = Shared.GroupType.Generic;
                return themeGroup;
            }
        }

        internal static List<DataModel.Theme> Themes
        {
            get
            {
                // If the store returns null, the next read queries it again.
                if (themes == null)
                {
                    themes = BusinessServer.DataMgr.Instance.NonVolatileData.GetAllThemes();
                }
                return themes;
            }
        }
        /// <summary>
        /// An unknown key gives a new empty list; a known key gives a new list sorted by
        /// MarketName, leaving the cached list's order untouched, e.g. names B, A come back as A,
        /// B.
        /// </summary>
        internal static List<DataModel.ComplexMarket> GetMarketsByKey(short key)
        {
            EnsureMarketsLoaded();
            if (!complexMarkets.ContainsKey(key))
            {
                return new List<DataModel.ComplexMarket>();
            }
            else
            {
                return Enumerable.ToList(
                    Enumerable.OrderBy(
                    complexMarkets[key], new System.Func<DataModel.ComplexMarket, string>(
                        (market) => market.MarketName
                    )
                    )
                );
            }
        }
        private static void EnsureMarketsLoaded()
        {
            if (complexMarkets == null)
            {
                complexMarkets = BusinessServer.DataMgr.Instance.NonVolatileData.GetAllMarketsByTheme();
            }
        }

        public static bool HasMarketForGroup(long groupId)
        {
            EnsureMarketsLoaded();
            // True as soon as any market under any key has this GroupId; false when the dictionary
            // is empty.
            return Enumerable.Any<short>(complexMarkets.Keys, new System.Func<short, bool>((key) => {
                    List<DataModel.ComplexMarket> markets = complexMarkets[key];
                    return Utility.Helpers.LinqHelper.IsAny<DataModel.ComplexMarket>(markets,
                        (market) => market.GroupId == groupId);
                })) ;
        }

        internal static bool AreThemesEnabled()
        {
            return ModelView.Models.ApplicationContext.Instance.EnableThemes;
        }

        internal static bool IsDefaultGroup(long id)
        {
            // DefaultGroupId is a writable static, so this matches -2 only while that field is
            // unchanged.
            return BasicGroup.Id == id;
        }
    }
}
