/*
 * Extension methods that move between the public and internal views of the cloud-storage
 * configuration phase. They do this by casting to ConfigurationPhases.CloudStoragePhase, so an
 * object of another implementation fails with InvalidCastException. Each method throws
 * ArgumentNullException on a null receiver. NextPhase advances to the user-bound storage phase.
 */
using System;

namespace Jalvavel.Agent.Configuration.Internal
{
    /// <summary>
    /// The Fluent Configuration API Internal Access Extension Methods.
    /// </summary>
    public static class AgentInternalCloudStorageConfigurationInternalExtensions
    {
        public static IAgentUserBoundStorageConfigurationPhase NextPhase(this IInternalCloudStorageConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            var phase = (IAgentCloudStorageConfigurationPhase)that;
            return that.Implementation().ToUserBoundStoragePhase();
        }

        public static IAgentCompletedConfigurationPhase InternalCompleteWithDefaults(this IAgentCloudStorageConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            // Disables cloud storage, then lets the next phase's InternalCompleteWithDefaults
            // extension finish the remaining phases with defaults.
            return that.DisableCloudStorage().InternalCompleteWithDefaults();
        }

        private static ConfigurationPhases.CloudStoragePhase Implementation(this IInternalCloudStorageConfigurationPhase gu)
        {
            if (gu == null)
            {
                throw new ArgumentNullException("that");
            }

            return (ConfigurationPhases.CloudStoragePhase)gu;
        }

        public static IInternalCloudStorageConfigurationPhase AsInternalCloudStoragePhase(this IAgentCloudStorageConfigurationPhase that)
        {
            if (that == null)
            {
                throw new ArgumentNullException("that");
            }

            var internalPhase = (IInternalCloudStorageConfigurationPhase)that;
            // Both casts must succeed, so the object has to implement the internal interface and
            // be a CloudStoragePhase.
            return internalPhase.Implementation();
        }
    }
}
