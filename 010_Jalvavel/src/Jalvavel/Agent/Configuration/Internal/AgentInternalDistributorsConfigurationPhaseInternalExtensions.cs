/*
 * Extension methods for the distributors configuration phase. NextPhase casts to the public
 * interface and disables the distributor, which yields the embedded-licenses phase. AsImpl casts
 * to ConfigurationPhases.DistributorsPhase. Each method throws ArgumentNullException on a null
 * receiver.
 */
using System;

namespace Jalvavel.Agent.Configuration.Internal
{
    /// <summary>
    /// The Fluent Configuration API Internal Access Extension Methods.
    /// </summary>
    public static class AgentInternalDistributorsConfigurationPhaseInternalExtensions
    {
        public static IAgentEmbeddedLicensesConfigurationPhase NextPhase(this IInternalDistributorsConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            var configurationPhase = (IAgentDistributorsConfigurationPhase)that;
            return configurationPhase.DisableDistributor();
        }

        /// <summary>
        /// Exposes internal extension method that allows automatic complete with defaults behaviour without user prompting.
        /// </summary>
        public static IAgentCompletedConfigurationPhase InternalCompleteWithDefaults(this IInternalDistributorsConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // The full chain runs as DisableDistributor, then embedded licenses with
            // WithEmbeddedLicensesAutoDetected, giving the completed phase without prompting.
            return that.NextPhase().InternalCompleteWithDefaults();
        }

        public static IAgentDistributorsConfigurationPhase AsImpl(this IInternalDistributorsConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Throws InvalidCastException when the object is another implementation of the
            // interface.
            return (ConfigurationPhases.DistributorsPhase)that;
        }
    }
}
