/*
 * Defines a catalog of marker attributes. Each one is a sealed subclass of
 * LicensedFeatureAttribute whose parameterless constructor passes a fixed, backslash-separated
 * path string to the base constructor. Putting one on a method or constructor attaches that path
 * to the member. The matching Name constant exposes the same text as a compile-time value, so it
 * can be used in other attribute arguments, switch labels or lookups. No class here holds state or
 * logic beyond that string. Both enclosing classes are partial, so the full catalog is the union
 * of all its parts, and each nested class name may be declared in only one of them.
 */
namespace Licensing {
	// These values are used for licensing.
	internal static partial class FeatureCatalog {
		public static partial class FeatureAttributes {
			/// <summary>
			/// Limiting the targets to methods and constructors makes it a compile error to place
			/// this attribute on a class, property or field. AllowMultiple keeps its default of
			/// false, so one member can carry this attribute only once, though it can carry several
			/// different feature attributes from this catalog.
			/// </summary>
			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class LrsiIndicatorFeature : LicensedFeatureAttribute {
				/// <summary>
				/// Because this is a const, its value is copied into every compiled use site, so
				/// changing the text means rebuilding every project that reads it. In source the
				/// doubled backslash is an escape, so the runtime string is ind\Other\LRSI:
				/// fourteen characters in three segments.
				/// </summary>
				public const string Name = "ind\\Other\\LRSI";

				/// <summary>
				/// The constructor takes no arguments and always forwards Name. Usage is therefore
				/// just [LrsiIndicatorFeature], and the path stored by the base class can never
				/// differ from the constant.
				/// </summary>
				public LrsiIndicatorFeature() : base(Name) {
				}
			}

			/// <summary>
			/// The public modifiers on these nested types are capped by the internal
			/// FeatureCatalog. None of these types or their constants can be reached from outside
			/// this assembly except through friend-assembly access.
			/// </summary>
			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class AudJpyFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The spaces and the spaced slash in the last segment are ordinary characters of
				/// the path. Any code that compares this string sees the whole text Australian
				/// Dollar / Japanese Yen as one segment.
				/// </summary>
				public const string Name = "mar\\CP\\Australian Dollar / Japanese Yen";

