using System;
using Slps.Engine.Internal;

namespace Slps.ProtectionAttributes
{
    /// <summary>
    /// Container to annotate functionality to denote that the functionality
    /// should be stripped from the current assembly and moved into a protected
    /// shell assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ProtectAttribute : InternalFeatureAttribute
    {
        /// <summary>
        /// Creates a new instance of ProtectAttribute.
        /// </summary>
        public ProtectAttribute()
        {
        }
    }
}
