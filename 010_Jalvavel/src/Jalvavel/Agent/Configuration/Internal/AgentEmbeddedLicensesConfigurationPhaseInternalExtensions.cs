using System;

namespace Jalvavel.Agent.Configuration.Internal
{
    /// <summary>
    /// The Fluent Configuration API Internal Access Extension Methods.
    /// </summary>
    public static class AgentEmbeddedLicensesConfigurationPhaseInternalExtensions
    {
        /// <summary>
        /// Exposes internal extension method that allows automatic complete with defaults behaviour without user prompting.
        /// </summary>
        public static IAgentCompletedConfigurationPhase InternalCompleteWithDefaults(this IAgentEmbeddedLicensesConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Defaults mean embedded licenses are auto-detected; this completes configuration.
            return that.WithEmbeddedLicensesAutoDetected();
        }
    }
}