				public AudJpyFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class UsdZarFeature : LicensedFeatureAttribute {
				/// <summary>
				/// This path uses MP as its second segment, where AudJpyFeature uses CP. Grouping
				/// or matching on that segment therefore keeps these two sets of pairs apart.
				/// </summary>
				public const string Name = "mar\\MP\\U.S. Dollar / South African Rand";

				public UsdZarFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class NaturalGasFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Energies\\Natural Gas";

				public NaturalGasFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class UsdChfFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\MP\\U.S. Dollar / Swiss Franc";

				public UsdChfFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class LumberOldFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The z-dev prefix pushes the rest of the path one level deeper. Splitting this
				/// value on backslashes gives four segments (z-dev, mar, Softs and Lumber Old),
				/// while a plain market entry such as PlatinumFeature gives three.
				/// </summary>
				public const string Name = "z-dev\\mar\\Softs\\Lumber Old";

				public LumberOldFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CybersecurityStocksFeature : LicensedFeatureAttribute {
				public const string Name = "sec\\US Stocks\\Cybersecurity";

				public CybersecurityStocksFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class FrozenPorkBelliesFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\mar\\Meats\\Frozen Pork Bellies";

				public FrozenPorkBelliesFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class ConsumerCyclicalStocksFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The forward slash in Consumer/Cyclical is a literal character, not a separator
				/// like the escaped backslashes. The last segment therefore reads Consumer/Cyclical
				/// as a whole.
				/// </summary>
				public const string Name = "sec\\US Stocks\\Consumer/Cyclical";

				public ConsumerCyclicalStocksFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class PlatinumFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Metals\\Platinum";

				public PlatinumFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CardanoTetherFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Crypto Pairs\\Cardano / Tether";

				public CardanoTetherFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class UkEtfFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\sec\\ETFs\\United Kingdom";

				public UkEtfFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class FuturesFeature : LicensedFeatureAttribute {
				/// <summary>
				/// With only two segments, cls and Futures, this is one of the shortest paths here.
				/// Depths in this catalog range from two to four segments, so code that splits
				/// these values cannot assume a fixed count.
				/// </summary>
				public const string Name = "cls\\Futures";

				public FuturesFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class AustraliaTechTelecomStocksFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The ampersand needs no escaping in a C# string literal and stays in the value
				/// exactly as written.
				/// </summary>
				public const string Name = "z-dev\\sec\\Australia Stocks\\IT & Telecommunications";

				public AustraliaTechTelecomStocksFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class UkMiningIndustrialStocksFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\sec\\UK Stocks\\Mining & Industrial Goods";

				public UkMiningIndustrialStocksFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class SolanaFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CC\\Solana";

				public SolanaFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class AdxIndicatorFeature : LicensedFeatureAttribute {
				/// <summary>
				/// This value shares its first two segments with LrsiIndicatorFeature,
				/// ChVolumeFeature and CoveredCallFeature. A match on the ind\Other prefix alone
				/// would therefore cover all four.
				/// </summary>
				public const string Name = "ind\\Other\\ADX";

				public AdxIndicatorFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CorrelationFeature : LicensedFeatureAttribute {
				/// <summary>
				/// Correlation and Earnings sit directly under the feature segment.
				/// FeaturePack3Feature puts z-dev in front of feature, so its value starts with a
				/// different first segment even though feature appears in it.
				/// </summary>
				public const string Name = "feature\\Correlation";

				public CorrelationFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class ChfJpyFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CP\\Swiss Franc / Japanese Yen";

				public ChfJpyFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class GbpNzdFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CP\\British Pound / New Zealand Dollar";

				public GbpNzdFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class WilliamsProGoProfFeature : LicensedFeatureAttribute {
				/// <summary>
				/// Under z-dev this Williams entry has four segments. WilliamsForecastFeature and
				/// WilliamsSeasonalFeature use the three-segment ind\Williams path, so the three
				/// values do not share a common leading prefix.
				/// </summary>
				public const string Name = "z-dev\\ind\\Williams\\WilProGoProf";

				public WilliamsProGoProfFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class BitcoinFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CC\\Bitcoin";

				public BitcoinFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class RvTimeOscillatorFeature : LicensedFeatureAttribute {
				public const string Name = "ind\\Vince\\RVTimeOsc";

				public RvTimeOscillatorFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class FiveGStocksFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The class is spelled FiveG because a C# identifier cannot start with a digit.
				/// The value itself keeps 5G as its last segment.
				/// </summary>
				public const string Name = "sec\\US Stocks\\5G";

				public FiveGStocksFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class UsdJpyFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\MP\\U.S. Dollar / Japanese Yen";

				public UsdJpyFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class EurNzdFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CP\\Euro / New Zealand Dollar";

				public EurNzdFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class GbpAudFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CP\\British Pound / Australian Dollar";

				public GbpAudFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class NeoTetherFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Crypto Pairs\\NEO / Tether";

				public NeoTetherFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class IndiaPharmaceuticalsFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\sec\\India Stocks\\Pharmaceuticals";

				public IndiaPharmaceuticalsFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class FeaturePack3Feature : LicensedFeatureAttribute {
				/// <summary>
				/// The dot in FP3.0 is plain text inside the last segment, and no code here gives
				/// it any separate meaning.
				/// </summary>
				public const string Name = "z-dev\\feature\\FP3.0";

				public FeaturePack3Feature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CanadaIndicesFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\sec\\Canada Stocks\\Canada Indices";

				public CanadaIndicesFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class EthereumClassicFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Crypto Pairs\\Ethereum Classic / Ethereum";

				public EthereumClassicFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CanadaIndustrialsFeature : LicensedFeatureAttribute {
				public const string Name = "sec\\Canada Stocks\\Industrials";

				public CanadaIndustrialsFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class ChVolumeFeature : LicensedFeatureAttribute {
				public const string Name = "ind\\Other\\CHVOL";

				public ChVolumeFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class EnterpriseStockPackFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The mixed-case first segment, stockPack, differs from the all-lowercase first
				/// segments used elsewhere in this file. An ordinal comparison would treat
				/// stockpack or any other casing as a different string.
				/// </summary>
				public const string Name = "stockPack\\Enterprise";

				public EnterpriseStockPackFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class IndiaManufacturingStocksFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\sec\\India Stocks\\Manufacturing";

				public IndiaManufacturingStocksFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class AudChfFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CP\\Australian Dollar / Swiss Franc";

				public AudChfFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class Version10Feature : LicensedFeatureAttribute {
				/// <summary>
				/// The class name cannot contain the dot in vp10.0, so the name and the value
				/// differ in form. Read the constant, not the class name, when you need the exact
				/// path.
				/// </summary>
				public const string Name = "ver\\vp10.0";

				public Version10Feature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class SilverInrFeature : LicensedFeatureAttribute {
				/// <summary>
				/// Up to the slash in its last segment, this value matches SilverBrlFeature. A
				/// prefix match on z-dev\mar\MR would therefore accept both.
				/// </summary>
				public const string Name = "z-dev\\mar\\MR\\Silver / Indian Rupee";

				public SilverInrFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class SharePriceIndex200Feature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\mar\\Indices\\Share Price Index 200";

				public SharePriceIndex200Feature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CanadaGoldMiningFeature : LicensedFeatureAttribute {
				public const string Name = "sec\\Canada Stocks\\Gold Mining";

				public CanadaGoldMiningFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class TwoYearTreasuryNotesFeature : LicensedFeatureAttribute {
				/// <summary>
				/// As with FiveGStocksFeature, the leading digit in 2 Year is spelled out in the
				/// class name because identifiers cannot begin with a digit.
				/// </summary>
				public const string Name = "mar\\Interest Rates\\2 Year U.S. Treasury Notes";

				public TwoYearTreasuryNotesFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class BitcoinTetherFeature : LicensedFeatureAttribute {
				/// <summary>
				/// This pair sits under Crypto Pairs, while BitcoinFeature sits under CC. The two
				/// values differ from the second segment on and are separate features.
				/// </summary>
				public const string Name = "mar\\Crypto Pairs\\Bitcoin / Tether";

				public BitcoinTetherFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class EarningsFeature : LicensedFeatureAttribute {
				public const string Name = "feature\\Earnings";

				public EarningsFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CoveredCallFeature : LicensedFeatureAttribute {
				public const string Name = "ind\\Other\\CoveredCall";

				public CoveredCallFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class AustraliaHydrocarbonBioFuelsFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\sec\\Australia Stocks\\Hydrocarbon & Bio Fuels";

				public AustraliaHydrocarbonBioFuelsFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class QtumFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CC\\Qtum";

				public QtumFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class UsdBrlFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\MP\\U.S. Dollar / Brazilian Real";

				public UsdBrlFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class GasBitcoinFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Crypto Pairs\\Gas / Bitcoin";

				public GasBitcoinFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class WilliamsForecastFeature : LicensedFeatureAttribute {
				public const string Name = "ind\\Williams\\WilForecast";

				public WilliamsForecastFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class MajorForexPairsFeature : LicensedFeatureAttribute {
				/// <summary>
				/// This is the only entry in this part whose first segment is grp. Its last
				/// segment, Major Pairs, contains a space.
				/// </summary>
				public const string Name = "grp\\Forex\\Major Pairs";

				public MajorForexPairsFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class CanadaFinancialServicesFeature : LicensedFeatureAttribute {
				public const string Name = "sec\\Canada Stocks\\Financial Services";

				public CanadaFinancialServicesFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class SilverBrlFeature : LicensedFeatureAttribute {
				public const string Name = "z-dev\\mar\\MR\\Silver / Brazilian Real";

				public SilverBrlFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class RbobGasolineFeature : LicensedFeatureAttribute {
				/// <summary>
				/// This value shares the mar\Energies prefix with NaturalGasFeature and differs
				/// only in the last segment.
				/// </summary>
				public const string Name = "mar\\Energies\\RBOB Gasoline";

				public RbobGasolineFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class GbpChfFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\CP\\British Pound / Swiss Franc";

				public GbpChfFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class WilliamsSeasonalFeature : LicensedFeatureAttribute {
				public const string Name = "ind\\Williams\\WilSeasonal";

				public WilliamsSeasonalFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class BitcoinCashFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The value of BitcoinFeature is a leading substring of this one. A StartsWith
				/// test on mar\CC\Bitcoin would also accept mar\CC\Bitcoin Cash; only a
				/// whole-string comparison tells the two apart.
				/// </summary>
				public const string Name = "mar\\CC\\Bitcoin Cash";

				public BitcoinCashFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class IconEthereumFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Crypto Pairs\\Icon / Ethereum";

				public IconEthereumFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class LitecoinTetherFeature : LicensedFeatureAttribute {
				public const string Name = "mar\\Crypto Pairs\\Litecoin / Tether";

				public LitecoinTetherFeature() : base(Name) {
				}
			}

			[global::System.AttributeUsage(global::System.AttributeTargets.Method | global::System.AttributeTargets.Constructor)]
			public sealed class MiniCornFeature : LicensedFeatureAttribute {
				/// <summary>
				/// The compiler rejects a duplicate nested class name in any part of
				/// FeatureAttributes. It does not check that Name values are unique, so two classes
				/// could silently carry the same path text.
				/// </summary>
				public const string Name = "mar\\Grains\\Mini Corn";

				public MiniCornFeature() : base(Name) {
				}
			}
		}
	}
}
