using System;
using System.ComponentModel;

namespace Shared {
  /// <summary>
  /// Represents identification of the X and Y axis of the charts.
  /// </summary>
  public enum AxisType {
    None,
    Left,
    Right,
    Earnings,  // the scale of earnings values
    Valuation, // the scale of valuation values
    RegionalYAxis, // the own scale of the indicator's region
    Upper,     // the swing-high levels of a swing series
    Lower,     // the swing-low levels of a swing series
  }

  /// <summary>
  /// Represents the duration of a single bar.
  /// </summary>
  public enum BarDuration : byte {
    [ListBindable(false), Description("None")]
    None = 0,

    [ListBindable(false), Description("1 Minute")]
    Minute,

    [ListBindable(false), Description("5 Minutes")]
    Minute5,

    [ListBindable(false), Description("15 Minutes")]
    Minute15,

    [ListBindable(false), Description("30 Minutes")]
    Minute30,

    [ListBindable(false), Description("1 Hour")]
    Hour,

    [Description("4 Hours")]
    Hour4,

    [Description("1 Day")]
    Day,

    [Description("1 Week")]
    Week,

    [Description("1 Month")]
    Month,
  }

  /// <summary>
  /// Represents different fields of the bar data for use in charting.
  /// </summary>
  public enum BarField {
    None,
    Open,
    High,
    Low,
    Close,
    Volume,
    OpenInterest,
    PHigh,              // previous day's high
    PLow,               // previous day's low
    PTypical,           // previous day's typical
    PStrength,          // previous day's PStrength (range / typical
    PTypical2,          // previous day's typical2
    PTypical3,          // previous day's typical3
    MidPoint,
    CenterPoint,
    Typical,
    Range,
    Change,
    PClose,  // previous day's close
    PRelativeStrength,
    PMedian,            // midpoint of PHigh and PLow
    Price,
    Pdo,
    AcquisitionsPerShare, // fundamental value carried by a PBar
    DebtCashRatio,        // fundamental value carried by a PBar
  }

  /// <summary>
  /// Represents the ranges a chart can be displayed.
  /// </summary>
  public enum BarRange {
    [ListBindable(false), Description("None")]
    None = 0,

    [Description("Custom")]
    Custom,

    [Description("1 Hour")]
    Hour1,

    [Description("4 Hours")]
    Hour4,

    [Description("8 Hours")]
    Hour8,

    [Description("1 Day")]
    Day1,

    [Description("2 Days")]
    Day2,

    [Description("3 Days")]
    Day3,

    [Description("1 Week")]
    Week1,

    [Description("2 Weeks")]
    Week2,

    [Description("3 Weeks")]
    Week3,

    [Description("1 Month")]
    Month1,

    [Description("2 Months")]
    Month2,

    [Description("3 Months")]
    Month3,

    [Description("6 Months")]
    Month6,

    [Description("9 Months")]
    Month9,

    [Description("1 Year")]
    Year1,

    [Description("2 Years")]
    Year2,

    [Description("3 Years")]
    Year3,

    [Description("4 Years")]
    Year4,

    [Description("5 Years")]
    Year5,

    [Description("10 Years")]
    Year10,
  }

  public enum CancelReason {
    None,
    Delisted,
    Merged,
    Untrainable,
    [Description("Insufficient Data")] InsufficientData,
    Requested,
    Privatized,
  } // CancelReason

  public enum CRUDActionPast {
    Added,
    Read,
    Modified,
    Deleted,
  }

  public enum CandleStyle {
    Stick = 0,  // this is the default
    Bar,
    OpenClose,
    Line
  } // CandleStyle

  public enum CandlestickPatternConfidenceLevel {
    None, Low, Neutral, High, Excellent
  } // CandlestickPatternConfidenceLevel

  [Flags]
  public enum ChartFlags {
    None = 0x0000,
    FollowMouse = 0x0001,
    VerticalCrosshair = 0x0002,
    HorizontalCrosshair = 0x0004,
    BothCrosshair = 0x0008,
    VerticalFollowMouse = 0x0010,
    HorizontalFollowMouse = 0x0020,
    ShowToolTips = 0x0040,
    ShowGridlines = 0x0080,
  } // ChartFlags

