/*
 * Declares a set of sealed attribute types that each bind one fixed, backslash-separated key
 * string to LicensedFeatureAttribute, so that constructors and methods can be marked with that
 * key. Each type holds its key in a public const Name, and the parameterless constructors hand the
 * same literal to the base class. The key is thus available two ways: at compile time through
 * Name, and at run time through the attribute instance that reflection builds when the attribute
 * is read. No state is shared between the types and no call order is needed. FeatureCatalog and
 * FeatureAttributes are both partial, so further members may join these classes in other
 * declarations.
 */
namespace Licensing
{
    internal static partial class FeatureCatalog
    {
        public static partial class FeatureAttributes
        {
            /// <summary>
            /// Limits the attribute to constructors and methods, so putting it on a class or
            /// property is a compile error. AllowMultiple is left at its default of false, so a
            /// member can carry this attribute at most once.
            /// </summary>
            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class StockPack2018Feature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Name is const, so its value is copied into every referencing site at compile
                /// time, and code that uses it must be recompiled if the key changes. The doubled
                /// backslash is a C# escape, so the runtime value is stockPack\2018, with two
                /// segments.
                /// </summary>
                public const string Name = "stockPack\\2018";
                /// <summary>
                /// Passes a literal rather than Name, so the two strings must be kept identical
                /// character for character. Nothing here ties them together, and a mismatch would
                /// make the compile-time key differ from the one handed to
                /// LicensedFeatureAttribute.
                /// </summary>
                public StockPack2018Feature() : base("stockPack\\2018")
                {
                }
            }

            /// <summary>
            /// Same usage rule as above: only constructors and methods, and once per member.
            /// </summary>
            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class StockPackSocialFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Runtime value stockPack\Social shares the leading stockPack segment with
                /// StockPack2018Feature; only the second segment tells the two keys apart.
                /// </summary>
                public const string Name = "stockPack\\Social";
                public StockPackSocialFeature() : base("stockPack\\Social")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class EMiniJapaneseYenFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Unescapes to three segments: mar, Currencies and E-Mini Japanese Yen. The spaces
                /// and hyphen in the last segment are part of the key and are kept exactly as
                /// written.
                /// </summary>
                public const string Name = "mar\\Currencies\\E-Mini Japanese Yen";
                public EMiniJapaneseYenFeature() : base("mar\\Currencies\\E-Mini Japanese Yen")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class WilliamsVixFixFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Four segments starting with z-dev, where the hyphen is an ordinary character,
                /// not an escape. The last segment, WilVixFix, is not derived from the class name.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WilVixFix";
                public WilliamsVixFixFeature() : base("z-dev\\ind\\Williams\\WilVixFix")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class ComexMiniSilverFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The key keeps the mixed-case miNY. Because the key is a literal and not built
                /// from the class name, renaming the class leaves the key unchanged.
                /// </summary>
                public const string Name = "mar\\Metals\\COMEX miNY Silver";
                public ComexMiniSilverFeature() : base("mar\\Metals\\COMEX miNY Silver")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class DashFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Three short segments: mar, CC and Dash.
                /// </summary>
                public const string Name = "mar\\CC\\Dash";
                public DashFeature() : base("mar\\CC\\Dash")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class MicroRussell2000Feature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The 2000 in the last segment is plain text inside the string, not a number the
                /// code reads.
                /// </summary>
                public const string Name = "mar\\Indices\\Micro E-Mini Russell 2000";
                public MicroRussell2000Feature() : base("mar\\Indices\\Micro E-Mini Russell 2000")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class EuroCanadianDollarFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// In mar\CP\Euro / Canadian Dollar only the two doubled backslashes are escapes.
                /// The spaced forward slash is a literal character inside the third segment, so the
                /// key still has three segments.
                /// </summary>
                public const string Name = "mar\\CP\\Euro / Canadian Dollar";
                public EuroCanadianDollarFeature() : base("mar\\CP\\Euro / Canadian Dollar")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UsStocksUtilitiesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Begins with sec followed by US Stocks, a segment with an embedded space.
                /// Segments are taken verbatim, so an extra or trailing space would give a
                /// different string.
                /// </summary>
                public const string Name = "sec\\US Stocks\\Utilities";
                public UsStocksUtilitiesFeature() : base("sec\\US Stocks\\Utilities")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class WilliamsWilAdFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The final segment is WILAD in upper case while the class is named WilAd; the key
                /// keeps the case as written.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WILAD";
                public WilliamsWilAdFeature() : base("z-dev\\ind\\Williams\\WILAD")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class ImpliedVolatilityPctFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Only two segments, ind and ImpliedVolatilityPct, unlike the three- and
                /// four-segment keys around it.
                /// </summary>
                public const string Name = "ind\\ImpliedVolatilityPct";
                public ImpliedVolatilityPctFeature() : base("ind\\ImpliedVolatilityPct")
                {
                }
            }

