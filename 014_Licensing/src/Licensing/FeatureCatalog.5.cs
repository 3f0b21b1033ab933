#pragma warning disable 1591

namespace Licensing {
  internal static partial class FeatureCatalog {
    public static partial class FeatureAttributes {
      public sealed partial class GoldCanadianDollarFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
      
        /// <summary>
        /// The constructor takes no arguments and forwards a fixed verbatim literal, so every
        /// application of this attribute carries the same path. The @ prefix keeps each backslash
        /// literal, so "z-dev\mar\MR\Gold / Canadian Dollar" holds three backslashes and four
        /// segments: z-dev, mar, MR and "Gold / Canadian Dollar". The spaces and the forward slash
        /// stay inside that last segment.
        /// </summary>
        public GoldCanadianDollarFeature() : base(@"z-dev\mar\MR\Gold / Canadian Dollar") {}
      }
      
      /// <summary>
      /// The targets are combined with a bitwise OR, so the attribute compiles only on constructors
      /// and methods; placing it on a class, property or field is a compile error. AllowMultiple
      /// keeps its default of false, so the same feature cannot be applied twice to one member.
      /// Different feature attributes can still be stacked on that member.
      /// </summary>
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class USDollarIndexFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Being const, this literal is copied into every caller at compile time. After the text
        /// changes, callers built against the old value keep the old text until they are
        /// recompiled. A const can also serve as a switch case label or as an argument to another
        /// attribute, which a static readonly field cannot.
        /// </summary>
        public const string Name = @"mar\Currencies\U.S. Dollar IDX";
      
        /// <summary>
        /// The argument repeats Name character for character, and editing one literal without the
        /// other leaves the constant and the string handed to the base out of step. Without the @
        /// prefix, \U would begin an eight-digit Unicode escape and this literal would not compile.
        /// </summary>
        public USDollarIndexFeature() : base(@"mar\Currencies\U.S. Dollar IDX") {}
      }
      
      /// <summary>
      /// Because the class is sealed, a reflection lookup for CottonFeature on a member can match
      /// only this exact type, never a subclass of it.
      /// </summary>
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class CottonFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Three segments: mar, Softs and Cotton. The first two segments group this entry with
        /// OrangeJuiceFeature under mar\Softs.
        /// </summary>
        public const string Name = @"mar\Softs\Cotton";
      
        /// <summary>
        /// A public parameterless constructor is what lets the attribute be written bare, as
        /// [CottonFeature]. Adding a required parameter would break every existing application of
        /// it.
        /// </summary>
        public CottonFeature() : base(@"mar\Softs\Cotton") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class CommodityEtfFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The first segment here is sec. Across this catalog, first segments are mar, sec, ind,
        /// cat or z-dev, and a z-dev path is mostly followed by one of the others, as in
        /// z-dev\ind\Fibonacci or z-dev\sec\India Stocks\Infrastructure.
        /// </summary>
        public const string Name = @"sec\ETFs\Commodity";
      
        public CommodityEtfFeature() : base(@"sec\ETFs\Commodity") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UsDollarIsraeliShekelFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Dots, spaces and the forward slash are ordinary characters in a verbatim string and need
        /// no escaping; only a double quote would have to be doubled there.
        /// </summary>
        public const string Name = @"mar\MP\U.S. Dollar / Israeli Shekel";
      
        public UsDollarIsraeliShekelFeature() : base(@"mar\MP\U.S. Dollar / Israeli Shekel") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class DeltaIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Two segments, the same depth as z-dev\RnD and z-dev\StockClubCandidate. Path depth in
        /// this catalog runs from two to four segments, and four is reached only by paths that
        /// begin with z-dev.
        /// </summary>
        public const string Name = @"ind\Delta";
      
        public DeltaIndicatorFeature() : base(@"ind\Delta") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class TenYearTreasuryNotesFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The last segment starts with a digit right after a backslash, which matters for how the
        /// literal is written.
        /// </summary>
        public const string Name = @"mar\Interest Rates\10 Year U.S. Treasury Notes";
      