  /// <summary>
  /// Represents different types of columns also used in flags
  /// </summary>
  [Flags]
  public enum ColumnFlag {
    None = 0x0000,
    IsVisible = 0x0001,
    IsPinned = 0x0002,
    IsDescending = 0x0004
  }

  public enum CombineGroupOperator {
    GroupsByAndConditionsByOr,
    GroupsByOrConditionsByAnd,
  } // CombineGroupOperator

  public enum ConfirmationLines {
    None,
    Bullish,
    Bearish,
    Both
  } // ConfirmationLines

  /// <summary>
  /// Each month has its own bit starting at 0x0002; bit 0x0001 is unused, so masks can be combined
  /// month by month.
  /// </summary>
  [Flags]
  public enum ContractMonths {
    None = 0x0000,
    January = 0x0002,
    February = 0x0004,
    March = 0x0008,
    April = 0x0010,
    May = 0x0020,
    June = 0x0040,
    July = 0x0080,
    August = 0x0100,
    September = 0x0200,
    October = 0x0400,
    November = 0x0800,
    December = 0x1000,
  }

  /// <summary>
  /// Represents the different types of markets including origin and type
  /// </summary>
  public enum ContractType {
    None,
    Equity,
    Forex,
    FutureCash,
    FutureContract,
    FutureContinuous,
    Strip,
    Spread,
  }

  /// <summary>
  /// mmBTU and mmBtu, and MBdFT against Currency.MBdFt, are separate members, so a name lookup has
  /// to match case exactly.
  /// </summary>
  public enum ContractUnit {
    None,
    AUD,
    AUDxIndex,
    barrels,
    bdft,
    bushels,
    CAD,
    CHF,
    EUR,
    EURxIndex,
    Euro,
    finetroyounces,
    GBP,
    GBPxIndex,
    HKDxIndex,
    hundredweight,
    JPY,
    lbs,
    metrictons,
    mmBTU,
    mmBtu,
    MXN,
    NZD,
    pounds,
    SGDxIndex,
    share,
    sharelots,
    tons,
    troyounces,
    USGallons,
    USD,
    USDBond,
    USDNote,
    USDprincipal,
    USDxIndex,
    USDXUSDollarIndex,
    RUB,
    BRL,
    RMB,
    ARS,
    CLP,
    CZK,
    DKK,
    HKD,
    HUF,
    IDR,
    ILS,
    INR,
    ISK,
    KRW,
    MYR,
    NOK,
    PHP,
    PLN,
    SEK,
    SGD,
    THB,
    TRY,
    TWD,
    ZAR,
    MBdFT,
    GBX,
  } // ContractUnit

  /// <summary>
  /// Ordering differs from ContractUnit, so converting between the two by integer cast gives the
  /// wrong member; match by name instead.
  /// </summary>
  public enum Currency {
    None,
    ARS,
    AUD,
    BRL,
    CAD,
    CHF,
    CLP,
    CZK,
    DKK,
    EUR,
    GBP,
    HKD,
    HUF,
    IDR,
    ILS,
    INR,
    ISK,
    JPY,
    KRW,
    MXN,
    MYR,
    NOK,
    NZD,
    PHP,
    PLN,
    RMB,
    RUB,
    SEK,
    SGD,
    THB,
    TRY,
    TWD,
    USD,
    ZAR,
    MBdFt,
    GBX
  } // Currency

  /// <summary>
  /// Represents which axis a crosshair should display on.
  /// </summary>
  public enum CrosshairOrientation {
    None,
    /// <summary>
    /// Vertical and Horizontal use bits 0x02 and 0x04, so Both is 0x06.
    /// </summary>
    Vertical = 0x02,
    Horizontal = 0x04,
    Both = Vertical | Horizontal,
  }

