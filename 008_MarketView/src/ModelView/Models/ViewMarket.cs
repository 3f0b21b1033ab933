/*
 * Wraps one ComplexMarket as a tree node under a ViewCategory. It exposes the market's contracts
 * as ViewSymbol children and uses licence, trial and stock-club checks to decide whether the
 * market is registered, openable, viewable and badged. Construction builds two lists at once:
 * AllSymbols holds every contract and Symbols holds only contracts with data. GetChildren and
 * AddSymbolsCollectionAsync rebuild these lists whenever Symbols is empty. Most answers are
 * computed lazily and cached in nullable fields per instance, while verified lookup signatures
 * live in a static set shared by all instances.
 */
using DataModel;
using MarketView;
using Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Utility.Helpers;
using BusinessServer;
namespace ModelView.Models;

// Represents a market (or more precisely, a DataModel.ComplexMarket). It belongs to a ViewCategory.
internal sealed class ViewMarket : ObservableViewModel, ITreeNode, INotifyPropertyChanged, IViewSymbolMatcher
{
    ComplexMarket complexMarket;
    bool? isTrialCache;
    /// <summary>
    /// Null until IsRegisteredByItself stores a result; ResetRegistrationCache does not clear it.
    /// </summary>
    bool? isRegisteredByItself;
    /// <summary>
    /// CanOpenValue and IsViewableValue stay null until InitViewable fills both together.
    /// </summary>
    public bool? CanOpenValue;
    public bool? IsViewableValue;
    /// <summary>
    /// Backing cache for NewStockClubBadgeText; a null text is not remembered, so BadgeText runs
    /// again on the next read.
    /// </summary>
    public string newStockClubBadgeCache;
    bool? isRegisteredCache;
    readonly ViewCategory viewCategory;
    /// <summary>
    /// symbols holds only contracts with data and is what the tree shows; allSymbols holds every
    /// contract and is used to detect duplicates when adding.
    /// </summary>
    SortableObservableCollection<ViewSymbol> symbols, allSymbols;

    internal ViewMarket(ViewCategory viewCategory, ComplexMarket complexMarket)
        : base()
    {
        // Assigned before InitSymbols runs, because building the symbol lists reads the market.
        this.ComplexMarket = complexMarket;

        // A null category throws ArgumentNullException before any symbols are built.
        _ = this.viewCategory = viewCategory ?? throw new ArgumentNullException(nameof(viewCategory));
        InitSymbols();
    }

    /// <summary>
    /// Signatures that passed CheckSymbolLookup, shared by all instances so each is verified once;
    /// failures are not stored and get rechecked.
    /// </summary>
    static readonly HashSet<string> verifiedSymbolLookups = new HashSet<string>();

    public static ViewMarket Create(long marketId, bool initViewable = false) =>
        Create(DataMgr.Instance.Market(marketId), initViewable);

    // Returns a new ViewMarket given data in the ComplexMarket row.
    public static ViewMarket Create(ComplexMarket market, bool initViewable = false)
    {
        // Each call builds a fresh ViewCategory from the market's primary category rather than
        // reusing an existing tree parent.
        var viewCategory = CreateViewCategory(market.CategoryId);
        var r = new ViewMarket(viewCategory, market);
        // Passing true computes CanOpenValue and IsViewableValue now instead of on first read.
        if (initViewable)
            r.InitViewable();
        return r;
    }

    static ViewCategory CreateViewCategory(long profileCategoryId)
    {
        var viewCategoryType = new ViewCategoryType(MarketManager.Instance.GetGroupByCategoryId(profileCategoryId, false));
        var category = MarketManager.Instance.GetCategoryById(profileCategoryId);
        return new(viewCategoryType, category);
    }

    public string ExchangeSymbol => ComplexMarket.ExchangeSymbol ?? "";

    public ComplexMarket ComplexMarket
    {
        get => complexMarket;

        private set => complexMarket = value;
    }

    public bool IsRegistered
    {
        get
        {
            if (isRegisteredCache is null)
            {
                // The market must pass IsMarketRegistered and either have a category (primary or
                // extra) registered by itself, or be registered by itself outside a stock-club
                // category; e.g. a registered market whose categories all report false still
                // counts if IsRegisteredByItself is true and its category is not stock-club.
                isRegisteredCache = IsMarketRegistered(ComplexMarket)
                     && ((viewCategory.IsRegisteredByItself || IsAnyCategoryRegistered(ComplexMarket)) || (IsRegisteredByItself
                         && !viewCategory.IsStockClubCategory));
            }

            return (bool)isRegisteredCache;
        }
    }