        /// <summary>
        /// In a regular string, \1 is not a valid escape and would stop compilation. The verbatim
        /// form keeps the backslash followed by "10 Year" as plain text.
        /// </summary>
        public TenYearTreasuryNotesFeature() : base(@"mar\Interest Rates\10 Year U.S. Treasury Notes") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class FibonacciIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The leading z-dev segment makes this a different string from any path that starts with
        /// ind. Under ordinal comparison, "ind\Fibonacci" and "z-dev\ind\Fibonacci" are not equal.
        /// </summary>
        public const string Name = @"z-dev\ind\Fibonacci";
      
        public FibonacciIndicatorFeature() : base(@"z-dev\ind\Fibonacci") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class AustralianDollarFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Currencies\Australian Dollar";
      
        public AustralianDollarFeature() : base(@"mar\Currencies\Australian Dollar") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class ResearchDevelopmentFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Only two segments, with RnD placed directly under z-dev rather than under one of the
        /// other first segments.
        /// </summary>
        public const string Name = @"z-dev\RnD";
      
        public ResearchDevelopmentFeature() : base(@"z-dev\RnD") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class AiMomentumIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Letter case is part of the value: the leaf is AIMomentum, while the class name spells
        /// AiMomentum. Under ordinal, case-sensitive comparison, a path cased the other way would
        /// not match this one.
        /// </summary>
        public const string Name = @"ind\Other\AIMomentum";
      
        public AiMomentumIndicatorFeature() : base(@"ind\Other\AIMomentum") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class PredictionAccuracyIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Four segments. The third, Other, also appears in ind\Other\AIMomentum,
        /// ind\Other\Ichimoku, ind\Other\Keltner and ind\Other\SOLRIFEN, but here it sits behind
        /// the extra z-dev segment.
        /// </summary>
        public const string Name = @"z-dev\ind\Other\PredictionAccuracy";
      
        public PredictionAccuracyIndicatorFeature() : base(@"z-dev\ind\Other\PredictionAccuracy") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class NeoEthereumFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The pair name is a single segment, "NEO / Ethereum", with its spaces and slash kept as
        /// written; it sits under the second segment "Crypto Pairs", which itself contains a space.
        /// </summary>
        public const string Name = @"mar\Crypto Pairs\NEO / Ethereum";
      
        public NeoEthereumFeature() : base(@"mar\Crypto Pairs\NEO / Ethereum") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class CardanoFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Single coins such as Cardano and Dogecoin sit under mar\CC, while pairs sit under
        /// mar\Crypto Pairs. The two second segments are different strings, so each path must be
        /// copied exactly as written.
        /// </summary>
        public const string Name = @"mar\CC\Cardano";
      
        public CardanoFeature() : base(@"mar\CC\Cardano") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class CanadaConsumerGoodsServicesFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The ampersand is a plain character in a C# string literal and needs no escaping here.
        /// </summary>
        public const string Name = @"sec\Canada Stocks\Consumer Goods & Services";
      
        /// <summary>
        /// Like every constructor in this catalog, the body is empty; its only work is supplying
        /// the path to the base constructor.
        /// </summary>
        public CanadaConsumerGoodsServicesFeature() : base(@"sec\Canada Stocks\Consumer Goods & Services") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class DogecoinFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\CC\Dogecoin";
      
        public DogecoinFeature() : base(@"mar\CC\Dogecoin") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class RippleTetherFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Crypto Pairs\Ripple / Tether";
      
        public RippleTetherFeature() : base(@"mar\Crypto Pairs\Ripple / Tether") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class RoughRiceFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Shares the prefix mar\Grains with OatsFeature; only the leaf segment separates the two.
        /// </summary>
        public const string Name = @"mar\Grains\Rough Rice";
      