  /// <summary>
  /// The high 16 bits hold the start field and the low 16 bits hold the end field, each using the
  /// same code (None 0, Open 1, High 2, Low 3, Close 4, PHigh 7, PLow 8), e.g. HighToClose is
  /// 0x00020004.
  /// </summary>
  public enum CustomLineLinkType {
    None = 0x00000000,
    // None start
    NoneToOpen = 0x00000001,
    NoneToHigh = 0x00000002,
    NoneToLow = 0x00000003,
    NoneToClose = 0x00000004,
    NoneToPHigh = 0x00000007,
    NoneToPLow = 0x00000008,
    // Open start
    OpenToNone = 0x00010000,
    OpenToOpen = 0x00010001,
    OpenToHigh = 0x00010002,
    OpenToLow = 0x00010003,
    OpenToClose = 0x00010004,
    OpenToPHigh = 0x00010007,
    OpenToPLow = 0x00010008,
    // High start
    HighToNone = 0x00020000,
    HighToOpen = 0x00020001,
    HighToHigh = 0x00020002,
    HighToLow = 0x00020003,
    HighToClose = 0x00020004,
    HighToPHigh = 0x00020007,
    HighToPLow = 0x00020008,
    // Low start
    LowToNone = 0x00030000,
    LowToOpen = 0x00030001,
    LowToHigh = 0x00030002,
    LowToLow = 0x00030003,
    LowToClose = 0x00030004,
    LowToPHigh = 0x00030007,
    LowToPLow = 0x00030008,
    // Close start
    CloseToNone = 0x00040000,
    CloseToOpen = 0x00040001,
    CloseToHigh = 0x00040002,
    CloseToLow = 0x00040003,
    CloseToClose = 0x00040004,
    CloseToPHigh = 0x00040007,
    CloseToPLow = 0x00040008,
    // PHigh start
    PHighToNone = 0x00070000,
    PHighToOpen = 0x00070001,
    PHighToHigh = 0x00070002,
    PHighToLow = 0x00070003,
    PHighToClose = 0x00070004,
    PHighToPHigh = 0x00070007,
    PHighToPLow = 0x00070008,
    // PLow start
    PLowToNone = 0x00080000,
    PLowToOpen = 0x00080001,
    PLowToHigh = 0x00080002,
    PLowToLow = 0x00080003,
    PLowToClose = 0x00080004,
    PLowToPHigh = 0x00080007,
    PLowToPLow = 0x00080008,
    /// <summary>
    /// Three values at the very top of the int range, set apart from the packed start/end pairs.
    /// </summary>
    CurrentDayTrend = 0x7FFFFFFD,
    CurrentDayValue = 0x7FFFFFFE,
    ValidateOnly = 0x7FFFFFFF,
  }

  /// <summary>
  /// Underlying values follow declaration order, so inserting a member in the middle shifts every
  /// value after it.
  /// </summary>
  public enum DisplayFactor {
    None,
    Quarters,
    Halves,
    [Description("Thirty Secondths And Quarters")] ThirtySecondthsAndQuarters,
    [Description("Two Fifty Sixths")] TwoFiftySixths,
    [Description("One Twenty Eights")] OneTwentyEights,
    [Description("Sixty Fourths")] SixtyFourths,
    [Description("Thirty Secondths")] ThirtySecondths,
    Sixteenths,
    Eights,
    [Description("Whole Number")] WholeNumber,
    Tenths,
    Hundredths,
    Thousandths,
    [Description("Ten Thousandths")] TenThousandths,
    [Description("Hundred Thousandths")] HundredThousandths,
    Millionths,
    Hundreds,
    Thousands,
    [Description("Thirty Seconds And Halves")] ThirtySecondsAndHalves,
    // Not a market's factor: Default is no format of its own (None); Effective is the market's
    // own factor; Percent is a value shown as a percentage.
    [ListBindable(false)] Default = None,
    [ListBindable(false)] Effective = ThirtySecondsAndHalves + 1,
    [ListBindable(false)] Percent,
  } // DisplayFactor

  public enum EarlyDetectionSensitivity {
    Custom,    // custom using tuning
    Lower,     // moderate
    Higher     // aggressive... high amount of false positives
  } // EarlyDetectionSensitivity

  public enum EarlyDetectionSensitivityProduction {
    Lower,     // moderate
    Higher     // aggressive... high amount of false positives
  } // EarlyDetectionSensitivityProduction

  public enum EearningTOD {
    [Description("N/A")]
    NA = 0,
    [Description("BTO")]
    BTO = 1,
    [Description("AMC")]
    AMC = 2
  }
  public enum FormFilterOperator {
    StringInListIsEqual,
    StringInListIsNotEqual,
    NumberIsLessOrEqual,
    NumberIsGreaterOrEqual,
    SingleValueInRange,
    NumberIsNotInRange,
  }

