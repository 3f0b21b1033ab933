/*
 * Defines marker attributes for licensed features that can be placed on constructors and methods.
 * Each sealed subclass passes a fixed feature name to the abstract base, which stores it in
 * FeatureName. Each subclass also exposes the same string as a Name constant, so code can use the
 * name at compile time, for example in switch cases, without creating the attribute. The constant
 * and the base-constructor argument are separate literals and must be kept identical by hand.
 */
using System;

namespace Licensing
{
    internal static partial class FeatureCatalog
    {
        public static partial class FeatureAttributes
        {
            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class TargetShooterFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// This literal must equal the one passed to base below; if only one is changed,
                /// Name and FeatureName disagree for this feature.
                /// </summary>
                public const string Name = "z-dev\\ind\\Williams\\TargetShooter";

                public TargetShooterFeatureAttribute() : base("z-dev\\ind\\Williams\\TargetShooter")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class TetherMakerFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                /// <summary>
                /// Feature names can contain spaces and slashes as well as backslashes, so compare
                /// them as whole strings rather than splitting them into segments.
                /// </summary>
                public const string Name = "mar\\Crypto Pairs\\Maker / Tether";

                public TetherMakerFeatureAttribute() : base("mar\\Crypto Pairs\\Maker / Tether")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SchOBOSFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "ind\\Schwager\\SchOBOS";

                public SchOBOSFeatureAttribute() : base("ind\\Schwager\\SchOBOS")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SwissFrancFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\Currencies\\Swiss Franc";

                public SwissFrancFeatureAttribute() : base("mar\\Currencies\\Swiss Franc")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class UsDollarCanadianDollarFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\MP\\U.S. Dollar / Canadian Dollar";

                public UsDollarCanadianDollarFeatureAttribute() : base("mar\\MP\\U.S. Dollar / Canadian Dollar")
                {
                }
            }

            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public sealed class SgdJpyFeatureAttribute : FeatureCatalog.FeatureAttributes.LicensedFeatureAttribute
            {
                public const string Name = "mar\\CP\\Singapore Dollar / Japanese Yen";

                public SgdJpyFeatureAttribute() : base("mar\\CP\\Singapore Dollar / Japanese Yen")
                {
                }
            }

            /// <summary>
            /// AllowMultiple defaults to false, so each feature attribute can appear at most once
            /// per member, though different feature attributes can be combined.
            /// </summary>
            [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
            public abstract class LicensedFeatureAttribute : Attribute
            {
                /// <summary>
                /// Protected, so only subclasses create it, each supplying its own fixed name.
                /// </summary>
                protected LicensedFeatureAttribute(string featureName)
                {
                    FeatureName = featureName;
                }

                /// <summary>
                /// The public setter lets a named argument at a usage site replace the
                /// constructor's name, so code that reads an attribute instance should use
                /// FeatureName rather than the subclass's Name constant.
                /// </summary>
                public string FeatureName { get; set; }
            }
        }
    }
}