        public RoughRiceFeature() : base(@"mar\Grains\Rough Rice") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class GrainsFuturesFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The only path whose first segment is cat. It shares the word Grains with
        /// mar\Grains\Rough Rice and mar\Grains\Oats but in another position, so neither path is a
        /// prefix of the other.
        /// </summary>
        public const string Name = @"cat\Futures\Grains";
      
        public GrainsFuturesFeature() : base(@"cat\Futures\Grains") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UsConsumerNonCyclicalFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The forward slash in "Consumer/Non-Cyclical" sits inside the leaf. Counting backslashes,
        /// the path therefore has three segments: sec, US Stocks and Consumer/Non-Cyclical.
        /// </summary>
        public const string Name = @"sec\US Stocks\Consumer/Non-Cyclical";
      
        public UsConsumerNonCyclicalFeature() : base(@"sec\US Stocks\Consumer/Non-Cyclical") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UsCannabisStocksFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"sec\US Stocks\Cannabis";
      
        public UsCannabisStocksFeature() : base(@"sec\US Stocks\Cannabis") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class IndiaInfrastructureStocksFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Four segments, in the form z-dev followed by a sec-style path.
        /// </summary>
        public const string Name = @"z-dev\sec\India Stocks\Infrastructure";
      
        public IndiaInfrastructureStocksFeature() : base(@"z-dev\sec\India Stocks\Infrastructure") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class QtumEthereumFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Crypto Pairs\Qtum / Ethereum";
      
        public QtumEthereumFeature() : base(@"mar\Crypto Pairs\Qtum / Ethereum") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class SilverMexicanPesoFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Same shape as the other z-dev\mar\MR entries: four segments, with a metal and a currency
        /// joined by " / " in the leaf.
        /// </summary>
        public const string Name = @"z-dev\mar\MR\Silver / Mexican Peso";
      
        public SilverMexicanPesoFeature() : base(@"z-dev\mar\MR\Silver / Mexican Peso") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class GoldFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Although mar\Metals\Gold and z-dev\mar\MR\Gold / Japanese Yen both contain Gold, each
        /// Name is a whole string. Tagging a member with GoldFeature carries only mar\Metals\Gold.
        /// </summary>
        public const string Name = @"mar\Metals\Gold";
      
        public GoldFeature() : base(@"mar\Metals\Gold") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class IndiaTechnologiesStocksFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"z-dev\sec\India Stocks\Technologies";
      
        public IndiaTechnologiesStocksFeature() : base(@"z-dev\sec\India Stocks\Technologies") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class BitcoinCashBitcoinFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The leaf "Bitcoin Cash / Bitcoin" contains Bitcoin twice, and the whole text is one
        /// segment after Crypto Pairs.
        /// </summary>
        public const string Name = @"mar\Crypto Pairs\Bitcoin Cash / Bitcoin";
      
        public BitcoinCashBitcoinFeature() : base(@"mar\Crypto Pairs\Bitcoin Cash / Bitcoin") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class ZcashBitcoinFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Crypto Pairs\Zcash / Bitcoin";
      
        public ZcashBitcoinFeature() : base(@"mar\Crypto Pairs\Zcash / Bitcoin") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class IchimokuIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"ind\Other\Ichimoku";
      
        public IchimokuIndicatorFeature() : base(@"ind\Other\Ichimoku") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class CanadaBaseMetalsFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"sec\Canada Stocks\Base Metals";
      
        public CanadaBaseMetalsFeature() : base(@"sec\Canada Stocks\Base Metals") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class OatsFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Grains\Oats";
      
        public OatsFeature() : base(@"mar\Grains\Oats") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class TreasuryBondsFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// One of three entries under mar\Interest Rates, alongside the 10 Year notes and the Ultra
        /// bonds. "U.S. Treasury Bonds" is not a prefix of "Ultra U.S. Treasury Bonds", since the
        /// leaves start differently.
        /// </summary>
        public const string Name = @"mar\Interest Rates\U.S. Treasury Bonds";
      
