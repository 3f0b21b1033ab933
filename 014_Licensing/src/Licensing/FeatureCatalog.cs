/*
 * Declares a set of sealed attribute types that tag constructors and methods with a feature path.
 * Each type's parameterless constructor passes one hard-coded, backslash-separated path to the
 * shared LicensedFeatureAttribute base. Every type inside FeatureAttributes also exposes the same
 * text as a public const Name, so other code can refer to the path without creating the attribute.
 * DefaultFeatureAttribute sits outside that group, passes an empty string and has no Name. The
 * types keep no state of their own and need no order of use: applying one only records it on the
 * tagged member.
 */
using System;

namespace Licensing
{
    internal static partial class FeatureCatalog
    {
        /// <summary>
        /// AttributeUsage here and on every type below allows only constructors and methods, so
        /// placing one on a class, property or field is a compile error. AllowMultiple keeps its
        /// default of false, so a member can carry this attribute at most once. It can still carry
        /// several different feature attributes at the same time, because each one is a separate
        /// type.
        /// </summary>
        [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
        public sealed class DefaultFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
        {
            /// <summary>
            /// Hands string.Empty to the base instead of a path. Unlike the FeatureAttributes
            /// types, it declares no Name constant. Because its class name ends in Attribute, C#
            /// lets it be written as [DefaultFeature] inside FeatureCatalog, or as
            /// [FeatureCatalog.DefaultFeature] outside it.
            /// </summary>
            public DefaultFeatureAttribute() : base(string.Empty)
            {
            }
        }

        public static partial class FeatureAttributes
        {
            /// <summary>
            /// Each type in this group is applied by its exact type name, for example
            /// [FeatureCatalog.FeatureAttributes.OtherBolFeature]. Each is sealed, so the path a
            /// type passes to the base cannot be changed by deriving from it.
            /// </summary>
            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class OtherBolFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Being const, Name is a compile-time value: it can appear in attribute arguments,
                /// switch labels and other constants. In a regular C# literal a doubled backslash
                /// is one character, so the stored value is ind\Other\BOL, with two backslashes and
                /// three parts: ind, Other and BOL.
                /// </summary>
                public const string Name = "ind\\Other\\BOL";

                /// <summary>
                /// The constructor repeats the literal instead of reading Name. An edit to one must
                /// be copied to the other, or the constant and the value given to the base will
                /// differ. The same pairing holds in every type below.
                /// </summary>
                public OtherBolFeature() : base("ind\\Other\\BOL")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WilliamsUOscFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Unescaped, this is z-dev\ind\Williams\WilUOsc: four parts and three backslashes.
                /// WilliamsTrendFeature begins at ind directly instead of z-dev.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WilUOsc";

                public WilliamsUOscFeature() : base("z-dev\\ind\\Williams\\WilUOsc")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SilverCanadianDollarFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Only backslashes divide this value, so it has four parts: z-dev, mar, MR and
                /// Silver / Canadian Dollar. The forward slash and its surrounding spaces belong to
                /// the last part.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Silver / Canadian Dollar";

                public SilverCanadianDollarFeature() : base("z-dev\\mar\\MR\\Silver / Canadian Dollar")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class IconBitcoinFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// With no z-dev prefix this path has three parts: mar, Crypto Pairs and Icon /
                /// Bitcoin. Spaces inside a part are kept exactly as written.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Icon / Bitcoin";

                public IconBitcoinFeature() : base("mar\\Crypto Pairs\\Icon / Bitcoin")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WilliamsTrendFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// This Williams path starts at ind with no z-dev part. It is two backslashes long,
                /// one fewer than the z-dev Williams paths elsewhere in this group.
                /// </summary>
                public const string Name = "ind\\Williams\\WilTrend";

                public WilliamsTrendFeature() : base("ind\\Williams\\WilTrend")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class IndiaEntertainmentMediaFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The ampersand is ordinary text in a C# string and needs no escaping. The last
                /// part, after India Stocks, is Entertainment &amp; Media.
                /// </summary>
                public const string Name = "z-dev\\sec\\India Stocks\\Entertainment & Media";

                public IndiaEntertainmentMediaFeature() : base("z-dev\\sec\\India Stocks\\Entertainment & Media")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class BullBearFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Shares the ind\Other prefix with OtherBolFeature, OtherObvFeature and
                /// OtherRwiFeature; the four values differ only in their last part.
                /// </summary>
                public const string Name = "ind\\Other\\BullBear";

                public BullBearFeature() : base("ind\\Other\\BullBear")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EuroUsDollarFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The periods in U.S. are literal characters. The three parts are mar, MP and Euro
                /// / U.S. Dollar.
                /// </summary>
                public const string Name = "mar\\MP\\Euro / U.S. Dollar";

                public EuroUsDollarFeature() : base("mar\\MP\\Euro / U.S. Dollar")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UnitedStatesEtfFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// One of three sec\ETFs values in this group, alongside CanadaEtfFeature and
                /// CurrencyEtfFeature; they differ only in their final part.
                /// </summary>
                public const string Name = "sec\\ETFs\\United States";

                public UnitedStatesEtfFeature() : base("sec\\ETFs\\United States")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SectorFlowFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The first part here is z-dev and the second is feature. RiskManagementFeature
                /// and MobileFeature begin with feature directly, so their values do not share a
                /// leading substring with this one.
                /// </summary>
                public const string Name = "z-dev\\feature\\SectorFlow";

                public SectorFlowFeature() : base("z-dev\\feature\\SectorFlow")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WilliamsValFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Another four-part z-dev\ind\Williams value. Only the last part, WilVal,
                /// separates it from WilUOsc, WilCOTProxy and WilSeasonalAdjP.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WilVal";

                public WilliamsValFeature() : base("z-dev\\ind\\Williams\\WilVal")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EMiniEuroFxFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The hyphen and spaces in E-Mini Euro FX stay part of the last segment.
                /// Currencies is the middle part, as it is for MexicanPesoFeature.
                /// </summary>
                public const string Name = "mar\\Currencies\\E-Mini Euro FX";

                public EMiniEuroFxFeature() : base("mar\\Currencies\\E-Mini Euro FX")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class DigibyteEthereumFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A four-part value under z-dev\mar\Crypto Pairs. The same middle parts without
                /// z-dev appear in IconBitcoinFeature and the other Crypto Pairs entries.
                /// </summary>
                public const string Name = "z-dev\\mar\\Crypto Pairs\\Digibyte / Ethereum";

                public DigibyteEthereumFeature() : base("z-dev\\mar\\Crypto Pairs\\Digibyte / Ethereum")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EMiniNaturalGasFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Written E-mini with a lowercase m, while EMiniEuroFxFeature uses E-Mini. An
                /// ordinal string comparison treats those spellings as different.
                /// </summary>
                public const string Name = "mar\\Energies\\E-mini Natural Gas";

                public EMiniNaturalGasFeature() : base("mar\\Energies\\E-mini Natural Gas")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SilverChineseYuanFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Shares z-dev\mar\MR with SilverCanadianDollarFeature, GoldBrazilianRealFeature
                /// and GoldUsDollarFeature; only the final part differs.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Silver / Chinese Yuan";

                public SilverChineseYuanFeature() : base("z-dev\\mar\\MR\\Silver / Chinese Yuan")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class OptionableFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A two-part value with a single backslash, ind and Optionable. It is among the
                /// shortest paths in this group.
                /// </summary>
                public const string Name = "ind\\Optionable";

                public OptionableFeature() : base("ind\\Optionable")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AustraliaDiversifiedResourcesFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts: z-dev, sec, Australia Stocks and Diversified Resources. The
                /// z-dev\sec\Australia Stocks prefix recurs in five other types here.
                /// </summary>
                public const string Name = "z-dev\\sec\\Australia Stocks\\Diversified Resources";

                public AustraliaDiversifiedResourcesFeature() : base("z-dev\\sec\\Australia Stocks\\Diversified Resources")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class IndiaEngineeringServicesFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The last part, Engineering &amp; Misc Services, contains spaces and an
                /// ampersand. Both are kept verbatim in the value.
                /// </summary>
                public const string Name = "z-dev\\sec\\India Stocks\\Engineering & Misc Services";

                public IndiaEngineeringServicesFeature() : base("z-dev\\sec\\India Stocks\\Engineering & Misc Services")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UkInsuranceFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts: z-dev, sec, UK Stocks and Insurance. UK Stocks appears only here in
                /// this group.
                /// </summary>
                public const string Name = "z-dev\\sec\\UK Stocks\\Insurance";

                public UkInsuranceFeature() : base("z-dev\\sec\\UK Stocks\\Insurance")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class LumberFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts: mar, Softs and Lumber. Softs appears only here in this group.
                /// </summary>
                public const string Name = "mar\\Softs\\Lumber";

                public LumberFeature() : base("mar\\Softs\\Lumber")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class GoldBrazilianRealFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Same z-dev\mar\MR prefix as the silver entries. The final part, Gold / Brazilian
                /// Real, contains a forward slash that is not a separator.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Gold / Brazilian Real";

                public GoldBrazilianRealFeature() : base("z-dev\\mar\\MR\\Gold / Brazilian Real")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class PriceLookbackFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The first part is spelled Ind with a capital I, while the other entries use ind.
                /// Keep the spelling exactly when copying, since ordinal comparison distinguishes
                /// case.
                /// </summary>
                public const string Name = "Ind\\PriceLookback";

                public PriceLookbackFeature() : base("Ind\\PriceLookback")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class RvVolBarRulesFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The class is spelled RvVolBarRules but the value keeps RVVolBarRules. Only the
                /// string literal, not the type name, reaches the base constructor.
                /// </summary>
                public const string Name = "ind\\Vince\\RVVolBarRules";

                public RvVolBarRulesFeature() : base("ind\\Vince\\RVVolBarRules")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class BitcoinCashTetherFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts ending in Bitcoin Cash / Tether. The space inside Bitcoin Cash and
                /// the spaced slash are both literal text.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Bitcoin Cash / Tether";

                public BitcoinCashTetherFeature() : base("mar\\Crypto Pairs\\Bitcoin Cash / Tether")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class LitecoinFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Uses the middle part CC rather than Crypto Pairs, so mar\CC\Litecoin and the
                /// Crypto Pairs values share only the mar prefix.
                /// </summary>
                public const string Name = "mar\\CC\\Litecoin";

                public LitecoinFeature() : base("mar\\CC\\Litecoin")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WilliamsCotProxyFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts ending in WilCOTProxy. Unlike the class name WilliamsCotProxyFeature,
                /// the value keeps COT in capitals.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WilCOTProxy";

                public WilliamsCotProxyFeature() : base("z-dev\\ind\\Williams\\WilCOTProxy")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AustraliaPreciousMetalsFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The value's last part is Base &amp; Precious Metals, while the class name leaves
                /// out Base. Any code matching on the string must use the full text.
                /// </summary>
                public const string Name = "z-dev\\sec\\Australia Stocks\\Base & Precious Metals";

                public AustraliaPreciousMetalsFeature() : base("z-dev\\sec\\Australia Stocks\\Base & Precious Metals")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EosFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Another mar\CC value, next to LitecoinFeature. The last part is Eos in mixed
                /// case.
                /// </summary>
                public const string Name = "mar\\CC\\Eos";

                public EosFeature() : base("mar\\CC\\Eos")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class VerifiedSupportZoneFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A two-part value, ind and VerifiedSupportZone, with one backslash.
                /// </summary>
                public const string Name = "ind\\VerifiedSupportZone";

                public VerifiedSupportZoneFeature() : base("ind\\VerifiedSupportZone")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class OtherObvFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The ind\Other family again. The final part is the capitalised OBV, and
                /// PersonJpObvCrossFeature uses the same letters inside a longer name.
                /// </summary>
                public const string Name = "ind\\Other\\OBV";

                public OtherObvFeature() : base("ind\\Other\\OBV")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SoybeansFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts: mar, Grains and Soybeans. MiniSoybeansFeature differs only by the
                /// word Mini in the last part.
                /// </summary>
                public const string Name = "mar\\Grains\\Soybeans";

                public SoybeansFeature() : base("mar\\Grains\\Soybeans")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SofrFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Here the middle part is Interest Rates under mar. CatFuturesInterestRatesFeature
                /// places Interest Rates under cat\Futures instead, so the two values differ.
                /// </summary>
                public const string Name = "mar\\Interest Rates\\SOFR";

                public SofrFeature() : base("mar\\Interest Rates\\SOFR")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class WilliamsSeasonalAdjPFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts ending in WilSeasonalAdjP. It is the longest last part among the
                /// Williams entries.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\WilSeasonalAdjP";

                public WilliamsSeasonalAdjPFeature() : base("z-dev\\ind\\Williams\\WilSeasonalAdjP")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MiniWheatFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A mar\Grains value. The space in Mini Wheat is part of the last segment.
                /// </summary>
                public const string Name = "mar\\Grains\\Mini Wheat";

                public MiniWheatFeature() : base("mar\\Grains\\Mini Wheat")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class NanoEthereumFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Same z-dev\mar\Crypto Pairs prefix as DigibyteEthereumFeature, with Nano /
                /// Ethereum as the last part.
                /// </summary>
                public const string Name = "z-dev\\mar\\Crypto Pairs\\Nano / Ethereum";

                public NanoEthereumFeature() : base("z-dev\\mar\\Crypto Pairs\\Nano / Ethereum")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AustraliaGoldFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts under z-dev\sec\Australia Stocks, ending simply in Gold.
                /// </summary>
                public const string Name = "z-dev\\sec\\Australia Stocks\\Gold";

                public AustraliaGoldFeature() : base("z-dev\\sec\\Australia Stocks\\Gold")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CornFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts: mar, Grains and Corn.
                /// </summary>
                public const string Name = "mar\\Grains\\Corn";

                public CornFeature() : base("mar\\Grains\\Corn")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EuroStoxx50Feature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The last part mixes letters and digits: DJ Euro Stoxx 50. Digits need no
                /// escaping in the literal.
                /// </summary>
                public const string Name = "mar\\Indices\\DJ Euro Stoxx 50";

                public EuroStoxx50Feature() : base("mar\\Indices\\DJ Euro Stoxx 50")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AustraliaConsumerFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts under z-dev\sec\Australia Stocks, ending in Consumer.
                /// </summary>
                public const string Name = "z-dev\\sec\\Australia Stocks\\Consumer";

                public AustraliaConsumerFeature() : base("z-dev\\sec\\Australia Stocks\\Consumer")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class VixVolatilityIndexFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Unlike EuroStoxx50Feature and MiniRussell2000Feature, this Indices value carries
                /// the z-dev prefix. It therefore has four parts instead of three.
                /// </summary>
                public const string Name = "z-dev\\mar\\Indices\\CBOE VIX Volatility Index";

                public VixVolatilityIndexFeature() : base("z-dev\\mar\\Indices\\CBOE VIX Volatility Index")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class RiskManagementFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Two parts, feature and RiskManagement. Its prefix matches MobileFeature and
                /// differs from SectorFlowFeature, which begins with z-dev.
                /// </summary>
                public const string Name = "feature\\RiskManagement";

                public RiskManagementFeature() : base("feature\\RiskManagement")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class EthereumTetherFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts ending in Ethereum / Tether. BitcoinCashTetherFeature also has
                /// Tether on the right of the slash.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Ethereum / Tether";

                public EthereumTetherFeature() : base("mar\\Crypto Pairs\\Ethereum / Tether")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class OtherRwiFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Completes the ind\Other family with the final part RWI.
                /// </summary>
                public const string Name = "ind\\Other\\RWI";

                public OtherRwiFeature() : base("ind\\Other\\RWI")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class AustraliaHealthcareBiotechFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts. The last part, Healthcare &amp; Biotechnology, contains an ampersand
                /// kept verbatim.
                /// </summary>
                public const string Name = "z-dev\\sec\\Australia Stocks\\Healthcare & Biotechnology";

                public AustraliaHealthcareBiotechFeature() : base("z-dev\\sec\\Australia Stocks\\Healthcare & Biotechnology")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class PersonJpObvCrossFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The middle part Person appears only here in this group. The value is
                /// ind\Person\JPOBVCross.
                /// </summary>
                public const string Name = "ind\\Person\\JPOBVCross";

                public PersonJpObvCrossFeature() : base("ind\\Person\\JPOBVCross")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class GoldUsDollarFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Another z-dev\mar\MR value. The periods in U.S. are literal characters, as in
                /// EuroUsDollarFeature.
                /// </summary>
                public const string Name = "z-dev\\mar\\MR\\Gold / U.S. Dollar";

                public GoldUsDollarFeature() : base("z-dev\\mar\\MR\\Gold / U.S. Dollar")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanadaCannabisFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The middle part is Canada Stocks and the last part Cannabis Canada, so the word
                /// Canada appears twice in the value.
                /// </summary>
                public const string Name = "sec\\Canada Stocks\\Cannabis Canada";

                public CanadaCannabisFeature() : base("sec\\Canada Stocks\\Cannabis Canada")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanolaFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts: mar, Grains and Canola.
                /// </summary>
                public const string Name = "mar\\Grains\\Canola";

                public CanolaFeature() : base("mar\\Grains\\Canola")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CanadaEtfFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A sec\ETFs value whose last part, Canada, is a single word with no spaces.
                /// </summary>
                public const string Name = "sec\\ETFs\\Canada";

                public CanadaEtfFeature() : base("sec\\ETFs\\Canada")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MiniRussell2000Feature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts ending in Mini Russell 2000, which contains spaces and digits.
                /// </summary>
                public const string Name = "mar\\Indices\\Mini Russell 2000";

                public MiniRussell2000Feature() : base("mar\\Indices\\Mini Russell 2000")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MexicanPesoFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Shares the mar\Currencies prefix with EMiniEuroFxFeature.
                /// </summary>
                public const string Name = "mar\\Currencies\\Mexican Peso";

                public MexicanPesoFeature() : base("mar\\Currencies\\Mexican Peso")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MiniSoybeansFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Differs from SoybeansFeature only by Mini and a space in the last part. The two
                /// values are distinct strings.
                /// </summary>
                public const string Name = "mar\\Grains\\Mini Soybeans";

                public MiniSoybeansFeature() : base("mar\\Grains\\Mini Soybeans")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class IndiaIndicesFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Four parts. India Indices sits under India Stocks, next to the other India
                /// entries.
                /// </summary>
                public const string Name = "z-dev\\sec\\India Stocks\\India Indices";

                public IndiaIndicesFeature() : base("z-dev\\sec\\India Stocks\\India Indices")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class MobileFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Two parts, feature and Mobile, with one backslash.
                /// </summary>
                public const string Name = "feature\\Mobile";

                public MobileFeature() : base("feature\\Mobile")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SchwagerTwltDiffFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The middle part Schwager appears only here in this group. The last part,
                /// SchTWLTDiff, mixes case.
                /// </summary>
                public const string Name = "ind\\Schwager\\SchTWLTDiff";

                public SchwagerTwltDiffFeature() : base("ind\\Schwager\\SchTWLTDiff")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class KansasCityWheatFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// A mar\Grains value whose last part has two spaces: Kansas City Wheat.
                /// </summary>
                public const string Name = "mar\\Grains\\Kansas City Wheat";

                public KansasCityWheatFeature() : base("mar\\Grains\\Kansas City Wheat")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CatFuturesEnergiesFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Starts with cat, a first part shared only with CatFuturesInterestRatesFeature.
                /// MiniNaturalGas sits under mar\Energies instead, so the two Energies values share
                /// no prefix.
                /// </summary>
                public const string Name = "cat\\Futures\\Energies";

                public CatFuturesEnergiesFeature() : base("cat\\Futures\\Energies")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class QtumBitcoinFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts under mar\Crypto Pairs, ending in Qtum / Bitcoin.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Qtum / Bitcoin";

                public QtumBitcoinFeature() : base("mar\\Crypto Pairs\\Qtum / Bitcoin")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CurrencyEtfFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// The third sec\ETFs value, with Currency as its last part.
                /// </summary>
                public const string Name = "sec\\ETFs\\Currency";

                public CurrencyEtfFeature() : base("sec\\ETFs\\Currency")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class CatFuturesInterestRatesFeature : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Three parts: cat, Futures and Interest Rates. It differs from SofrFeature, whose
                /// value is mar\Interest Rates\SOFR.
                /// </summary>
                public const string Name = "cat\\Futures\\Interest Rates";

                /// <summary>
                /// As in every type here, the base receives this literal, not the Name field. Both
                /// must be edited together.
                /// </summary>
                public CatFuturesInterestRatesFeature() : base("cat\\Futures\\Interest Rates")
                {
                }
            }
        }
    }
}
