using System;

namespace Jalvavel.Agent.Configuration.Internal
{
    /// <summary>
    /// The Fluent Configuration API Internal Access Extension Methods.
    /// </summary>
    public static class AgentInternalUserBoundStorageConfigurationInternalExtensions
    {
        public static IInternalDistributorsConfigurationPhase NextPhase(this IAgentUserBoundStorageConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Throws InvalidCastException unless that is a UserBoundStoragePhase.
            return that.Implementation().ToDistributorsPhase();
        }

        /// <summary>
        /// Exposes Internal Extension Method that allows null distributor fallback data to be applied by default without
        /// prompting assembly consumer.
        /// </summary>
        /// <returns>A Product Configuration Phase</returns>
        public static IAgentCompletedConfigurationPhase InternalCompleteWithDefaults(this IAgentUserBoundStorageConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Defaults mean user-bound storage is disabled first.
            return that.DisableUserBoundStorage().CompleteWithDefaults();
        }

        private static ConfigurationPhases.UserBoundStoragePhase Implementation(this IAgentUserBoundStorageConfigurationPhase gv)
        {
            // Has no null check; a null argument passes through the cast, and the callers check
            // for null before calling this.
            return (ConfigurationPhases.UserBoundStoragePhase)gv;
        }

        /// <summary>
        /// Adds a custom Core Configuration parameter to the overall configuration.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns>A Product Configuration Phase</returns>
        public static IAgentUserBoundStorageConfigurationPhase WithCoreParameter(this IAgentUserBoundStorageConfigurationPhase that, string name, object value)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Returns the phase so calls can be chained; name and value are not checked here.
            return that.Implementation().WithCoreParameter(name, value);
        }

        /// <summary>
        /// Controls the Store Type to use for License Storage operations.
        /// </summary>
        /// <param name="storeTypeId">The StoreTypeId.</param>
        /// <returns>A Product Configuration Phase</returns>
        public static IAgentUserBoundStorageConfigurationPhase WithStoreTypeId(this IAgentUserBoundStorageConfigurationPhase that, Guid storeTypeId)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Storage operations use the given store type id.
            return that.Implementation().WithStoreTypeId(storeTypeId);
        }
    }
}