        public TreasuryBondsFeature() : base(@"mar\Interest Rates\U.S. Treasury Bonds") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class EMiniSpFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The leaf "E-Mini S&amp;P 500" keeps its hyphen, ampersand, spaces and digits exactly as
        /// typed.
        /// </summary>
        public const string Name = @"mar\Indices\E-Mini S&P 500";
      
        public EMiniSpFeature() : base(@"mar\Indices\E-Mini S&P 500") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UsServicesStocksFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"sec\US Stocks\Services";
      
        public UsServicesStocksFeature() : base(@"sec\US Stocks\Services") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class EthereumBitcoinFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Crypto Pairs\Ethereum / Bitcoin";
      
        public EthereumBitcoinFeature() : base(@"mar\Crypto Pairs\Ethereum / Bitcoin") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class WilliamsPsiIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The leaf WILPSI is all upper case, while the class name uses Psi. Only the literal, not
        /// the class name, is what reaches the base constructor.
        /// </summary>
        public const string Name = @"ind\Williams\WILPSI";
      
        public WilliamsPsiIndicatorFeature() : base(@"ind\Williams\WILPSI") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class EuroYenFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// mar\CP here, mar\MP for the dollar and shekel pair, and z-dev\mar\MR for the metal pairs
        /// are distinct path pieces, so currency pairs do not share one prefix.
        /// </summary>
        public const string Name = @"mar\CP\Euro / Japanese Yen";
      
        public EuroYenFeature() : base(@"mar\CP\Euro / Japanese Yen") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class EuroPoundFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\CP\Euro / British Pound";
      
        public EuroPoundFeature() : base(@"mar\CP\Euro / British Pound") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class WilliamsEmaIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Another ind\Williams path, with an upper-case leaf; WilStopIndicatorFeature uses mixed
        /// case and sits under z-dev instead.
        /// </summary>
        public const string Name = @"ind\Williams\WILEMAI";
      
        public WilliamsEmaIndicatorFeature() : base(@"ind\Williams\WILEMAI") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class SeasonalIndexFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Other2 is a separate segment from Other; a path under ind\Other does not cover this one
        /// by string equality.
        /// </summary>
        public const string Name = @"z-dev\ind\Other2\SeasonalIndex";
      
        public SeasonalIndexFeature() : base(@"z-dev\ind\Other2\SeasonalIndex") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class KeltnerIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"ind\Other\Keltner";
      
        public KeltnerIndicatorFeature() : base(@"ind\Other\Keltner") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class RedCompressIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The class name drops the RV that begins the leaf, while the literal keeps RVRedCompress
        /// in full.
        /// </summary>
        public const string Name = @"ind\Vince\RVRedCompress";
      
        public RedCompressIndicatorFeature() : base(@"ind\Vince\RVRedCompress") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class InternationalEtfFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"sec\ETFs\International";
      
        public InternationalEtfFeature() : base(@"sec\ETFs\International") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class SolrifenIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"ind\Other\SOLRIFEN";
      
        public SolrifenIndicatorFeature() : base(@"ind\Other\SOLRIFEN") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class StockClubCandidateFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Two segments, with the leaf directly under z-dev like z-dev\RnD.
        /// </summary>
        public const string Name = @"z-dev\StockClubCandidate";
      
        public StockClubCandidateFeature() : base(@"z-dev\StockClubCandidate") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class StellarTetherFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Crypto Pairs\Stellar / Tether";
      
        public StellarTetherFeature() : base(@"mar\Crypto Pairs\Stellar / Tether") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class BrentCrudeFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Three segments: mar, Energies and Brent Crude, with the space kept inside the leaf.
        /// </summary>
        public const string Name = @"mar\Energies\Brent Crude";
      
        public BrentCrudeFeature() : base(@"mar\Energies\Brent Crude") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UltraTreasuryBondsFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Shares mar\Interest Rates with the treasury notes and bonds entries; the leaf starts
        /// with Ultra.
        /// </summary>
        public const string Name = @"mar\Interest Rates\Ultra U.S. Treasury Bonds";
      
