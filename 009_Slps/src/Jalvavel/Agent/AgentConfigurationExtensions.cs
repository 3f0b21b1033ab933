using System;

using Jalvavel.Agent.Configuration;
using Licensing = Microsoft.Licensing;

namespace Jalvavel.Agent
{
    /// <summary>
    /// Extension methods for <see cref="IAgentConfigurationPhase"/> interfaces.
    ///
    /// These methods allow a property to be provided as a method, and enables chaining calls to build up a collection of configurations.
    /// </summary>
    internal static class AgentConfigurationExtensions
    {
        /// <summary>
        /// Configures the System Persister.
        /// </summary>
        /// <param name="that">The existing <see cref="IAgentConfiguration"/> to which we wish to add a System Persister.</param>
        /// <param name="configureStorage">The configuration building delegate</param>
        /// <returns>The provided <see cref="IAgentConfiguration"/>, with its System Persister configured.</returns>
        public static IAgentDistributorsConfigurationPhase WithStorageConfiguration(this IAgentCommenceConfigurationPhase that, Func<IAgentCommenceConfigurationPhase, IAgentDistributorsConfigurationPhase> configureStorage)
        {
            // Each extension takes one configuration phase and returns the next, so calls can only
            // chain storage, then distributors, then embedded licenses, ending in the completed
            // phase.
            return configureStorage(that);
        }

        /// <summary>
        /// Configures the Item Distributor.
        /// </summary>
        /// <param name="that">The existing <see cref="IAgentConfiguration"/> to which we wish to add a Item Distributor.</param>
        /// <param name="configureDistributor">The configuration building delegate</param>
        /// <returns>The provided <see cref="IAgentConfiguration"/>, with its Item Distributor configured.</returns>
        public static IAgentEmbeddedLicensesConfigurationPhase WithDistributorConfiguration(this IAgentDistributorsConfigurationPhase that, Func<IAgentDistributorsConfigurationPhase, IAgentEmbeddedLicensesConfigurationPhase> configureDistributor)
        {
            // The delegate runs at once on the given phase; a null delegate throws
            // NullReferenceException.
            return configureDistributor(that);
        }

        /// <summary>
        /// Configures the Embedded Licenses.
        /// </summary>
        /// <param name="that">The existing <see cref="IAgentConfigurationPhase"/> to which we wish to add Embedded Licenses.</param>
        /// <param name="configureEmbeddedLicenses">The configuration building delegate</param>
        /// <returns>The provided <see cref="IAgentConfigurationPhase"/>, with its Embedded Licenses configured.</returns>
        public static IAgentCompletedConfigurationPhase WithEmbeddedLicensesConfiguration(this IAgentEmbeddedLicensesConfigurationPhase that, Func<IAgentEmbeddedLicensesConfigurationPhase, IAgentCompletedConfigurationPhase> configureEmbeddedLicenses)
        {
            // The completed phase ends this chain; whatever the delegate returns is passed back
            // unchanged.
            return configureEmbeddedLicenses(that);
        }
    }
}