    public bool IsTrial => isTrialCache ??= CategoryHelper.IsTrial;

    public bool IsRegisteredByItself
    {
        get
        {
            if (isRegisteredByItself.HasValue) return (bool)isRegisteredByItself;

            bool b;

            // Search-only and futures-only markets get their own rule; every other usage type
            // falls back to IsMarketRegistered.
            switch (CategoryHelper.UsageType(ComplexMarket))
            {
                case MarketType.SearchOnly:
                case MarketType.FuturesOnly:
                    // A licensed market without an EOD date answers true here before the result is
                    // stored, so these checks run again on each read.
                    if (!CategoryHelper.HasEODDate(ComplexMarket.LicenseCode)
                       && IsLicensedMarket(ComplexMarket))
                        return true;
                    // Otherwise it needs a valid subscription, a stock-club licence path and
                    // stock-club membership, and while the latest pack is due the licence code
                    // must also be licensed.
                    b = StockClubMarkets.HasValidSubscription()
                        && StockClubMarkets.IsStockClubPath(ComplexMarket.LicenseCode)
                        && StockClubMarkets.IsStockClubMarket(ComplexMarket)
                        && (!StockClubMarkets.IsLatestPackDue() || CategoryHelper.IsLicensed(ComplexMarket.LicenseCode));
                    break;

                default:
                    b = IsMarketRegistered(ComplexMarket);
                    break;
            }

            return (bool)(isRegisteredByItself ??= b);
        }
    }

    // Resets the cached registration state.
    internal void ResetRegistrationCache()
    {
        // Only IsRegistered's cache is cleared; the notification names IsVisibleInTree.
        isRegisteredCache = null;
        OnPropertyChanged("IsVisibleInTree");
    }

    public bool HasPredictions => ComplexMarket?.HasPredictions ?? true;

    public bool IsEndOfDayOnly => false;

    /// <summary>
    /// Reads the current Symbols list only; GetChildren is what builds it.
    /// </summary>
    public bool? HasChildren => symbols.IsAny();

    public IEnumerable<ITreeNode> GetChildren()
    {
        InitSymbols();
        return symbols;
    }

    public TreeButtonKind TreeButtonMode => TreeButtonKind.OpenDefaultAnddetails;

    /// <summary>
    /// Falls back to zero when no market is set.
    /// </summary>
    public long MarketId => ComplexMarket?.MarketId ?? default;

    public long Id => ComplexMarket.Id;

    /// <summary>
    /// Cut to MarketNameSize characters only when trimming is on and the name is longer; e.g. with
    /// a size of 5, "Natural Gas" becomes "Natur" while "Corn" stays whole. A null market gives an
    /// empty string.
    /// </summary>
    public string? Name => ComplexMarket == null ? "" : !ApplicationContext.Instance.IsMarketNameTrimmed ? ComplexMarket.MarketName : 
                                                                        (ComplexMarket.MarketName.Length > ApplicationContext.Instance.MarketNameSize)
                                                                        ? ComplexMarket.MarketName.Substring(0, ApplicationContext.Instance.MarketNameSize) : ComplexMarket.MarketName;

    public string MarketTreeName
    {
        get
        {
            // A trimmed name is returned without the contract suffix.
            if (ApplicationContext.Instance.IsMarketNameTrimmed && ComplexMarket.MarketName.Length > ApplicationContext.Instance.MarketNameSize)
                return ComplexMarket.MarketName.Substring(0, ApplicationContext.Instance.MarketNameSize);

            var name = ComplexMarket.MarketName;
            // Unless the group is AllWeekDates, the first shown contract is appended, e.g. "Gold"
            // with first symbol "GC" gives "Gold (GC) " with a trailing space; an empty Symbols
            // list leaves the plain name.
            if (ComplexMarket.GroupType != GroupType.AllWeekDates)
            {
                var firstSymbol = Symbols.FirstOrDefault();
                if (firstSymbol != null)
                    name = ComplexMarket.MarketName + " (" + firstSymbol.Name + ") ";
            }
            return name;
        }
    }