            /// <summary>
            /// Constructors are valid targets too, so marking a constructor with LeanHogsFeature
            /// attaches the key mar\Meats\Lean Hogs to it.
            /// </summary>
            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class LeanHogsFeature : LicensedFeatureAttribute
            {
                public const string Name = "mar\\Meats\\Lean Hogs";
                public LeanHogsFeature() : base("mar\\Meats\\Lean Hogs")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class CanadianDollarJapaneseYenFeature : LicensedFeatureAttribute
            {
                public const string Name = "mar\\CP\\Canadian Dollar / Japanese Yen";
                /// <summary>
                /// Parameterless, so the attribute is written without arguments and its key cannot
                /// vary from one use to another.
                /// </summary>
                public CanadianDollarJapaneseYenFeature() : base("mar\\CP\\Canadian Dollar / Japanese Yen")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UsConglomeratesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// One of several keys in this set under the sec\US Stocks prefix, alongside
                /// Utilities, Basic Materials and Financial.
                /// </summary>
                public const string Name = "sec\\US Stocks\\Conglomerates";
                public UsConglomeratesFeature() : base("sec\\US Stocks\\Conglomerates")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class EMiniLightSweetCrudeOilFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Spells mini in lower case, while other keys use E-Mini. Keys are kept exactly as
                /// written, not normalised, so the two spellings are different strings.
                /// </summary>
                public const string Name = "mar\\Energies\\E-mini Light Sweet Crude Oil";
                public EMiniLightSweetCrudeOilFeature() : base("mar\\Energies\\E-mini Light Sweet Crude Oil")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UkInvestmentFinancialServicesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The ampersand is an ordinary character in a C# string, so Investment &amp;
                /// Financial Services stays one segment, spaces included. With z-dev first, the key
                /// has four segments.
                /// </summary>
                public const string Name = "z-dev\\sec\\UK Stocks\\Investment & Financial Services";
                public UkInvestmentFinancialServicesFeature() : base("z-dev\\sec\\UK Stocks\\Investment & Financial Services")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class CanadaDiversifiedTechnologyFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Three segments under sec: Canada Stocks, then Diversified Technology.
                /// </summary>
                public const string Name = "sec\\Canada Stocks\\Diversified Technology";
                public CanadaDiversifiedTechnologyFeature() : base("sec\\Canada Stocks\\Diversified Technology")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class SchwagerDbFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// ind\Schwager\SchDB has no z-dev segment in front, unlike the SchIndex key that
                /// shares the Schwager segment.
                /// </summary>
                public const string Name = "ind\\Schwager\\SchDB";
                public SchwagerDbFeature() : base("ind\\Schwager\\SchDB")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class HarmonicPatternsFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Shares the ind\Other prefix with CandlestickPatterns and VolumeMomentumMeasure
                /// further down.
                /// </summary>
                public const string Name = "ind\\Other\\HarmonicPatterns";
                public HarmonicPatternsFeature() : base("ind\\Other\\HarmonicPatterns")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UkOilGasUtilitiesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The commas and ampersand in Oil, Gas, &amp; Utilities are literal characters,
                /// and the whole phrase is the fourth segment.
                /// </summary>
                public const string Name = "z-dev\\sec\\UK Stocks\\Oil, Gas, & Utilities";
                public UkOilGasUtilitiesFeature() : base("z-dev\\sec\\UK Stocks\\Oil, Gas, & Utilities")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class SchwagerIndexFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Compared with SchwagerDbFeature, this key has z-dev before ind\Schwager, giving
                /// four segments instead of three.
                /// </summary>
                public const string Name = "z-dev\\ind\\Schwager\\SchIndex";
                public SchwagerIndexFeature() : base("z-dev\\ind\\Schwager\\SchIndex")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UsDollarMexicanPesoFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// In U.S. Dollar / Mexican Peso the periods and forward slash are literal, so the
                /// third segment is the whole pair name.
                /// </summary>
                public const string Name = "mar\\MP\\U.S. Dollar / Mexican Peso";
                public UsDollarMexicanPesoFeature() : base("mar\\MP\\U.S. Dollar / Mexican Peso")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class NewZealandDollarUsDollarFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Shares the mar\MP prefix with UsDollarMexicanPesoFeature and differs only in the
                /// third segment.
                /// </summary>
                public const string Name = "mar\\MP\\New Zealand Dollar / U.S. Dollar";
                public NewZealandDollarUsDollarFeature() : base("mar\\MP\\New Zealand Dollar / U.S. Dollar")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class GoldEuroFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// z-dev\mar\MR\Gold / Euro has four segments. The same z-dev\mar\MR prefix appears
                /// in SilverUsDollarFeature and GoldCanadianDollarFeature.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Gold / Euro";
                public GoldEuroFeature() : base("z-dev\\mar\\MR\\Gold / Euro")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UsBasicMaterialsFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Another key under sec\US Stocks, ending in the two-word segment Basic Materials.
                /// </summary>
                public const string Name = "sec\\US Stocks\\Basic Materials";
                public UsBasicMaterialsFeature() : base("sec\\US Stocks\\Basic Materials")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class VinceRvffFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// ind\Vince\RVFF: three segments, the last in upper case.
                /// </summary>
                public const string Name = "ind\\Vince\\RVFF";
                public VinceRvffFeature() : base("ind\\Vince\\RVFF")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class Ftse100Feature : LicensedFeatureAttribute
            {
                /// <summary>
                /// mar\Indices\FTSE 100 has no z-dev segment, while the S&amp;P 500 and NASDAQ 100
                /// keys further down do, so these index keys do not all share one prefix.
                /// </summary>
                public const string Name = "mar\\Indices\\FTSE 100";
                public Ftse100Feature() : base("mar\\Indices\\FTSE 100")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class TraderGpsFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// z-dev\ind\TraderGPS has three segments. It is the only key here that puts a
                /// single name directly after z-dev\ind; the Williams and Schwager keys add another
                /// segment first.
                /// </summary>
                public const string Name = "z-dev\\ind\\TraderGPS";
                public TraderGpsFeature() : base("z-dev\\ind\\TraderGPS")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class SilverFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// mar\Metals\Silver is a separate string from the COMEX miNY Silver and E-Mini
                /// Silver keys, and each has its own attribute type.
                /// </summary>
                public const string Name = "mar\\Metals\\Silver";
                public SilverFeature() : base("mar\\Metals\\Silver")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class FiveYearTreasuryNotesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The segment 5 Year U.S. Treasury Notes begins with a digit and contains periods,
                /// all kept verbatim.
                /// </summary>
                public const string Name = "mar\\Interest Rates\\5 Year U.S. Treasury Notes";
                public FiveYearTreasuryNotesFeature() : base("mar\\Interest Rates\\5 Year U.S. Treasury Notes")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class EuroFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The single word Euro is the whole third segment, which keeps this key apart from
                /// the mar\CP pair keys such as Euro / Canadian Dollar.
                /// </summary>
                public const string Name = "mar\\Currencies\\Euro";
                public EuroFeature() : base("mar\\Currencies\\Euro")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class PalladiumFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Same mar\Metals prefix as Silver, Copper and the COMEX keys.
                /// </summary>
                public const string Name = "mar\\Metals\\Palladium";
                public PalladiumFeature() : base("mar\\Metals\\Palladium")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class Sugar11Feature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The # in Sugar #11 is a plain character in a C# string literal and needs no
                /// escape.
                /// </summary>
                public const string Name = "mar\\Softs\\Sugar #11";
                public Sugar11Feature() : base("mar\\Softs\\Sugar #11")
                {
                }
            }

            /// <summary>
            /// Same target restriction: a method or constructor may carry this attribute once.
            /// </summary>
            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class CandlestickPatternsFeature : LicensedFeatureAttribute
            {
                public const string Name = "ind\\Other\\CandlestickPatterns";
                public CandlestickPatternsFeature() : base("ind\\Other\\CandlestickPatterns")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class IndiaConsumerGoodsFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Mirrors the sec keys with z-dev in front, giving four segments: z-dev, sec,
                /// India Stocks, Consumer Goods.
                /// </summary>
                public const string Name = "z-dev\\sec\\India Stocks\\Consumer Goods";
                public IndiaConsumerGoodsFeature() : base("z-dev\\sec\\India Stocks\\Consumer Goods")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class CryptoCurrenciesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Starts with grp, the only key in this set with that first segment.
                /// </summary>
                public const string Name = "grp\\Crypto\\Crypto Currencies";
                public CryptoCurrenciesFeature() : base("grp\\Crypto\\Crypto Currencies")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class AdnyseFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// ind\Other2\ADNYSE uses the segment Other2, which is a different string from
                /// Other, so this key does not share the ind\Other prefix.
                /// </summary>
                public const string Name = "ind\\Other2\\ADNYSE";
                public AdnyseFeature() : base("ind\\Other2\\ADNYSE")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class EMiniSilverFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// z-dev\mar\Metals\E-Mini Silver has four segments; without the leading z-dev it
                /// would sit under the same mar\Metals prefix as the other metals keys.
                /// </summary>
                public const string Name = "z-dev\\mar\\Metals\\E-Mini Silver";
                public EMiniSilverFeature() : base("z-dev\\mar\\Metals\\E-Mini Silver")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class SAndP500Feature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The ampersand in S&amp;P 500 needs no escape in a regular C# string literal; the
                /// key unescapes to z-dev\mar\Indices\S&amp;P 500.
                /// </summary>
                public const string Name = "z-dev\\mar\\Indices\\S&P 500";
                public SAndP500Feature() : base("z-dev\\mar\\Indices\\S&P 500")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class IndiaChemicalsFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Sister key to IndiaConsumerGoodsFeature under z-dev\sec\India Stocks.
                /// </summary>
                public const string Name = "z-dev\\sec\\India Stocks\\Chemicals";
                public IndiaChemicalsFeature() : base("z-dev\\sec\\India Stocks\\Chemicals")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class AiEarningsIndexFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The only key in this set whose first segment is feature; it has two segments.
                /// </summary>
                public const string Name = "feature\\AIEarningsIndex";
                public AiEarningsIndexFeature() : base("feature\\AIEarningsIndex")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UkBusinessSupportServicesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Four segments, the last being the three-word Business Support Services.
                /// </summary>
                public const string Name = "z-dev\\sec\\UK Stocks\\Business Support Services";
                public UkBusinessSupportServicesFeature() : base("z-dev\\sec\\UK Stocks\\Business Support Services")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class Nasdaq100Feature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Under z-dev\mar\Indices together with the S&amp;P 500 key.
                /// </summary>
                public const string Name = "z-dev\\mar\\Indices\\NASDAQ 100";
                public Nasdaq100Feature() : base("z-dev\\mar\\Indices\\NASDAQ 100")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class VolumeMomentumMeasureFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Third key under ind\Other, alongside HarmonicPatterns and CandlestickPatterns.
                /// </summary>
                public const string Name = "ind\\Other\\VolumeMomentumMeasure";
                public VolumeMomentumMeasureFeature() : base("ind\\Other\\VolumeMomentumMeasure")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class EthereumClassicBitcoinFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The space in Crypto Pairs belongs to the second segment, and Ethereum Classic /
                /// Bitcoin, slash included, is the third.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Ethereum Classic / Bitcoin";
                public EthereumClassicBitcoinFeature() : base("mar\\Crypto Pairs\\Ethereum Classic / Bitcoin")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class FuturesIndicesFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The only key whose first segment is cat: cat\Futures\Indices.
                /// </summary>
                public const string Name = "cat\\Futures\\Indices";
                public FuturesIndicesFeature() : base("cat\\Futures\\Indices")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class CanadaForestProductsFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Another sec\Canada Stocks key, next to Diversified Technology and TSX Venture.
                /// </summary>
                public const string Name = "sec\\Canada Stocks\\Forest Products";
                public CanadaForestProductsFeature() : base("sec\\Canada Stocks\\Forest Products")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UkTravelLeisureFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// The ampersand in Travel &amp; Leisure is literal, as in the other UK Stocks
                /// keys.
                /// </summary>
                public const string Name = "z-dev\\sec\\UK Stocks\\Travel & Leisure";
                public UkTravelLeisureFeature() : base("z-dev\\sec\\UK Stocks\\Travel & Leisure")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class SilverUsDollarFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Four segments; U.S. Dollar keeps its periods.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Silver / U.S. Dollar";
                public SilverUsDollarFeature() : base("z-dev\\mar\\MR\\Silver / U.S. Dollar")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class ComexMiniGoldFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Like the silver counterpart, keeps the mixed-case miNY.
                /// </summary>
                public const string Name = "mar\\Metals\\COMEX miNY Gold";
                public ComexMiniGoldFeature() : base("mar\\Metals\\COMEX miNY Gold")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class CopperFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// mar\Metals\Copper: three segments.
                /// </summary>
                public const string Name = "mar\\Metals\\Copper";
                public CopperFeature() : base("mar\\Metals\\Copper")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class PivotsFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// ind\Pivots is the shortest key in this set. Between the quotes the source
                /// literal has 11 characters, but the doubled backslash becomes one, so the runtime
                /// string has 10.
                /// </summary>
                public const string Name = "ind\\Pivots";
                public PivotsFeature() : base("ind\\Pivots")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class LumenEthereumFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Crypto pair key under mar\Crypto Pairs; the third segment is Lumen / Ethereum.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Lumen / Ethereum";
                public LumenEthereumFeature() : base("mar\\Crypto Pairs\\Lumen / Ethereum")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class MicroDjiaFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Shares mar\Indices with the Micro E-Mini Russell 2000 and FTSE 100 keys.
                /// </summary>
                public const string Name = "mar\\Indices\\Micro E-Mini DJIA";
                public MicroDjiaFeature() : base("mar\\Indices\\Micro E-Mini DJIA")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class BinanceCoinTetherFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Third segment Binance Coin / Tether, with the slash kept as a literal.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Binance Coin / Tether";
                public BinanceCoinTetherFeature() : base("mar\\Crypto Pairs\\Binance Coin / Tether")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class WilliamsWilCoFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Another four-segment key under z-dev\ind\Williams, ending in WilCo.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WilCo";
                public WilliamsWilCoFeature() : base("z-dev\\ind\\Williams\\WilCo")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class UsFinancialFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// sec\US Stocks\Financial: three segments.
                /// </summary>
                public const string Name = "sec\\US Stocks\\Financial";
                public UsFinancialFeature() : base("sec\\US Stocks\\Financial")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class AiCoreStrengthFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Two segments, like ind\ImpliedVolatilityPct and ind\Pivots.
                /// </summary>
                public const string Name = "ind\\AICoreStrength";
                public AiCoreStrengthFeature() : base("ind\\AICoreStrength")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class WilliamsBlastOffFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Four segments under z-dev\ind\Williams, ending in WilBlastOff.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WilBlastOff";
                public WilliamsBlastOffFeature() : base("z-dev\\ind\\Williams\\WilBlastOff")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed class TsxVentureFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Completes the sec\Canada Stocks keys in this set: the third segment TSX Venture
                /// keeps its space.
                /// </summary>
                public const string Name = "sec\\Canada Stocks\\TSX Venture";
                public TsxVentureFeature() : base("sec\\Canada Stocks\\TSX Venture")
                {
                }
            }

            [System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method)]
            public sealed partial class GoldCanadianDollarFeature : LicensedFeatureAttribute
            {
                /// <summary>
                /// Unescapes to z-dev\mar\MR\Gold / Canadian Dollar, with four segments. As with
                /// the other types, any constructor that hands a key to LicensedFeatureAttribute
                /// must use this exact string.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Gold / Canadian Dollar";
            }
        }
    }
}
