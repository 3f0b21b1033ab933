/*
 * Small helpers for agent setup: one maps an agent context to a product context with fixed name
 * and version strings, three let a fluent configuration chain move through its phases in a fixed
 * type-enforced order, and one supplies the local application data folder path.
 */
using System;
using Jalvavel.Agent;
using Jalvavel.Agent.Configuration;

namespace Licensing
{
    internal static class AgentContextExtensions
    {
        public static IProductContext ToProductContext(this IAgentContext context) => context.ProductContextFor("ZalveFen", "10");
    }

    internal static class AgentConfigurationPhaseExtensions
    {
        /// <summary>
        /// Each step only applies the given function to the current phase, so the order
        /// distributors, embedded licenses, completed is enforced by the phase types.
        /// </summary>
        public static IAgentDistributorsConfigurationPhase WithDistributors(this IAgentCommenceConfigurationPhase c, Func<IAgentCommenceConfigurationPhase, IAgentDistributorsConfigurationPhase> m) => m(c);


        public static IAgentEmbeddedLicensesConfigurationPhase WithEmbeddedLicenses(this IAgentDistributorsConfigurationPhase c, Func<IAgentDistributorsConfigurationPhase, IAgentEmbeddedLicensesConfigurationPhase> m) => m(c);

        public static IAgentCompletedConfigurationPhase WithCompleted(this IAgentEmbeddedLicensesConfigurationPhase c, Func<IAgentEmbeddedLicensesConfigurationPhase, IAgentCompletedConfigurationPhase> m) => m(c);
      
    }

    internal static class ApplicationDataFolderProvider
    {
        /// <summary>
        /// DoNotVerify returns the path even if the folder does not exist yet.
        /// </summary>
        public static string LocalApplicationDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
    }
}
