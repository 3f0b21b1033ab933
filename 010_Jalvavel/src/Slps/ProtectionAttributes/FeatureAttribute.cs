using System;
using Slps.Engine.Internal;

namespace Slps.ProtectionAttributes
{
    /// <summary>
    /// Container to annotate functionality that should be available
    /// for execution only when a valid license is available that specifically
    /// supports the feature that is annotated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class FeatureAttribute : InternalFeatureAttribute
    {
        /// <summary>
        /// Creates a new instance of FeatureAttribute with an empty
        /// custom FeatureName (uses default feature).
        /// </summary>
        public FeatureAttribute() : this(FeatureDefaults.DefaultFeatureName)
        {
            
        }

        /// <summary>
        /// Creates a new instance of FeatureAttribute with
        /// a custom FeatureName
        /// </summary>
        /// <param name="featureName">The name of the custom feature.</param>
        public FeatureAttribute(string featureName) : base(featureName)
        {
        }
    }
}
