/*
 * Declares a set of sealed attribute classes, each tying one fixed feature path string to the
 * LicensedFeatureAttribute base by passing its own Name constant to the base constructor. Every
 * attribute here may be applied only to constructors and methods, so a member is tagged with a
 * feature path just by carrying the attribute. The paths are backslash-delimited strings whose
 * first part is one of ind, mar, sec, cls, cat or feature, and some entries put an extra leading
 * z-dev part in front. Because each Name is a const, other code can read a path as
 * SomeAttribute.Name without creating an attribute instance, and that literal is the same one the
 * base receives.
 */
using System;

namespace Licensing
{
    internal static partial class FeatureCatalog
    {
        public static partial class FeatureAttributes
        {
            /// <summary>
            /// Limits this attribute, like every one below, to constructors and methods, so placing
            /// it on a class, property or field is a compile error. AllowMultiple is not set and so
            /// defaults to false: a member can carry this attribute once, but it can still carry
            /// other feature attributes because each one is a separate type.
            /// </summary>
            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SnrBounceAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The doubled backslashes are C# escape sequences, so the runtime value is
                /// ind\Other\SNRBounce. That string has three backslash-delimited parts and is 19
                /// characters long (3 + 1 + 5 + 1 + 9).
                /// </summary>
                public const string Name = "ind\\Other\\SNRBounce";
                /// <summary>
                /// The constructor has no parameters, so the attribute is written as [SnrBounce] or
                /// [SnrBounceAttribute]. The compiler accepts both forms because it also tries the
                /// name with Attribute appended. The base is given exactly the Name literal, so
                /// SnrBounceAttribute.Name and the value passed to the base are equal strings.
                /// </summary>
                public SnrBounceAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UsdSgdRateAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// At runtime this is mar\MP\U.S. Dollar / Singapore Dollar. The forward slash,
                /// spaces and periods are ordinary characters, so splitting on backslashes gives
                /// three parts, not four, and the last part is "U.S. Dollar / Singapore Dollar".
                /// </summary>
                public const string Name = "mar\\MP\\U.S. Dollar / Singapore Dollar";
                /// <summary>
                /// Name is a const and therefore implicitly static, so callers read it as
                /// UsdSgdRateAttribute.Name with no instance. As a compile-time constant it can
                /// also serve as an argument to another attribute or as a switch case label.
                /// </summary>
                public UsdSgdRateAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UsCapitalGoodsAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The path text does not follow the type name: the string says US Stocks, while
                /// the class name uses Us. Renaming the class leaves this string as it is. Editing
                /// the string changes the value handed to the base without any compile error.
                /// </summary>
                public const string Name = "sec\\US Stocks\\Capital Goods";
                public UsCapitalGoodsAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AiEarlyDetectionAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Other\\AIEarlyDetection";
                public AiEarlyDetectionAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class NzdJpyCrossAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\CP\\New Zealand Dollar / Japanese Yen";
                public NzdJpyCrossAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MetalRatesAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// This path has four backslash-delimited parts: z-dev, grp, Forex and Metal Rates.
                /// In the z-dev entries the first part is z-dev, not the group part that follows
                /// it. Code that looks only at the first part therefore sees z-dev for these
                /// entries.
                /// </summary>
                public const string Name = "z-dev\\grp\\Forex\\Metal Rates";
                public MetalRatesAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UsStocksAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A two-part path. Its second part, US Stocks, is also the middle part of sec
                /// entries such as sec\US Stocks\Energy. They are still separate string values, and
                /// nothing in these declarations relates one to the other.
                /// </summary>
                public const string Name = "cls\\US Stocks";
                public UsStocksAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class NeoBitcoinPairAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Crypto Pairs\\NEO / Bitcoin";
                public NeoBitcoinPairAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CryptoAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Another two-part cls path, like cls\US Stocks and cls\ETFs. The leaf directly
                /// follows the first part, with no middle part.
                /// </summary>
                public const string Name = "cls\\Crypto";
                public CryptoAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SilverAudAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Apart from the leading z-dev, this path has the same mar\MR\... shape as the
                /// other metal-ratio entries below. Removing or adding z-dev therefore changes only
                /// the first part and shifts every later part by one position.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Silver / Australian Dollar";
                public SilverAudAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EtfsAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "cls\\ETFs";
                public EtfsAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class BchEthPairAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Crypto Pairs\\Bitcoin Cash / Ethereum";
                public BchEthPairAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class PolkadotAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\CC\\Polkadot";
                /// <summary>
                /// At runtime this is mar\CC\Polkadot, a three-part path whose middle part CC
                /// appears in no other entry here.
                /// </summary>
                public PolkadotAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanadaInfraResourcesAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The ampersand needs no escaping in a regular C# string literal, so the runtime
                /// value keeps it as written: sec\Canada Stocks\Infrastructure &amp; Resources.
                /// </summary>
                public const string Name = "sec\\Canada Stocks\\Infrastructure & Resources";
                public CanadaInfraResourcesAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EuroBundAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Interest Rates\\Euro Bund";
                /// <summary>
                /// A three-part mar path whose middle part is Interest Rates. The space in the
                /// middle part is kept exactly, so the value is mar\Interest Rates\Euro Bund.
                /// </summary>
                public EuroBundAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MetalsFuturesAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// This is the only entry whose first part is cat. It is followed by two more
                /// parts, Futures and Metals.
                /// </summary>
                public const string Name = "cat\\Futures\\Metals";
                public MetalsFuturesAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SeasonalForecastAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The ind entries come in two lengths. Some have two parts, such as
                /// ind\SeasonalForecast or ind\Predictive, and others have three, such as
                /// ind\Other\RSI or ind\Other2\VIXETF. This one has two.
                /// </summary>
                public const string Name = "ind\\SeasonalForecast";
                public SeasonalForecastAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanadaDivMiningAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "sec\\Canada Stocks\\Diversified Mining";
                public CanadaDivMiningAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UsEnergyAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "sec\\US Stocks\\Energy";
                public UsEnergyAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class NzdCadCrossAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Shares the mar\CP\ prefix with the other cross-rate entries. Strings that start
                /// the same but end differently are still distinct values to ordinary string
                /// comparison.
                /// </summary>
                public const string Name = "mar\\CP\\New Zealand Dollar / Canadian Dollar";
                public NzdCadCrossAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class ContinuousCommodityAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Without its leading z-dev this would read mar\Indices\Continuous Commodity, the
                /// same shape as mar\Indices\NASDAQ Composite further down. With it, the path has
                /// four parts instead of three.
                /// </summary>
                public const string Name = "z-dev\\mar\\Indices\\Continuous Commodity";
                public ContinuousCommodityAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class GbpCadCrossAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\CP\\British Pound / Canadian Dollar";
                public GbpCadCrossAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MoneroEthPairAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Crypto Pairs\\Monero / Ethereum";
                public MoneroEthPairAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class NasdaqCompositeAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Indices\\NASDAQ Composite";
                public NasdaqCompositeAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class LitecoinBtcPairAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Crypto Pairs\\Litecoin / Bitcoin";
                public LitecoinBtcPairAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MacdAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Other\\MACD";
                /// <summary>
                /// A three-part ind\Other path. Other and the Other2 used by later entries differ
                /// by one character, so paths under them never compare equal under ordinary string
                /// comparison.
                /// </summary>
                public MacdAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class IvRankGaugeAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A four-part path, z-dev\ind\Other\IVRankGauge. It is a separate string from
                /// ind\ImpliedVolatilityRank below, and no code here links the two.
                /// </summary>
                public const string Name = "z-dev\\ind\\Other\\IVRankGauge";
                public IvRankGaugeAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class JapaneseYenAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A three-part path under mar\Currencies. The space inside the leaf is part of the
                /// value: mar\Currencies\Japanese Yen.
                /// </summary>
                public const string Name = "mar\\Currencies\\Japanese Yen";
                public JapaneseYenAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SilverGbpAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "z-dev\\mar\\MR\\Silver / British Pound";
                public SilverGbpAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EosEthPairAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Crypto Pairs\\Eos / Ethereum";
                /// <summary>
                /// Like every constructor here, this one only forwards its Name to the base. Any
                /// further behaviour of the attribute comes from LicensedFeatureAttribute, not from
                /// this class.
                /// </summary>
                public EosEthPairAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class LiveCattleAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Meats\\Live Cattle";
                public LiveCattleAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class ZcashEthPairAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Crypto Pairs\\Zcash / Ethereum";
                /// <summary>
                /// The leaf text "Zcash / Ethereum" keeps its spaces around the slash. A caller
                /// building the same path by hand must match that spacing to get an equal string.
                /// </summary>
                public ZcashEthPairAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WavesBtcPairAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Crypto Pairs\\Waves / Bitcoin";
                public WavesBtcPairAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class RsiAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Other\\RSI";
                public RsiAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UkTechTelecomAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The z-dev sec entries have four parts: z-dev, sec, the market and the sector.
                /// Here the last part is "Technology &amp; Telecommunication", ampersand included.
                /// </summary>
                public const string Name = "z-dev\\sec\\UK Stocks\\Technology & Telecommunication";
                public UkTechTelecomAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class VerifiedResistanceZoneAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\VerifiedResistanceZone";
                public VerifiedResistanceZoneAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UkPharmaBiotechAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The comma and the ampersand are both plain characters inside the last part. Of
                /// the characters in these literals, only the backslash needs escaping.
                /// </summary>
                public const string Name = "z-dev\\sec\\UK Stocks\\Pharma, Biotech & Healthcare";
                public UkPharmaBiotechAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class GoldGbpAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "z-dev\\mar\\MR\\Gold / British Pound";
                public GoldGbpAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AnnouncementsAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// z-dev\Announcements has just two parts. It is the only z-dev entry with no group
                /// part between z-dev and the leaf.
                /// </summary>
                public const string Name = "z-dev\\Announcements";
                public AnnouncementsAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UkStocksAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// At runtime this is z-dev\cls\UK Stocks. It has three parts, while the cls
                /// entries without z-dev, such as cls\US Stocks, have two.
                /// </summary>
                public const string Name = "z-dev\\cls\\UK Stocks";
                public UkStocksAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WheatAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Grains\\Wheat";
                public WheatAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AudUsdAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\MP\\Australian Dollar / U.S. Dollar";
                /// <summary>
                /// Same mar\MP\ shape as the other major-pair entries. The leaf names the two
                /// currencies joined by " / ", giving mar\MP\Australian Dollar / U.S. Dollar.
                /// </summary>
                public AudUsdAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class ImpliedVolatilityRankAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\ImpliedVolatilityRank";
                public ImpliedVolatilityRankAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class GbpUsdAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\MP\\British Pound / U.S. Dollar";
                public GbpUsdAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class ForexAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "cls\\Forex";
                /// <summary>
                /// A two-part cls path, separate from z-dev\grp\Forex\Metal Rates even though Forex
                /// appears in both strings.
                /// </summary>
                public ForexAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class PlusFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Only this entry and the Enterprise entry below use feature as the first part.
                /// Each has a single leaf after it.
                /// </summary>
                public const string Name = "feature\\Plus";
                public PlusFeatureAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class VixEtfAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The middle part is Other2, not Other, so this value is ind\Other2\VIXETF. It
                /// differs in that one character from the ind\Other\... entries.
                /// </summary>
                public const string Name = "ind\\Other2\\VIXETF";
                public VixEtfAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UkConstructionAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "z-dev\\sec\\UK Stocks\\Construction Goods & Services";
                public UkConstructionAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class IndiaTextilesAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "z-dev\\sec\\India Stocks\\Textiles";
                /// <summary>
                /// FeatureCatalog is internal, so although this class and its Name are public,
                /// their effective accessibility is internal to the assembly.
                /// </summary>
                public IndiaTextilesAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class NeuralIndexStrengthAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Neural Index Strength";
                public NeuralIndexStrengthAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class LitecoinMoneroAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// This litecoin pair carries a leading z-dev, while mar\Crypto Pairs\Litecoin /
                /// Bitcoin above does not. The two paths differ in their first part as well as in
                /// their leaf.
                /// </summary>
                public const string Name = "z-dev\\mar\\Crypto Pairs\\Litecoin / Monero";
                public LitecoinMoneroAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class GbpJpyCrossAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\CP\\British Pound / Japanese Yen";
                public GbpJpyCrossAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanadaReitAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "sec\\Canada Stocks\\REIT";
                public CanadaReitAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SchwagerTrendWAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Schwager\\SchTrendW";
                public SchwagerTrendWAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class PredictiveAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Predictive";
                public PredictiveAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanadaDivServicesAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "sec\\Canada Stocks\\Diversified Services";
                /// <summary>
                /// A three-part sec path under Canada Stocks. The class name shortens the sector,
                /// but the string spells it out as Diversified Services.
                /// </summary>
                public CanadaDivServicesAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EnterpriseFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "feature\\Enterprise";
                /// <summary>
                /// feature\Enterprise is a two-part path. Applying this attribute passes that exact
                /// value to the base through this constructor.
                /// </summary>
                public EnterpriseFeatureAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UsCloudComputingAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "z-dev\\sec\\US Stocks\\Cloud Computing";
                public UsCloudComputingAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class VerifiedSeasonalAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Other2\\VerifiedSeasonal";
                /// <summary>
                /// Another ind\Other2 path, ind\Other2\VerifiedSeasonal. It is separate from the
                /// two-part ind\VerifiedResistanceZone, though both leaves start with Verified.
                /// </summary>
                public VerifiedSeasonalAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanadaLifeSciencesAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "sec\\Canada Stocks\\Life Sciences";
                public CanadaLifeSciencesAttribute() : base(Name) { }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class JplccAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Person\\JPLCC";
                /// <summary>
                /// Every attribute in this set follows the same pattern: the AttributeUsage line, a
                /// sealed class deriving from LicensedFeatureAttribute, a public const Name, and a
                /// parameterless constructor passing Name to the base.
                /// </summary>
                public JplccAttribute() : base(Name) { }
            }
        }
    }
}