    public string NodeDescription => Name;
    public ITreeNode Parent => viewCategory;

    /// <summary>
    /// Gets or sets the symbols that have quote data.
    /// </summary>
    /// <value>The symbols.</value>
    public SortableObservableCollection<ViewSymbol> Symbols { get => symbols; set => SetProperty(ref symbols, value); }

    /// <summary>
    /// Gets or sets all symbols of the market, including those without quote data.
    /// </summary>
    /// <value>All symbols.</value>
    public SortableObservableCollection<ViewSymbol> AllSymbols { get => allSymbols; set => SetProperty(ref allSymbols, value); }

    /// <summary>
    /// Adds contracts that the market's lists do not hold yet (Symbols takes those with data).
    /// </summary>
    public System.Threading.Tasks.Task AddSymbolsCollectionAsync(IEnumerable<Symbol> newSymbols)
    {
        InitSymbols();
        // Nulls and ids already in allSymbols are skipped, and ToList fixes the filtered set
        // before anything is added. Because the check uses allSymbols, a contract hidden by
        // RemoveSymbolsCollection is not put back into Symbols.
        foreach (var symbol in newSymbols.Where(x => x != null && allSymbols.All(s => s.Id != x.Id)).ToList())
        {
            // Each list gets its own ViewSymbol instance, and none is marked as the continuous
            // contract.
            allSymbols.Add(new ViewSymbol(ComplexMarket, symbol, false, this));
            if (ViewSymbol.HasData(symbol))
                symbols.Add(new ViewSymbol(ComplexMarket, symbol, false, this));
        }
        // All work is synchronous; the returned task is already complete.
        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Hides contracts: they leave the market's shown Symbols (AllSymbols keeps them).
    /// </summary>
    public void RemoveSymbolsCollection(IEnumerable<Symbol> oldSymbols)
    {
        var ids = new HashSet<long>(oldSymbols.Where(x => x != null).Select(x => x.Id));
        // Matches are copied to a list first so removals do not alter the collection being
        // enumerated; a null symbols list makes this a no-op.
        foreach (var symbol in symbols?.Where(s => ids.Contains(s.Id)).ToList() ?? new List<ViewSymbol>())
            symbols.Remove(symbol);
    }

    internal static bool CanOpenMarket(ComplexMarket marketObj)
    {
        // Checks run in order: lookup names must match, then the market must be licensed. In trial
        // mode a market that is not stock-club eligible opens at once; otherwise a commercial
        // licence and registration are both required.
        if (!ViewCategoryType.MatchesLookupNames(marketObj.OriginalGroupName, marketObj.GroupName)) return false;
        if (!IsLicensedMarket(marketObj)) return false;

        if (CategoryHelper.IsTrial && !StockClubMarkets.IsStockClubEligible(marketObj.LicenseCode)) return true;

        if (!HasAnyPaidMarkets) return false;

        return IsMarketRegistered(marketObj);
    }

    // Paid markets come with a commercial (non-trial) licence.
    static bool HasAnyPaidMarkets => Slps.License.IsCommercial;

    public bool CanOpen
    {
        get
        {
            // The first read fills both CanOpenValue and IsViewableValue.
            if (!CanOpenValue.HasValue) InitViewable();
            return (bool)CanOpenValue;
        }
    }

    /// <summary>
    /// Whether this ViewMarket is viewable.
    /// </summary>
    public bool IsViewable
    {
        get
        {
            if (!IsViewableValue.HasValue) InitViewable();
            return (bool)IsViewableValue;
        }
    }

    void InitViewable()
    {
        var canOpen = CanOpenMarket(ComplexMarket);
        CanOpenValue = canOpen;
        // e.g. an openable EOD-only market without predictions is not viewable, nor is a cancelled
        // one.
        IsViewableValue = canOpen && !ComplexMarket.IsCancelled
            && (ComplexMarket.HasPredictions || !ComplexMarket.IsEODOnly);
    }

    public static bool IsSymbolVisible(ViewSymbol marketObj)
    {
        // A symbol whose market cannot open is never visible; without a stock-club subscription
        // every other symbol is visible.
        if (!CanOpenMarket(marketObj.Market)) return false;

        if (!StockClubMarkets.HasValidSubscription()) return true;

        if (CategoryHelper.IsTrial && !StockClubMarkets.IsEligibleCandidate(marketObj.Market.LicenseCode)) return true;

        // For eligible candidates, enterprise paths, or when unlicensed markets are not hidden,
        // visibility follows the parent's IsRegistered or the grandparent's IsRegisteredByItself,
        // where a missing parent chain counts as true.
        if (StockClubMarkets.IsEligibleCandidate(marketObj.Market.LicenseCode)
            || !ApplicationContext.Instance.HideUnlicensedMarket
            || StockClubMarkets.IsEnterprisePath(marketObj.Market.LicenseCode))
        {
            return marketObj?.Parent?.IsRegistered == true
                || (marketObj?.Parent?.Parent?.IsRegisteredByItself ?? true);
        }

        // For markets with an EOD date, only symbols in the intermarket view must be registered.
        if (CategoryHelper.HasEODDate(marketObj.Market.LicenseCode))
            return !marketObj.InViewIntermarket || marketObj.IsRegistered;

        return CategoryHelper.IsLicensed(marketObj.Market.LicenseCode);
    }

    /// <summary>
    /// Null-tolerant form of InitViewable's viewable rule for callers holding only a ComplexMarket.
    /// </summary>
    internal static bool CanOpenMarketWithCategory(ComplexMarket marketObj) =>
        marketObj != null
        && !marketObj.IsCancelled
        && (marketObj.HasPredictions || !marketObj.IsEODOnly)
        && CanOpenMarket(marketObj);

    /// <summary>
    /// Compares contract ids against Symbols only, so a contract without data never matches.
    /// </summary>
    public bool Matches(ViewSymbol symbol) =>
        symbol is not null && Symbols.WhereAssigned().IsAny(x => x.Symbol is not null && x.Symbol.Id == symbol.Symbol.Id);

    /// <summary>
    /// Fills the lookup format with category and market names, then swaps one resource string for
    /// another; the result is checked with CategoryHelper.IsLicensed.
    /// </summary>
    internal static string BuildMarketLookup(string categoryName, string marketName) =>
        string.Format(UiStrings.MarketLookupFormat, categoryName, marketName)
            .Replace(ResourceStrings.Lookup(105113), ResourceStrings.Lookup(105110));

    internal static string BuildMarketLookupFromWords(string categoryName, string marketName)
    {
        var words = categoryName.Split(' ');
        // Replaces the category name with its word initials, e.g. "Energy Futures Group" gives
        // "EFG".
        var initials = new string(words.Select(static x => x.FirstOrDefault()).WhereAssigned().ToArray());
        return string.Format(UiStrings.MarketLookupFormat, initials, marketName)
            .Replace(ResourceStrings.Lookup(105113), ResourceStrings.Lookup(105110));
    }

    public override string ToString() => $"{base.ToString()} ({Name}) ";

    static bool IsMarketRegistered(ComplexMarket marketObj)
    {
        if (marketObj == null) return false;

        // With a valid subscription, stock-club licence paths are decided by stock-club membership
        // alone, before any usage-type rule.
        if (StockClubMarkets.HasValidSubscription() && StockClubMarkets.IsStockClubPath(marketObj.LicenseCode))
            return StockClubMarkets.IsStockClubMarket(marketObj);

        switch (CategoryHelper.UsageType(marketObj))
        {
            case MarketType.SearchOnly:
            case MarketType.FuturesOnly:
                // Licensed markets without an EOD date register directly unless on the enterprise
                // path; failing that, any registered category suffices, and enterprise markets
                // register only while the latest pack is not due.
                if (!CategoryHelper.HasEODDate(marketObj.LicenseCode)
                    && IsLicensedMarket(marketObj)
                    && !StockClubMarkets.IsEnterprisePath(marketObj.LicenseCode))
                    return true;
                if (IsAnyCategoryRegistered(marketObj))
                    return true;
                return StockClubMarkets.IsEnterprisePath(marketObj.LicenseCode) && !StockClubMarkets.IsLatestPackDue();

            case MarketType.IntradayOnly:
                if (!CategoryHelper.HasEODDate(marketObj.LicenseCode) && IsLicensedMarket(marketObj))
                    return true;
                // The full-name lookup is used unless the original group name or the category name
                // equals its resource value; then the category's initials are used.
                var lookup = marketObj.OriginalGroupName != ResourceStrings.Lookup(136977) && marketObj.CategoryName != ResourceStrings.Lookup(136988)
                    ? BuildMarketLookup(marketObj.CategoryName, marketObj.MarketName)
                    : BuildMarketLookupFromWords(marketObj.CategoryName, marketObj.MarketName);
                return CategoryHelper.IsLicensed(lookup);

            case MarketType.BondsOnly:
            case MarketType.ExchangeRatesOnly:
                if (!CategoryHelper.HasEODDate(marketObj.LicenseCode) && CategoryHelper.IsLicensed(marketObj.LicenseCode))
                    return true;
                return CategoryHelper.IsLicensed(BuildMarketLookup(marketObj.CategoryName, marketObj.MarketName));

            // Any other usage type throws NotSupportedException carrying the market name.
            default: throw new NotSupportedException(marketObj.MarketName);
        }
    }

    static bool IsAnyCategoryRegistered(ComplexMarket marketObj) =>
        marketObj.ExtraCategoryIds.Union(new[] { marketObj.CategoryId })
            .Select(CreateViewCategory)
            .IsAny(static x => x.IsRegisteredByItself);

    public BadgeKind Badge
    {
        get
        {
            // No badge without a subscription or for intraday-only codes; stock-club categories
            // badge only the current month's pack; off the stock-club path the name check decides;
            // on it the badge is StockClub.
            if (!StockClubMarkets.HasValidSubscription() || CategoryHelper.IsIntradayOnly(ComplexMarket.LicenseCode))
                return BadgeKind.None;

            if (viewCategory.IsStockClubCategory)
                return StockClubMarkets.IsCurrentMonthPack(ComplexMarket.LicenseCode)
                    ? BadgeKind.NewStockClub
                    : BadgeKind.None;

            if (!StockClubMarkets.IsStockClubPath(ComplexMarket.LicenseCode))
                return StockClubMarkets.IsStockClubName(ComplexMarket.LicenseCode)
                    ? BadgeKind.NewStockClub
                    : BadgeKind.None;

            return BadgeKind.StockClub;
        }
    }

    public string? NewStockClubBadgeText => newStockClubBadgeCache ??= BadgeText();

    string? BadgeText()
    {
        if (Badge != BadgeKind.NewStockClub) return null;

        var packMonth = StockClubMarkets.ParseStockPackMonth(ComplexMarket.LicenseCode);

        // Pack months are compared with the first day of the current UTC month.
        var currentMonth = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
        // A parsed month other than the current one gives the category text, the current month
        // gives the date text, and an unparsed month falls through to the name check.
        if (packMonth.HasValue && packMonth != currentMonth)
            return "New Market Categories";

        if (packMonth == currentMonth)
            return string.Format("Added: {0:d}", packMonth);

        if (StockClubMarkets.IsStockClubName(ComplexMarket.LicenseCode))
            return "View Only";

        return null;
    }

    public bool IsStockClub => StockClubMarkets.IsStockClubPath(ComplexMarket.LicenseCode)
        && StockClubMarkets.HasValidSubscription();

    // Existing code uses .ToList but the amount of extra categories per market is around 10 thusly Array is faster.
    public IdName[] ExtraCategories =>
             extraCategories ??= MarketManager.Instance.GetExtraCategories(MarketId).ToArray();

    IdName[]? extraCategories;

    // Existing code uses .ToList but the amount of extra themes per market is around 10 thusly Array is faster.
    public IdName[] MarketThemes =>
        marketThemeIdNames ??= MarketManager.Instance.GetMarketThemes(MarketId).ToArray();

    IdName[]? marketThemeIdNames;

    /// <summary>
    /// The primary category name comes first, then the extra ones; like the arrays and CSV strings
    /// below, this is computed once per instance.
    /// </summary>
    public string[] CategoryNames => categoryNames ??=
        ValueHelper.AsList(ComplexMarket.CategoryName)
            .Concat(
                ExtraCategories.Select(static x => x.Name))
            .ToArray();

    public string[] Themes => themes ??= MarketThemes.Select(static x => x.Name).ToArray();

    public string CategoryNamesCSV => categoryNamesCSV ??= CategoryNames.ToCSV();

    public string ThemesCSV => themesCSV ??= Themes.ToCSV();

    private string[]? categoryNames;
    private string[]? themes;
    private string? categoryNamesCSV;
    private string? themesCSV;

    /// <summary>
    /// With children, only AllWeekDates markets show them and others get false; without children
    /// the HasChildren value passes through.
    /// </summary>
    public bool? ShowChildren => HasChildren == true
        ? ComplexMarket?.GroupType == GroupType.AllWeekDates
        : HasChildren;

    /// <summary>
    /// True unless ShowChildren is true, including when it is null.
    /// </summary>
    public bool AlignToParent => ShowChildren != true;

    static bool CheckSymbolLookup(ComplexMarket marketObj)
    {
        if (verifiedSymbolLookups.Contains(marketObj.Signature)) return true;

        // The signature must equal the trimmed original group, category and market names plus the
        // licence code's symbol suffix. On a mismatch a warning is traced and GroupName is tried
        // instead; a second mismatch traces another warning and fails.
        if (string.Concat(marketObj.OriginalGroupName.Trim(), marketObj.CategoryName.Trim(), marketObj.MarketName.Trim(),
                CategoryHelper.SymbolSuffix(marketObj.LicenseCode)) != marketObj.Signature)
        {
            Trace.TraceWarning(ResourceStrings.Lookup(137371), marketObj.MarketName);
            if (string.Concat(marketObj.GroupName.Trim(), marketObj.CategoryName.Trim(), marketObj.MarketName.Trim(),
                    CategoryHelper.SymbolSuffix(marketObj.LicenseCode)) != marketObj.Signature)
            {
                Trace.TraceWarning(ResourceStrings.Lookup(137488), marketObj.MarketName);
                return false;
            }
        }

        // Only successful checks are cached.
        verifiedSymbolLookups.Add(marketObj.Signature);
        return true;
    }

    static bool IsLicensedMarket(ComplexMarket marketObj)
    {
        // A failed signature check rejects the market before any licence rule; after that, an EOD
        // date, the experimental special code, the enterprise path or eligible-candidate status
        // each license it, and otherwise the licence code itself must be licensed.
        if (!CheckSymbolLookup(marketObj)) return false;

        if (CategoryHelper.HasEODDate(marketObj.LicenseCode)) return true;

        if (marketObj.LicenseCode == ResourceStrings.Lookup(136453) && ApplicationContext.Instance.Experimental) return true;

        if (StockClubMarkets.IsEnterprisePath(marketObj.LicenseCode)) return true;

        if (StockClubMarkets.IsEligibleCandidate(marketObj.LicenseCode)) return true;

        return CategoryHelper.IsLicensed(marketObj.LicenseCode);
    }

    void InitSymbols()
    {
        // A non-empty Symbols list means nothing to do; an empty one, such as when no contract has
        // data, leads to a rebuild on every call.
        if (symbols.IsAny()) return;

        // Each contract is described with its own market id and this market's primary category id.
        var descriptors = ComplexMarket.GetSymbols()
            .Select(x => new SymbolDescriptor(x, x.MarketId, ComplexMarket.CategoryId))
            .ToList();
        var transitionDates = TransitionDatesCache.GetInDescendingDateOrder(descriptors.Select(static x => x.Symbol));
        // Only one contract is marked continuous, chosen from today's date, the transition
        // dates and the configured number of days before expiry; a null result marks none.
        var continuousSymbol = Symbol.GetCurrentContract(
            ApplicationContext.Instance.FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching,
            UserSettingsManager.Instance.CustomContractExpirations,
            transitionDates,
            descriptors);

        // viewSymbols is a lazy query, so filling the two collections enumerates it twice and
        // creates separate ViewSymbol instances for each list.
        var viewSymbols = descriptors.Select(x => new ViewSymbol(ComplexMarket, x.Symbol,
            continuousSymbol is not null && x.Symbol.Id == continuousSymbol.Id, this));
        var symbolsWithData = viewSymbols.Where(static x => ViewSymbol.HasData(x.Symbol));

        // The fields are assigned directly, so no property-changed notification is raised for
        // Symbols or AllSymbols.
        allSymbols = new SortableObservableCollection<ViewSymbol>(viewSymbols);
        symbols = new SortableObservableCollection<ViewSymbol>(symbolsWithData);
    }
}