  public enum FormFilterValueType {
    StringList,
    NumberList,
    DoubleStrings,
  }

  /// <summary>
  /// Market groups, as stored in the product database (GroupType column).
  /// </summary>
  public enum GroupType {
    Unknown,
    Future,
    Forex,
    USStock,
    InternationalStock,
    MutualFund,
    Funds,
    NotMappedCommodity,
    Crypto,
    Indices,
    Food,
    CanadaStocks,
    Generic,
    Group,
    Sector,
    Sector1,
    Sector2,
    Sector3,
    Sector4,
    Sector5,
    Enumeration,
    Portfolio,
    AllWeekDates,
    Cancelled,
    // The group types ThemeHelper's palette names; no market of the product database has them.
    Tanker,
    ProductTanker,
    IsoTanker,
    POLATanker,
    Bulker,
    HaulBulker,
    SoloBulker,
    Containership,
  }

  /// <summary>
  /// Stored as an int in the product database (IntermarketType column).
  /// </summary>
  public enum IntermarketType {
  }

  /// <summary>
  /// Names of indicators whose calculation is chosen by name.
  /// </summary>
  public enum IndicatorId {
    SectorFlowRS,
    SectorFlowMom,
  }

  /// <summary>
  /// Bit flags of a market (ComplexMarket.Flags, CategoryMarketFlags).
  /// </summary>
  [Flags]
  public enum MarketFlags {
    None = 0x0000,
    Cancelled = 0x0001,
    EODOnly = 0x0002,
    Intermarket = 0x0004,
    Optional = 0x0008,
    WithPredictions = 0x0010,
    EverydayTrading = 0x0020,
    HasDividends = 0x0040,
  }

  public enum MarketType {
    None,
    Stock,
    Future,
    Option,
    Index,
    Currency,
    ETF,
    SearchOnly,
    FuturesOnly,
    IntradayOnly,
    BondsOnly,
    ExchangeRatesOnly,
    Cancelled,
  }

  /// <summary>
  /// Kind of a notification shown to the user about an indicator or a view.
  /// </summary>
  public enum NotificationType {
    Info,
  }

  public enum PivotRange {
    Daily,
    Monthly,
    Quarterly,
    Annually,
  }

  public enum PivotType {
    Pivot,
    Fibonacci,
    Demark,
  }

  /// <summary>
  /// Where an indicator's gauge is placed on a chart; Undefined is the default (not set).
  /// </summary>
  public enum PositionCriteria {
    Undefined,
    LeftTop,
    RightTop,
    LeftBottom,
    RightBottom,
    Custom,
  }

  /// <summary>
  /// Ids of the neural predictions, as stored in the NeuralData table (PredictionId column).
  /// </summary>
  public enum PredictionType {
  }

  /// <summary>
  /// Chart regions an indicator is drawn in. Values 16 to 25 are the right-hand regions
  /// (RegionExtension.IsRightRegion).
  /// </summary>
  public enum Region {
    None = 0,
    Main,
    Primary,
    Price,
    ExtraPrice,
    Volume,
    ChartPriceVolume,
    Chart,
    Middle,
    Lower,
    Legend,
    PerformanceIndicator,
    Y,
    US,
    USGC,
    S2 = 16,
  }

  public enum ResultLimitation {
    None,
    All,
    Top,
    FirstNRows,
    LastNRows,
  }

  public enum SearchFor {
    Market,
    Symbols,
  }

  /// <summary>
  /// Size of an indicator's gauge; Default is the default (not set).
  /// </summary>
  public enum SizeCriteria {
    Default,
    Small,
    Medium,
  }

  /// <summary>
  /// The action type of TradingStrategy and TradeStatusStateMachine.
  /// </summary>
  public enum TradeAction {
    None,
    Buy,
    Sell,
    Short,
    CoverShort,
  }

  /// <summary>
  /// Stored as an int in indicator values; Fresh marks the bar on which a trend starts.
  /// </summary>
  public enum TrendDirection {
    None = 0,
    Up,
    Down,
    FreshUp,
    FreshDown,
  }

  public enum TrendLength {
    Short,
    Long,
  }

  /// <summary>
  /// The views a template holds.
  /// </summary>
  public enum ViewType {
    None,
    Chart,
    HistoryGrid,
    IntelliScanGrid,
  }
}