        public UltraTreasuryBondsFeature() : base(@"mar\Interest Rates\Ultra U.S. Treasury Bonds") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UkRetailPersonalGoodsFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The ampersand in "Retail &amp; Personal Goods" is literal text, and the path has four
        /// segments because it starts with z-dev.
        /// </summary>
        public const string Name = @"z-dev\sec\UK Stocks\Retail & Personal Goods";
      
        public UkRetailPersonalGoodsFeature() : base(@"z-dev\sec\UK Stocks\Retail & Personal Goods") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class GoldJapaneseYenFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"z-dev\mar\MR\Gold / Japanese Yen";
      
        public GoldJapaneseYenFeature() : base(@"z-dev\mar\MR\Gold / Japanese Yen") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UsTransportationStocksFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"sec\US Stocks\Transportation";
      
        public UsTransportationStocksFeature() : base(@"sec\US Stocks\Transportation") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class DjuaIndexFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The leaf DJUA is upper case, while DaxIndexFeature uses "Dax"; each is stored exactly as
        /// written.
        /// </summary>
        public const string Name = @"mar\Indices\DJUA";
      
        public DjuaIndexFeature() : base(@"mar\Indices\DJUA") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class UkFoodsBeveragesFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"z-dev\sec\UK Stocks\Foods & Beverages";
      
        public UkFoodsBeveragesFeature() : base(@"z-dev\sec\UK Stocks\Foods & Beverages") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class AustralianCanadianDollarFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\CP\Australian Dollar / Canadian Dollar";
      
        public AustralianCanadianDollarFeature() : base(@"mar\CP\Australian Dollar / Canadian Dollar") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class WilStopIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Unlike ind\Williams\WILPSI and ind\Williams\WILEMAI, this path starts with z-dev and
        /// uses the mixed-case leaf WilStop.
        /// </summary>
        public const string Name = @"z-dev\ind\Williams\WilStop";
      
        public WilStopIndicatorFeature() : base(@"z-dev\ind\Williams\WilStop") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class DaxIndexFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"mar\Indices\Dax";
      
        public DaxIndexFeature() : base(@"mar\Indices\Dax") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class StockPack2014BFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Three segments, with special as the second; the leaf contains spaces and is taken whole.
        /// </summary>
        public const string Name = @"z-dev\special\Stock Pack 2014B";
      
        public StockPack2014BFeature() : base(@"z-dev\special\Stock Pack 2014B") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class SilverJapaneseYenFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        public const string Name = @"z-dev\mar\MR\Silver / Japanese Yen";
      
        public SilverJapaneseYenFeature() : base(@"z-dev\mar\MR\Silver / Japanese Yen") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class OrangeJuiceFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The space in Orange Juice is part of the leaf segment.
        /// </summary>
        public const string Name = @"mar\Softs\Orange Juice";
      
        public OrangeJuiceFeature() : base(@"mar\Softs\Orange Juice") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class PriceOscIndicatorFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// The leaf RVPriceOsc keeps the RV that the class name PriceOscIndicatorFeature leaves
        /// out.
        /// </summary>
        public const string Name = @"ind\Vince\RVPriceOsc";
      
        public PriceOscIndicatorFeature() : base(@"ind\Vince\RVPriceOsc") {}
      }
      
      [global::System.AttributeUsage(global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method)]
      public sealed class LeveragedBullEtfFeature : global::Licensing.FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute {
        /// <summary>
        /// Sealed with a parameterless public constructor like every class before it, so
        /// [LeveragedBullEtfFeature] applies with no arguments and always supplies
        /// sec\ETFs\Leveraged Bull.
        /// </summary>
        public const string Name = @"sec\ETFs\Leveraged Bull";
      
        public LeveragedBullEtfFeature() : base(@"sec\ETFs\Leveraged Bull") {}
      }
    }
  }
}
#pragma warning restore 1591
