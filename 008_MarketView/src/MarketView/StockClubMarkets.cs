/*
 * Classifies markets from StockLib by the folder part of their license code and gates them on a
 * cached subscription check and on pack dates. The path tests feed both the lazily cached market
 * lists and the eligibility checks, while GetCloseDate turns what is left of an id, after a
 * looked-up text is removed, into a year and month. HasValidSubscription and IsLatestPackDue each
 * compute once under a shared lock and then return the cached answer. IsLatestPackDue also copies
 * StockLib.LatestPackDate into StockLib.LastPackDate, which HasValidSubscription reads when the
 * subscription state is unknown, so the order of their first calls can change the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using DataModel;

using Shared;

namespace MarketView
{
    internal static class StockClubMarkets
    {
        internal const string SpecialStockClubFolder    = @"Special\StockClub";
        internal const string SpecialExStockClubFolder  = @"Special\ExStockClub";
        internal const string SocialStockPackFolder     = @"stockPack\Social";
        internal const string StockPack2018Folder       = @"stockPack\2018";
        internal const string StockClubCandidateName    =@"StockClubCandidate";
        internal const string EnterpriseStockPackFolder = @"stockPack\Enterprise";

        /// <summary>
        /// Stays -1 unless set elsewhere; GetCurrentIC and IsDefaultGroupId both read it, so
        /// changing it changes which group id counts as the default.
        /// </summary>
        internal static int GroupIndex = -1;

        internal static string GroupName = ResourceStrings.Lookup(121570);
        internal static string GroupLabel = ResourceStrings.Lookup(121570);

        private const string USStock = "US Stocks";
        private const string CanadaStock = "Canada Stocks";
        private const string ETF = "ETFs";
        /// <summary>
        /// MarketNames hands out this same mutable list, but IsMatchingMarket compares against the
        /// three constants, so names added here never match a market.
        /// </summary>
        internal static List<string> KnownMarketNameList = new List<string> { USStock, CanadaStock, ETF };

        private static readonly object _lock = new object();

        static List<ComplexMarket> _IndividualMarkets;
        static List<ComplexMarket> _ETFMarkets;
        static List<ComplexMarket> _ComplexMarkets;

        /// <summary>
        /// Null until the first HasValidSubscription call; after that the cached value is returned
        /// without rereading StockLib.
        /// </summary>
        static bool? _hasValidSubscription;
        static bool? _isLatestPackDue;

        /// <summary>
        /// A market matches only if its license code passes IsEligibleCandidate. Stocks are then
        /// matched by group type against the US or Canada text, and ETFs by the ETF text alone; any
        /// other market type never matches.
        /// </summary>
        internal static bool IsMatchingMarket(ComplexMarket market, string marketText)
        {
            if (string.IsNullOrEmpty(market.LicenseCode))
                return false;

            if (!IsEligibleCandidate(market.LicenseCode))
                return false;

            if (market.MarketType == MarketType.Stock)
            {
                if (marketText == USStock)
                    return market.GroupType == GroupType.USStock;

                if (marketText == CanadaStock)
                    return market.GroupType == GroupType.CanadaStocks;

                return false;
            }

            if (market.MarketType == MarketType.ETF)
                return marketText == ETF;

            return false;
        }

        internal static bool IsEligibleCandidate(string id)
        {
            try
            {
                if (string.IsNullOrEmpty(id))
                    return false;

                if (!IsStockClubPath(id))
                    return false;

                if (!HasValidSubscription())
                    return false;

                // Ids without this prefix have already passed the path and subscription checks and
                // are accepted without a date check.
                if (!id.StartsWith(ResourceStrings.Lookup(121054)))
                    return true;

                (bool closeDateFound, int year, int month) = GetCloseDate(id);
                if (!closeDateFound)
                    return false;

                DateTime d = new DateTime(year, month, 1);
                // A pack dated in a future month is accepted only when the feature check passes.
                // For example, a parsed 2030 and 1 gives 1 January 2030, which is later than now,
                // so the feature license decides.
                return (d <= DateTime.Now || Slps.License.IsFeatureLicensed(ResourceStrings.Lookup(121089)));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ResourceStrings.Lookup(121140));
                return false;
            }
        }

        internal static bool IsStockClubName(string id)
        {
            try
            {
                return id == ResourceStrings.Lookup(121207);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ResourceStrings.Lookup(121244));
                return false;
            }
        }

        internal static Group GetCurrentIC   // property
        {
            get
            {
                // Builds a new Group on every read, so changing the returned object does not
                // change the static fields.
                Group group = new Group();
                group.Id = GroupIndex;
                group.Name = GroupName;
                group.Description = GroupLabel;
                group.GroupType = GroupType.Portfolio;
                return group;
            }
        }
        public static bool IsDefaultGroupId(long currIC)
        {
                return GetCurrentIC.Id == currIC;
        }

        internal static List<string> MarketNames   // read-only property
        {
            get
            {
                return KnownMarketNameList;
            }
        }

        internal static List<ComplexMarket> IndividualMarkets
        {
            get
            {
                // Built on first read and then reused, so markets that StockLib adds later do not
                // appear until _IndividualMarkets is cleared.
                return _IndividualMarkets ??= StockLib.Instance.Markets().Where(a => IsStockClubPath(a.LicenseCode)).ToList();
            }
        }

        internal static List<ComplexMarket> ETFMarkets
        {
            get
            {
                return _ETFMarkets ??= StockLib.Instance.Markets().Where(a => IsEnterprisePath(a.LicenseCode)).ToList();
            }
        }

        public static List<ComplexMarket> Markets
        {
            get
            {
                // Individual markets come first and ETF markets after; the list is cached
                // independently of the two source lists.
                return _ComplexMarkets ??= IndividualMarkets.Concat(ETFMarkets).ToList();
            }
        }

        internal static bool IsStockClubPath(string a)
        {
            // Only the directory part is tested. A code qualifies if that directory starts with
            // the looked-up prefix or equals one of two exact folders.
            string folder = Path.GetDirectoryName(a);
            if (!folder.StartsWith(ResourceStrings.Lookup(121054)))
            {
                if (folder != ResourceStrings.Lookup(121299))
                    return folder == ResourceStrings.Lookup(121328);
            }

            return true;
        }

        internal static bool IsSocialPack(string a)
        {
            return Path.GetDirectoryName(a).StartsWith(ResourceStrings.Lookup(121361));
        }

        internal static bool IsStockClubEligible(string a)
        {
            if (string.IsNullOrEmpty(a))
                return false;

            if (IsStockClubPath(a))
                return true;

            return false;
        }

        /// <summary>
        /// Returns true for the same folders as IsStockClubPath. exactFolder tells the two
        /// exact-match folders apart from the prefix match, and callers treat those two folders
        /// differently.
        /// </summary>
        internal static bool TryGetStockClubPath(string id, out bool exactFolder)
        {
            exactFolder = false;
            string folder = Path.GetDirectoryName(id);
            if (folder.StartsWith(ResourceStrings.Lookup(121054)))
                return true;

            if (folder == ResourceStrings.Lookup(121299) || folder == ResourceStrings.Lookup(121328))
            {
                exactFolder = true;
                return true;
            }

            return false;
        }

        internal static bool IsEnterprisePath(string id)
        {
            return Path.GetDirectoryName(id).StartsWith(ResourceStrings.Lookup(121402));
        }

        internal static DateTime? ParseStockPackMonth(string id)
        {
            try
            {
                (bool result, int year, int month) = GetCloseDate(id);

                if (!result)
                    return null;

                return new DateTime(year, month, 1);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ResourceStrings.Lookup(121441));
                return null;
            }
        }

        /// <summary>
        /// Exact-match folders never count as a monthly pack. Only prefix-matched ids whose parsed
        /// date falls on the first of the current month return true.
        /// </summary>
        internal static bool IsCurrentMonthPack(string id)
        {
            bool exactFolder;
            if (!TryGetStockClubPath(id, out exactFolder) || exactFolder)
                return false;

            DateTime firstDayOfMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            DateTime? packMonth = ParseStockPackMonth(id);
            if (packMonth == null)
                return false;

            return packMonth.Value == firstDayOfMonth;
        }

        internal static bool HasValidSubscription()
        {
            if (_hasValidSubscription.HasValue)
                return _hasValidSubscription.Value;

            // The first check outside the lock lets later calls skip locking once a value is
            // cached.
            object lockObject = _lock;

            bool setLock = false;
            try
            {
                Monitor.Enter(lockObject, ref setLock);
                if (StockLib.IsSubscribed.HasValue)
                {
                    if (StockLib.IsSubscribed.Value)
                    {
                        _hasValidSubscription = true;
                        return true;
                    }

                    // An explicit unsubscribed state also clears the stored last pack date, which
                    // affects IsLatestPackDue if it has not cached its result yet.
                    StockLib.LastPackDate = null;
                    _hasValidSubscription = false;
                    return false;
                }

                // When the subscription state is unknown, a recorded last pack date is taken as
                // proof of subscription.
                _hasValidSubscription = StockLib.LastPackDate.HasValue;
                return _hasValidSubscription.Value;
            }
            finally
            {
                if (setLock)
                    Monitor.Exit(lockObject);
            }
        }

        internal static bool IsLatestPackDue()
        {
            if (_isLatestPackDue.HasValue)
                return _isLatestPackDue.Value;

            object lockObject = _lock;

            bool setLock = false;
            try
            {
                Monitor.Enter(lockObject, ref setLock);
                // Captured before the update below, so the comparison uses the old stored value.
                DateTime? lastPackDate = StockLib.LastPackDate;
                DateTime? latestPackDate = StockLib.LatestPackDate;
                if (latestPackDate.HasValue && latestPackDate != lastPackDate)
                    StockLib.LastPackDate = latestPackDate;

                DateTime today = DateTime.Now.Date;
                // Falls back from the latest date to the last date, then to DateTime.MinValue.
                // With neither date set, the pack always counts as due.
                _isLatestPackDue = today >= (latestPackDate ?? lastPackDate ?? DateTime.MinValue);
                return _isLatestPackDue.Value;
            }
            finally
            {
                if (setLock)
                    Monitor.Exit(lockObject);
            }
        }

        internal static DateTime? EndOfPeriod
        {
            get
            {
                return StockLib.LatestPackDate;
            }
        }

        internal static bool IsStockClubMarket(ComplexMarket market)
        {
            bool exactFolder;
            if (!TryGetStockClubPath(market.LicenseCode, out exactFolder))
                return false;

            // Before the latest pack is due, every club path qualifies. After that, only the two
            // exact folders do, and only if their license code passes the feature check.
            if (!IsLatestPackDue())
                return true;

            if (exactFolder)
                return Slps.License.IsFeatureLicensed(market.LicenseCode);

            return false;
        }

        static (bool success, int year, int month) GetCloseDate(string id)
        {
            // The remainder must be exactly five characters. The first two are the year within
            // 2000 and the last two are the month, while the middle character is skipped; for
            // example, "24x05" gives 2024 and 5.
            var strDate = id.Replace(ResourceStrings.Lookup(121496), string.Empty);

            if (strDate.Length != 5)
            {
                Logger.Error("Close Market Found invalid id " + id);
                return (false, 0, 0);
            }

            var year = 2000 + int.Parse(strDate.Substring(0, 2));
            var month = int.Parse(strDate.Substring(3, 2));

            return (true, year, month);
        }
    }
}
