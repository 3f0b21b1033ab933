/*
 * Numbers the known candlestick patterns, with None as 0.
 */
namespace TaldaDex.Code
{
    /// <summary>
    /// List of all known candlestick patterns
    /// </summary>
    public enum CandlestickPatternType
    {
        None = 00,

        AbandonedBaby,

        DarkCloudCover,

        DojiStar,

        DownsideTasukiGap,

        DragonflyDoji,

        Engulfing,

        EveningDojiStar,

        EveningStar,

        FallingThreeMethods,

        FallingWindow,

        GravestoneDoji,

        Hammer,

        /// <summary>
        /// Kicker is fixed at 15, so 13 and 14 name no member and the members after it count up
        /// from 16.
        /// </summary>
        Kicker = 15,

        LongLowerShadow,

        LongUpperShadow,

        MarubozuBlack,

        MarubozuWhite,

        MorningDojiStar,

        MorningStar,

        OnNeck,

        Piercing,

        RisingThreeMethods,

        RisingWindow,

        ShootingStar,

        ThreeBlackCrows,

        ThreeWhiteSoldiers,

        TriStar,

        UpsideTasukiGap,
    }
}
